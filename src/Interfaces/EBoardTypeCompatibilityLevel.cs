namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	/// <summary>
	/// How a hardware (board, IO board, CC) fits the node configuration.
	/// </summary>
	public enum EBoardTypeCompatibilityLevel
	{
		/// <summary>The configuration fits the hardware as it is.</summary>
		Equal,

		/// <summary>The ground state task cannot be created beside the configured tasks.</summary>
		Concurent,

		/// <summary>The hardware cannot realize the configuration.</summary>
		Infeasible,

		/// <summary>The configuration is not consistent on the hardware.</summary>
		CanNotBeCreated
	}
}
