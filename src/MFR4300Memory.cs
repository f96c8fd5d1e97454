namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// Fixed hardware figures for sizing FlexRay buffer memory. The fields are written nowhere here
    /// and are exposed only through getters.
    /// </summary>
    internal static class MFR4300Memory
    {
        /// <summary>
        /// The maximum FlexRay payload (254).
        /// </summary>
        public static uint MaxFramePayload
        {
            get { return m_MaxFramePayload; }
        }

        /// <summary>
        /// The number of buffers. 120 buffers for MFR, 128 for PFR and 64 for FPGA based interface.
        /// </summary>
        public static int BuffersCount
        {
            // This is the MFR count. The PFR and FPGA interfaces use PFR4310BuffersCount and
            // FPGAv11BuffersCount instead.
            get { return m_BuffersCount; }
        }

        /// <summary>
        /// The overhead for each FlexRay frame. Additional 5 words or 10 bytes must be allocated.
        /// </summary>
        public static int FrameOverheadInMemory
        {
            // With this overhead, a frame with the full 254-byte payload takes 264 bytes, so at
            // most 23 such frames (6072 bytes) fit in the 6144-byte memory.
            get { return m_FrameOverheadInMemory; }
        }

        /// <summary>
        /// The size of the FlexRay memory. Normally it is 6 kB (3072 halfwords of 2 bytes).
        /// </summary>
        public static int FlexRayMemorySize
        {
            // 0x1800 is 6144 bytes, that is 3072 halfwords of 2 bytes.
            get { return m_FlexRayMemorySize; }
        }
        /// <summary>
        /// The number of buffers for the PFR based interface (128).
        /// </summary>
        public static int PFR4310BuffersCount
        {
            get { return m_PFR4310BuffersCount; }
        }

        /// <summary>
        /// The number of buffers for the FPGA based interface (64).
        /// </summary>
        public static int FPGAv11BuffersCount
        {
            get { return m_FPGAv11BuffersCount; }
        }
        /// <summary>
        /// The size of the FlexRay memory. Normally it is 6 kB (3072 halfwords of 2 bytes).
        /// </summary>
        private static int m_FlexRayMemorySize = 0x1800;
        /// <summary>
        /// Overall number of FlexRay buffers.
        /// </summary>
        private static int m_BuffersCount = 120;
        /// <summary>
        /// Overall number of FlexRay buffers.
        /// </summary>
        private static int m_PFR4310BuffersCount = 128;
        /// <summary>
        /// Overall number of FlexRay buffers.
        /// </summary>
        private static int m_FPGAv11BuffersCount = 64;
        /// <summary>
        /// The overhead for each FlexRay frame. Additional 5 words or 10 bytes must be allocated.
        /// </summary>
        private static int m_FrameOverheadInMemory = 10;
        /// <summary>
        /// The maximum FlexRay payload (254 bytes).
        /// </summary>
        private static uint m_MaxFramePayload = 254;
    }
}
