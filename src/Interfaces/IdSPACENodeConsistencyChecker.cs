namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	/// <summary>
	/// Checks the node configuration; each check answers and, unless silent, sends the message that says why.
	/// </summary>
	public interface IdSPACENodeConsistencyChecker
	{
		bool CheckConfigurationConsistency(bool allowIncorrectTaskTiming);

		bool CheckProjectDataConsistency();

		bool CanSignalBeSimulated(string nodeId, string signalInstanceId, string portId);

		bool CanFrameBeSimulated(string nodeId, string frameId, string portId);

		bool CanSignalBeMonitored(string nodeId, string signalInstanceId, string portId);

		bool CanFrameBeMonitored(string nodeId, string frameId, string portId);

		bool IsSignalWithTaskCompatible(string signalInstanceId, string taskId, string portId);

		bool IsFrameWithTaskCompatible(string frameId, string taskId, string portId);

		bool CanTaskBeRemoved(string taskId);

		bool IsTaskTimingValid(string taskId);

		bool IsTaskNameValid(string taskId);
	}
}
