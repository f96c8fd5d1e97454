/*
 * Each test drives the component through the node supporter by creating tasks and assigning
 * signals or frames, and through the BusCfg data accessors by changing names, offsets and key slot
 * flags. It then calls one method of the node consistency checker and asserts its boolean result.
 * Most tests also assert which message ids were recorded, using the shared MessageSaver of
 * ExampleNetwork. SentOnce clears that list after each look, so a later assertion sees only the
 * messages sent by the calls after it. The tests on a loaded project break one reference at a time
 * and restore it before breaking the next.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Tests
{
	using System.Linq;

	using TorneTec.Hbc.Data;
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
	using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
	using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
	using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
	using torneTec.FlexRayMM.MessageManager.Interfaces;
	using torneTec.FlexRayMM.ProjectManager.Interfaces;

	using Xunit;

	/// <summary>
	/// The consistency checks of the torneTec node's configuration and of a loaded project.
	/// </summary>
	public class ConsistencyTests
	{
		/// <summary>
		/// xUnit creates a new instance of the class for each Fact, so every test starts from its
		/// own freshly imported network. Any messages sent during that import stay in the list
		/// until a test clears it.
		/// </summary>
		private readonly ExampleNetwork net = new ExampleNetwork();

		/// <summary>
		/// Fetched from the manager on each access rather than cached, so it works on the manager's
		/// current data even after a clear.
		/// </summary>
		private IdSPACENodeConsistencyChecker Checker
		{
			get { return this.net.Manager.GetdSPACENodeConsistencyChecker(); }
		}

		private IBusCfgAbstractTaskData TaskData
		{
			get { return this.net.BusCfg.AbstractTask.Data; }
		}

		/// <summary>
		/// Single throws unless the BusCfg holds exactly one ground state task, so every test that
		/// uses GST relies on the import having created exactly one.
		/// </summary>
		private IObjectBase GST
		{
			get { return this.net.BusCfg.GroundStateTask.TopNodes.Single(); }
		}

		/// <summary>
		/// Creates a communication task on the node built by the import and returns its BusCfg
		/// object; net.Id gives the string id that the checker methods take.
		/// </summary>
		private IObjectBase Task(string name)
		{
			return this.net.Supporter.CreateTask(this.net.NodeId, ETaskType.Communication, name);
		}

		/// <summary>
		/// True if the message was sent; forgets the messages sent so far.
		/// </summary>
		private bool SentOnce(MessageIDList id)
		{
			// Because the list is cleared after reading, a second SentOnce for the same id passes
			// only if the message was sent again after this call.
			bool sent = this.net.Sent(id);
			this.net.Messages.Messages.Clear();
			return sent;
		}

		/// <summary>
		/// The node simulates the whole frame EngineStatus (both signals) and the signal-less frame EngineRawData of the Engine on channel A.
		/// </summary>
		private void SimulateEngineFrames()
		{
			// These are KMatrix ids of the signal instance, frame and ECU out port. Later tests
			// look up the node's copies under the KMatrix id followed by A, such as
			// EngineSpeed_InstanceA and EngineRawDataA.
			this.net.Supporter.AssignSignalToSimulation(this.net.NodeId, "EngineSpeed_Instance", "Engine_Out_A");
			this.net.Supporter.AssignSignalToSimulation(this.net.NodeId, "EngineTemperature_Instance", "Engine_Out_A");
			this.net.Supporter.AssignFrameToSimulation(this.net.NodeId, "EngineRawData", "Engine_Out_A");
		}

		[Fact]
		public void ChecksTheConfigurationAndRefusesABadTaskNameOrTiming()
		{
			IObjectBase task = this.Task("Task1");
			// A valid name with the default timing passes when overlap with the ground state task
			// is not allowed.
			Assert.True(this.Checker.CheckConfigurationConsistency(false));

			// A name that begins with a digit makes the whole configuration check fail.
			this.TaskData.ShortName.SetValue(task, "1st_task");
			Assert.False(this.Checker.CheckConfigurationConsistency(false));
			Assert.True(this.SentOnce(MessageIDList.ID_FLCM_TASK_INVALID_NAME));

			// the task runs on the ground state task: wrong timing, which the caller may allow
			this.TaskData.ShortName.SetValue(task, "Task1");
			// Copying the ground state task's offset places the new task exactly on it.
			this.TaskData.Offset.SetValue(task, this.TaskData.Offset.GetValue(this.GST));
			Assert.False(this.Checker.CheckConfigurationConsistency(false));
			Assert.True(this.SentOnce(MessageIDList.ID_FLCM_APPTASK_AND_GROUNDSTATETASK_ARE_OVERLAPPED));
			// The same data passes once the argument allows the overlap.
			Assert.True(this.Checker.CheckConfigurationConsistency(true));
		}

		[Fact]
		public void FindsTheConfigurationConsistentBeforeAnyImportAndAfterAClear()
		{
			// With import set to false the component never reads network.xml, so the check runs on
			// data that was never filled.
			var fresh = new ExampleNetwork(import: false);
			Assert.True(fresh.Manager.GetdSPACENodeConsistencyChecker().CheckConfigurationConsistency(false));

			((IProjectComponent)this.net.Manager).ClearDataStructure();
			Assert.True(this.Checker.CheckConfigurationConsistency(false));
		}

		[Fact]
		public void RefusesAnEmptyTaskNameAndOneUsedTwice()
		{
			IObjectBase task1 = this.Task("Task1");
			IObjectBase task2 = this.Task("Task2");
			Assert.True(this.Checker.IsTaskNameValid(this.net.Id(task2)));
			// The ground state task's own name also counts as valid.
			Assert.True(this.Checker.IsTaskNameValid(this.net.Id(this.GST)));

			this.TaskData.ShortName.SetValue(task2, string.Empty);
			Assert.False(this.Checker.IsTaskNameValid(this.net.Id(task2)));
			Assert.True(this.SentOnce(MessageIDList.ID_FLCM_TASK_INVALID_NAME));

			this.TaskData.ShortName.SetValue(task2, "Task1");
			// The check on task1 fails even though task1 itself was not renamed: task2 now shares
			// its name.
			Assert.False(this.Checker.IsTaskNameValid(this.net.Id(task1)));
			Assert.True(this.SentOnce(MessageIDList.ID_FLCM_NAME_NOT_UNIQUE));
		}

		[Fact]
		public void RefusesATaskTimingThatDoesNotFitTheCycle()
		{
			IObjectBase task = this.Task("Task1");
			string id = this.net.Id(task);
			Assert.True(this.Checker.IsTaskTimingValid(id));
			Assert.True(this.Checker.IsTaskTimingValid(this.net.Id(this.GST)));

			// Starting 1 us after the ground state task's offset puts the task inside it, so the
			// overlap message is sent rather than a range error.
			this.TaskData.Offset.SetValue(task, this.TaskData.Offset.GetValue(this.GST) + 1);
			Assert.False(this.Checker.IsTaskTimingValid(id));
			Assert.True(this.SentOnce(MessageIDList.ID_FLCM_APPTASK_AND_GROUNDSTATETASK_ARE_OVERLAPPED));

			// ends after the 5000 us cycle
			this.TaskData.Offset.SetValue(task, 5000u);
			// A task that ends past the cycle is reported with a different id than an overlap, so
			// the two failures can be told apart.
			Assert.False(this.Checker.IsTaskTimingValid(id));
			Assert.True(this.SentOnce(MessageIDList.AT_WIZARD_ANALYZER_OFFSET_TOO_BIG_WCET_EXCEPTION));

			// a cycle repetition that is no power of two
			this.TaskData.Offset.SetValue(task, 1000u);
			this.TaskData.CycleRepetition.SetValue(task, 3);
			Assert.False(this.Checker.IsTaskTimingValid(id));
		}

		[Fact]
		public void KeepsTheGroundStateTask()
		{
			IObjectBase task = this.Task("Task1");
			// An ordinary task may be removed, but the ground state task may not. Trying anyway
			// throws IncorrectEntityTypeException and leaves exactly one ground state task in
			// place.
			Assert.True(this.Checker.CanTaskBeRemoved(this.net.Id(task)));
			Assert.False(this.Checker.CanTaskBeRemoved(this.net.Id(this.GST)));
			Assert.Throws<IncorrectEntityTypeException>(() => this.net.Supporter.RemoveTask(this.net.Id(this.GST)));
			Assert.Single(this.net.BusCfg.GroundStateTask.TopNodes);
		}

		[Fact]
		public void OffersFramesAndSignalsOfOtherECUsForSimulationAndMonitoring()
		{
			string node = this.net.NodeId;
			// Each call takes the node id together with KMatrix ids of a signal instance or frame
			// and the port of the ECU that sends it. The Engine items are on channel A, the Brake
			// signal on B.
			Assert.True(this.Checker.CanSignalBeSimulated(node, "EngineSpeed_Instance", "Engine_Out_A"));
			Assert.True(this.Checker.CanFrameBeSimulated(node, "EngineRawData", "Engine_Out_A"));
			Assert.True(this.Checker.CanSignalBeMonitored(node, "BrakePressure_Instance", "Brake_Out_B"));
			Assert.True(this.Checker.CanFrameBeMonitored(node, "EngineRawData", "Engine_Out_A"));
		}

		[Fact]
		public void FitsStaticFramesAndSignalsToAnApplicationTaskOnly()
		{
			this.SimulateEngineFrames();
			IBusCfgEntities cfg = this.net.BusCfg;
			// After SimulateEngineFrames each simulated BusCfg element has exactly one HIL out
			// port as its child; Single throws otherwise.
			string signalPort = this.net.Id(cfg.SignalInstance.Relations.IsChildOfBusCfgOutPort.Children(cfg.SignalInstance.GetEntity("EngineSpeed_InstanceA")).Single());
			string framePort = this.net.Id(cfg.Frame.Relations.IsChildOfBusCfgOutPort.Children(cfg.Frame.GetEntity("EngineRawDataA")).Single());
			IObjectBase application = this.net.Supporter.CreateTask(this.net.NodeId, ETaskType.Application, "App1");
			this.TaskData.Offset.SetValue(application, 1000); // after slot 1, in which the task must not write the frame
			string task = this.net.Id(application);
			string gst = this.net.Id(this.GST);
			// Only the application task is accepted. The communication task and the ground state
			// task are refused for the same signal and port.
			Assert.True(this.Checker.IsSignalWithTaskCompatible("EngineSpeed_InstanceA", task, signalPort));
			Assert.True(this.Checker.IsFrameWithTaskCompatible("EngineRawDataA", task, framePort));
			Assert.False(this.Checker.IsSignalWithTaskCompatible("EngineSpeed_InstanceA", this.net.Id(this.Task("Task1")), signalPort));
			Assert.False(this.Checker.IsSignalWithTaskCompatible("EngineSpeed_InstanceA", gst, signalPort));
			Assert.False(this.Checker.IsFrameWithTaskCompatible("EngineRawDataA", gst, framePort));
			// The frame that carries the simulated signals is refused when paired with the
			// signal's port.
			Assert.False(this.Checker.IsFrameWithTaskCompatible("EngineStatusA", task, signalPort));

			// the ports are served by a task already
			this.net.Supporter.AssignSignalToTask(task, "EngineSpeed_InstanceA", signalPort);
			this.net.Supporter.AssignFrameToTask(task, "EngineRawDataA", framePort);
			// The refusal holds even for the very task that was just assigned to the port.
			Assert.False(this.Checker.IsSignalWithTaskCompatible("EngineSpeed_InstanceA", task, signalPort));
			Assert.False(this.Checker.IsFrameWithTaskCompatible("EngineRawDataA", task, framePort));
		}

		[Fact]
		public void FindsALoadedProjectConsistentAndKeepsItsSignalValues()
		{
			this.SimulateEngineFrames();
			this.Task("Task1");
			IObjectBase signal = this.net.BusCfg.Signal.GetEntity("EngineTemperatureA");
			// Cleared here so that the Assert.Empty below sees only messages from the consistency
			// check.
			this.net.Messages.Messages.Clear();

			Assert.True(this.Checker.CheckProjectDataConsistency());
			// After the check the signal's coded initial value reads 40, and the next line shows
			// no message was sent.
			Assert.Equal(40UL, this.net.BusCfg.Signal.Data.CodedInitialValue.GetValue(signal));
			Assert.Empty(this.net.Messages.Messages);
		}

		[Fact]
		public void RefusesALoadedProjectThatRefersToWhatTheKMatrixNoLongerHolds()
		{
			// a simulated frame that lacks a signal its ECU sends
			this.net.Supporter.AssignSignalToSimulation(this.net.NodeId, "EngineSpeed_Instance", "Engine_Out_A");
			// Only one of the two signal instances that the Engine sends in this frame is
			// simulated, so the check reports the missing one. The removal below, by the BusCfg
			// id, restores a consistent state.
			Assert.False(this.Checker.CheckProjectDataConsistency());
			Assert.True(this.SentOnce(MessageIDList.CheckErrorMonitorSignalInstanceMissing));
			this.net.Supporter.RemoveSignalFromSimulation(this.net.NodeId, "EngineSpeed_InstanceA", "Engine_Out_A");

			// a monitor ECU that is gone
			IObjectBase cluster = this.net.BusCfg.Cluster.TopNodes.Single();
			// The id names no ECU of the network; setting it back to null afterwards makes the
			// project consistent again.
			this.net.BusCfg.Cluster.Data.XCPMasterNodeId.SetValue(cluster, "RetiredECU");
			Assert.False(this.Checker.CheckProjectDataConsistency());
			Assert.True(this.SentOnce(MessageIDList.CheckErrorMonitorECUIdNotExistent));
			this.net.BusCfg.Cluster.Data.XCPMasterNodeId.SetValue(cluster, null);

			// a simulated frame that its ECU port no longer sends
			this.net.Supporter.AssignFrameToSimulation(this.net.NodeId, "EngineRawData", "Engine_Out_A");
			// The project is consistent before the KMatrix relation is removed.
			Assert.True(this.Checker.CheckProjectDataConsistency());
			IKMatrixEntities km = this.net.KMatrix;
			// Removing the KMatrix link between Engine_Out_A and EngineRawData leaves the node's
			// copy of the frame simulated for a port that no longer sends it.
			km.Frame.Relations.IsChildOfKMatrixOutPort.Remove(km.OutPort.GetEntity("Engine_Out_A"), km.Frame.GetEntity("EngineRawData"));
			Assert.False(this.Checker.CheckProjectDataConsistency());
			Assert.True(this.SentOnce(MessageIDList.CheckErrorECUOutPortIdNotExistentInFrame));
		}

		[Fact]
		public void SetsTheKeySlotTypeOfAFrameAsTheLoadedProjectUsedItsKeySlot()
		{
			this.SimulateEngineFrames();
			IBusCfgFrameData data = this.net.BusCfg.Frame.Data;
			IObjectBase status = this.net.BusCfg.Frame.GetEntity("EngineStatusA");
			IObjectBase raw = this.net.BusCfg.Frame.GetEntity("EngineRawDataA");
			// After the import EngineStatus is a startup key frame.
			Assert.Equal(EFlexRayKeySlotType.e_Startup, data.FlexRayKeyFrameType.GetValue(status));

			data.KeySlotWasUsed.SetValue(status, false);
			this.Checker.CheckProjectDataConsistency();
			// With KeySlotWasUsed false, the check sets the key slot type to e_Null; setting the
			// flag back to true restores e_Startup on the next check.
			Assert.Equal(EFlexRayKeySlotType.e_Null, data.FlexRayKeyFrameType.GetValue(status));
			data.KeySlotWasUsed.SetValue(status, true);
			this.Checker.CheckProjectDataConsistency();
			Assert.Equal(EFlexRayKeySlotType.e_Startup, data.FlexRayKeyFrameType.GetValue(status));

			// EngineRawData is neither a sync nor a startup frame
			this.net.Messages.Messages.Clear();
			data.KeySlotWasUsed.SetValue(raw, true);
			// Marking a frame as a used key slot when it is neither sync nor startup only warns.
			// The check still returns true and leaves its type at e_Null.
			Assert.True(this.Checker.CheckProjectDataConsistency());
			Assert.Equal(EFlexRayKeySlotType.e_Null, data.FlexRayKeyFrameType.GetValue(raw));
			Assert.True(this.net.Sent(MessageIDList.CheckWarningKeySlotFrameNotSyncOrStartUp));
		}
	}
}
