namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	public enum EBoardTypeCompatibilityLevel
	{
		Equal,
		Concurent,
		Infeasible,
		CanNotBeCreated,
		Compatible,
		CompatibleAndOverrideable,
		FullyCompatible,
		Incompatible,
		NotCompatible
	}
}
