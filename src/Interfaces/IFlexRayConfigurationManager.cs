/*
 * Declares the one entry point from which a host reaches the configuration manager's facets. These
 * are the bus configuration and KMatrix models and the membership, wizard, consistency, supporter,
 * parameter, CRC and path helpers.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;

	/// <summary>
	/// Top level interface of the FlexRay Configuration Manager for accessing its facets.
	/// </summary>
	public interface IFlexRayConfigurationManager
	{
		bool SchemaValidation { get; set; }

		IBusCfgData GetBusCfgData();

		IKMatrixData GetKMatrixData();

		IMembershipHandler GetCCMembershipHandler();

		IdSPACENodeConfigurationWizard GetdSPACENodeConfigurationWizard();

		IdSPACENodeConsistencyChecker GetdSPACENodeConsistencyChecker();

		IdSPACENodeConfigurationSupporter GetdSPACENodeConfigurationSupporter();

		IParameterAccess GetParameterAccess();

		ICRCHelper GetCRCHelper();

		IPathHelper GetPathHelper();

		/// <summary>
		/// Takes no arguments, so it works on the data models the manager already holds.
		/// </summary>
		void RefreshAfterECUNetworkRead();
	}
}
