/*
 * Declares the operations that configure the node. Frames and signals are assigned to simulation,
 * monitoring and tasks, always keyed by string IDs. Tasks are created and removed, and code
 * generation is prepared. Hardware is set or checked against the configuration, and physical types
 * and coded ranges are deduced. Most calls name the element by ID together with a portId, because
 * the same frame or signal can appear on several ports.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	using System.Collections.Generic;

	using TorneTec.Hbc.Data;
	using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;

	/// <summary>
	/// Configures the torneTec node: simulated and monitored frames and signals, tasks, hardware.
	/// </summary>
	public interface IdSPACENodeConfigurationSupporter
	{
		bool IsCodeGenerationPossible { get; }

		/// <summary>
		/// Counts are returned as uint for the node with the given ID.
		/// </summary>
		uint GetNumberOfSyncFrames(string nodeId);

		uint GetNumberOfStartUpSyncFrames(string nodeId);

		/// <summary>
		/// Each Assign call for simulation or monitoring has a matching Remove call with the same
		/// arguments below.
		/// </summary>
		void AssignSignalToSimulation(string nodeId, string signalInstanceId, string portId);

		void AssignFrameToSimulation(string nodeId, string frameId, string portId);

		void AssignSignalToMonitoring(string nodeId, string signalInstanceId, string portId);

		void AssignFrameToMonitoring(string nodeId, string frameId, string portId);

		void RemoveSignalFromSimulation(string nodeId, string signalInstanceId, string portId);

		void RemoveFrameFromSimulation(string nodeId, string frameId, string portId);

		void RemoveSignalFromMonitoring(string nodeId, string signalInstanceId, string portId);

		void RemoveFrameFromMonitoring(string nodeId, string frameId, string portId);

		/// <summary>
		/// Returns the created task object; later task calls find it through its ID string.
		/// </summary>
		IObjectBase CreateTask(string nodeId, ETaskType taskType, string taskShortName);

		void RecalculateWCET(string taskId);

		void RemoveTask(string taskId);

		void AssignSignalToTask(string taskId, string signalInstanceId, string portId);

		void AssignFrameToTask(string taskId, string frameId, string portId);

		void RemoveSignalFromTask(string taskId, string signalInstanceId, string portId);

		void RemoveFrameFromTask(string taskId, string frameId, string portId);

		void PrepareForCodeGeneration(string nodeId);

		/// <summary>
		/// The three hardware levels are given as enums here. removeTaskConfiguration controls
		/// whether the existing task setup is discarded.
		/// </summary>
		void SetHardwareType(string nodeId, ESupportedBoardType boardType, ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, bool removeTaskConfiguration);

		/// <summary>
		/// Returns a compatibility level, while ListConfigurationViolations with the same arguments
		/// returns nothing.
		/// </summary>
		EBoardTypeCompatibilityLevel CheckConfigurationAgainstHardware(string nodeId, ESupportedBoardType boardType, ESupportedIOBoardType IOBoardType, ESupportedCCType CCType);

		void ListConfigurationViolations(string nodeId, ESupportedBoardType boardType, ESupportedIOBoardType IOBoardType, ESupportedCCType CCType);

		/// <summary>
		/// Same chain as the hardware helper, but in enums: IO boards depend on the processor
		/// board, and CCs depend on both.
		/// </summary>
		IList<ESupportedBoardType> GetSupportedProcessorBoards();

		IList<ESupportedIOBoardType> GetSupportedIOBoards(ESupportedBoardType boardType);

		IList<ESupportedCCType> GetSupportedCCs(ESupportedBoardType boardType, ESupportedIOBoardType IOBoardType);

		void DeducePhysicalDataTypes();

		/// <summary>
		/// Undoes DeducePhysicalDataTypes.
		/// </summary>
		void ClearDeducedPhysicalDataTypes();

		void DeduceCodedMinMaxValues();

		/// <summary>
		/// GetPhysicalValue and GetCodedValue convert in opposite directions through the coding
		/// named by codingId. They use object for both input and result.
		/// </summary>
		object GetPhysicalValue(object codedValue, string codingId);

		object GetCodedValue(object physicalValue, string codingId);

		void SetPayloadLengthManipulationProperty(string frameId, string portId);

		void SetAliveCounterProperty(string portId);

		void SetDefaultSlotSafetyMarginsFactor();

		void SetUseCommonBufferProperty(IObjectBase hilFrame, bool useCommonBuffer);

		void SetTransmissionModeOfHilPDU(IObjectBase hilPDU, uint transmissionMode);
	}
}
