namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// Enumeration to specify how is injector signal connected with a TaskState VariableSignal
    /// </summary>
    internal enum EFrameVSTaskDirection
    {
        /// <summary>
        /// Zero, so a default-initialized value reads as not connected.
        /// </summary>
        NOT_CONNECTED = 0,
        RX_INTERNAL,
        RX_EXTERNAL,
        RX_INTERNAL_EXTERNAL,
        TX,
        TX_RX_INTERNAL,
        TX_RX_EXTERNAL,
        TX_RX_INTERNAL_EXTERNAL
    }
}
