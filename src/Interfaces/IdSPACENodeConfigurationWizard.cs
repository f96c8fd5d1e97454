namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;

	/// <summary>
	/// Configures the tasks, controllers and buffers of the torneTec node automatically.
	/// </summary>
	public interface IdSPACENodeConfigurationWizard
	{
		void AutomaticallyCreateAndConfigureTasks(string nodeId);

		void AutomaticallyAssignSignalToTask(string nodeId, string signalInstanceId, string portId);

		void AutomaticallyAssignFramesToCCsAndBuffers(string nodeId);

		void SetStaticTXBuffersTransmissionMode(string nodeId, EBufferTransmissionMode transmissionMode);
	}
}
