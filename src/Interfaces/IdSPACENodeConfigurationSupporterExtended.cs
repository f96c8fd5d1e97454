/*
 * Extends the node configuration supporter with PDU-level settings, timing options and the helpers
 * that rebuild the node configuration from the KMatrix. Several of these helpers take an optional
 * IKMatrixEntities through an extra overload. Overloads of the two signal removal methods add a
 * silent mode and a choice to keep a frame that becomes empty.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	using System.Collections.Generic;
	using System.Text;

	using TorneTec.Hbc.Data;
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;

	/// <summary>
	/// The node configuration supporter's PDU features, timing settings and the helpers that update
	/// the node configuration after a change of the KMatrix.
	/// </summary>
	public interface IdSPACENodeConfigurationSupporterExtended : IdSPACENodeConfigurationSupporter
	{
		/// <summary>
		/// Clears what DeduceCodedMinMaxValues produced, like ClearDeducedPhysicalDataTypes does
		/// for types.
		/// </summary>
		void ClearDeducedCodedMinMaxValues();

		void SetMultipleBusses(bool useMultipleBusses, uint configID);

		void SetAutomaticComDeliverTaskOffsetShift(uint OffsetShiftValue);

		/// <summary>
		/// Both switch code lists are handed back through out parameters.
		/// </summary>
		void GetMuxPDUSwitchCodes(string frameId, out IList<uint> EventSwitchCodes, out IList<uint> CyclicSwitchCodes);

		IEnumerable<uint> GetSupportedTransmissionModesOfHilPDU(IObjectBase hilPDU);

		void SetIgnoreUpdateBitParameter(IObjectBase HILFrame, bool IgnoreUpdateBit);

		void SetDefaultSwitchCode(IObjectBase hilFrame, IObjectBase ecuFrame, IKMatrixData kMatrixData);

		void ConfigureAliveCounterProperty(string portId);

		/// <summary>
		/// The three flags set silence and decide whether short name and transmission mode
		/// differences are ignored when references are restored.
		/// </summary>
		void RestoreReferencesBetweenDataStructures(bool silentMode, bool ignoreShortNameDifferences, bool ignoreTranmissionMode);

		/// <summary>
		/// Works on the HIL LPDU using a caller-supplied StringBuilder and a channel postfix.
		/// </summary>
		void SetRelatedLPDUOnTheSecondChannel(string ECULPDUId, StringBuilder StringBld, string ChannelPostfix, IObjectBase HILLPDU);

		void SetRelatedPortOnTheSecondChannel(IObjectBase HILPort, IObjectBase HILElement, IRelationAccessor RelatedElementRelationAccessor);

		void ConfigureFlexRayPDUType(IObjectBase ECUFrame, IObjectBase HILPDU);

		/// <summary>
		/// The overload with IKMatrixEntities lets the caller pick the KMatrix entities to use.
		/// </summary>
		void ConfigureFlexRayPDUType(IObjectBase ECUFrame, IObjectBase HILPDU, IKMatrixEntities kMatrixEntityIfc);

		void SetInitialSignalParameters(IObjectBase ECUFrame, IObjectBase HILSignal);

		void SetInitialSignalParameters(IObjectBase ECUFrame, IObjectBase HILSignal, IObjectBase EcuSignalToUse, IKMatrixEntities kMatrixEntitiesIfc);

		void UpdateTransmissionMode(IObjectBase hilFrame);

		void ConfigureLPDUCommonBufferMode(IObjectBase ECULPDU, IObjectBase HILLPDU);

		void ConfigureLPDUCommonBufferMode(IObjectBase ECULPDU, IObjectBase HILLPDU, IKMatrixEntities kMatrixEntitiesIfc);

		/// <summary>
		/// Adds silentMode and keepEmptyFrame to the base removal, which leaves an emptied frame in
		/// place when set.
		/// </summary>
		void RemoveSignalFromSimulation(string nodeId, string signalInstanceId, string portId, bool silentMode, bool keepEmptyFrame);

		void RemoveSignalFromMonitoring(string nodeId, string signalInstanceId, string portId, bool silentMode, bool keepEmptyFrame);

		void RefreshAllTasksWCETs(IObjectBase HILNode);
	}
}
