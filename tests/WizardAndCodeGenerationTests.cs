/*
 * Tests the configuration wizard and the preparation for code generation on the example network.
 * ConfigureNode sets DS1006/DS2211 hardware with the chosen controller type, simulates and
 * monitors a mix of static, key slot and dynamic frames, and has the wizard create the
 * communication tasks. Most tests then assign frames to controllers and buffers and compare the
 * results as strings built by Buffers. The others count the sync and startup frames, check the C
 * code names that PrepareForCodeGeneration writes, and check when IsCodeGenerationPossible turns
 * false.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Tests
{
	using System.Collections.Generic;
	using System.Linq;

	using TorneTec.Hbc.Data;
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
	using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
	using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
	using torneTec.FlexRayMM.MessageManager.Interfaces;

	using Xunit;

	/// <summary>
	/// The configuration wizard's tasks, the frames given to controllers and buffers, the key slot counts and the
	/// preparation of code generation.
	/// </summary>
	public class WizardAndCodeGenerationTests
	{
		/// <summary>
		/// A fresh network per test, since xUnit builds the class anew for each fact.
		/// </summary>
		private readonly ExampleNetwork net = new ExampleNetwork();

		private IdSPACENodeConfigurationWizard Wizard
		{
			get { return this.net.Manager.GetdSPACENodeConfigurationWizard(); }
		}

		private IBusCfgEntities Cfg
		{
			get { return this.net.BusCfg; }
		}

		private IObjectBase Task(string shortName)
		{
			// Single throws if no task, or more than one, has this short name.
			return this.Cfg.AbstractTask.TopNodes.Single(t => this.Cfg.AbstractTask.Data.ShortName.GetValue(t) == shortName);
		}

		/// <summary>
		/// On the controller type: simulates two static frames of Engine (slot 1 key slot, slot 20) and the dynamic
		/// Diagnostics (slot 70), monitors GatewayInfo (slot 10) and lets the wizard create the tasks.
		/// </summary>
		private void ConfigureNode(ESupportedCCType ccType)
		{
			string node = this.net.NodeId;
			// The hardware type is set first and the wizard runs last, after every assignment. A
			// frame assigned later needs AutomaticallyAssignSignalToTask, as the first test shows.
			this.net.Supporter.SetHardwareType(node, ESupportedBoardType.DS1006, ESupportedIOBoardType.DS2211, ccType, false);
			this.net.Supporter.AssignSignalToSimulation(node, "EngineTemperature_Instance", "Engine_Out_A");
			this.net.Supporter.AssignFrameToSimulation(node, "EngineRawData", "Engine_Out_A");
			this.net.Supporter.AssignSignalToSimulation(node, "DiagnosticRequest_Instance", "Gateway_Out_A");
			this.net.Supporter.AssignSignalToMonitoring(node, "VehicleSpeed_Instance", "Gateway_Out_A");
			this.Wizard.AutomaticallyCreateAndConfigureTasks(node);
		}

		/// <summary>
		/// The controller and each of its buffers by number: LPDU, direction, payload (16 bit words), channel.
		/// </summary>
		private string[] Buffers(IObjectBase controller)
		{
			IBusCfgCCBufferData data = this.Cfg.CCBuffer.Data;
			// Buffers are sorted by number. Each one becomes "number LPDU direction payload
			// channel", for example "0 EngineStatus_LPDUA Producer 4 A". Single requires exactly
			// one LPDU per buffer.
			return this.Cfg.CommunicationController.Relations.IsParentOfBusCfgCCBuffer.Children(controller)
				.OrderBy(b => data.BufferNumber.GetValue(b))
				.Select(b => data.BufferNumber.GetValue(b) + " " + this.net.Id(this.Cfg.CCBuffer.Relations.IsParentOfBusCfgLPDU.Children(b).Single())
					+ " " + data.BufferDirection.GetValue(b) + " " + data.PayloadLength.GetValue(b) + " " + data.Channel.GetValue(b))
				.ToArray();
		}

		[Fact]
		public void WizardCreatesTheTasksOfTheSimulatedFramesAndAssignsTheirSignals()
		{
			this.ConfigureNode(ESupportedCCType.DS180);

			var relations = this.Cfg.CommunicationTask.Relations;
			// The ground state task comes first, followed by the three communication tasks the
			// wizard added.
			Assert.Equal(new[] { "Synchronization task", "ComTaskStaticDeliver", "ComTaskDynamicDeliver", "ComTaskStaticFetch" },
				this.Cfg.AbstractTask.TopNodes.Select(t => this.Cfg.AbstractTask.Data.ShortName.GetValue(t)));
			IObjectBase staticDeliver = this.Task("ComTaskStaticDeliver");
			Assert.Equal(ECommunciationTaskType.StaticDeliverTask, this.Cfg.CommunicationTask.Data.TaskType.GetValue(staticDeliver));
			// Both simulated static frames go to the static deliver task. The dynamic Diagnostics
			// goes to its own deliver task, and the monitored GatewayInfo goes to the static fetch
			// task.
			Assert.Equal(new[] { "EngineStatusA", "EngineRawDataA" }, relations.IsParentOfBusCfgFrame.Children(staticDeliver).Select(this.net.Id));
			Assert.Equal(new[] { "DiagnosticsA" }, relations.IsParentOfBusCfgFrame.Children(this.Task("ComTaskDynamicDeliver")).Select(this.net.Id));
			Assert.Equal(new[] { "GatewayInfoA" }, relations.IsParentOfBusCfgFrame.Children(this.Task("ComTaskStaticFetch")).Select(this.net.Id));
			// the deliver tasks end where they were placed (4790 before the ground state task, 2925 before the dynamic
			// part) however long they run, the static fetch task starts after the static part (3000 us)
			Assert.Equal(new uint?[] { 4923, 4746, 2898, 3075 }, this.Cfg.AbstractTask.TopNodes.Select(t => this.Cfg.AbstractTask.Data.Offset.GetValue(t)));
			// The wizard fixes the offset of its tasks, so it cannot be set.
			Assert.False(this.Cfg.AbstractTask.Data.Offset.IsSettable(staticDeliver));

			this.net.Supporter.AssignSignalToSimulation(this.net.NodeId, "BrakePressure_Instance", "Brake_Out_A");
			// A signal simulated after the wizard ran is appended to the existing static deliver
			// task.
			this.Wizard.AutomaticallyAssignSignalToTask(this.net.NodeId, "BrakePressure_InstanceA", this.net.PortOf("BrakeStatusA"));
			Assert.Equal(new[] { "EngineStatusA", "EngineRawDataA", "BrakeStatusA" }, relations.IsParentOfBusCfgFrame.Children(staticDeliver).Select(this.net.Id));
		}

		[Fact]
		public void AssignsTheFramesToTheBuffersOfAnERayController()
		{
			this.ConfigureNode(ESupportedCCType.DS180);
			this.Wizard.AutomaticallyAssignFramesToCCsAndBuffers(this.net.NodeId);

			IObjectBase controller = this.Cfg.CommunicationController.TopNodes.Single();
			IBusCfgCommunicationControllerData data = this.Cfg.CommunicationController.Data;
			Assert.Equal("CTR0", data.ShortName.GetValue(controller));
			// One E-Ray controller, CTR0, with 128 buffers.
			Assert.Equal(128u, data.BuffersNumber.GetValue(controller));
			// the key slot first, the other static slots, then the dynamic segment
			Assert.Equal(new[] { "0 EngineStatus_LPDUA Producer 4 A", "1 EngineRawData_LPDUA Producer 8 A", "2 GatewayInfo_LPDUA Consumer 4 A", "3 Diagnostics_LPDUA Producer 4 A" },
				this.Buffers(controller));
			// Buffers 0 to 2 hold the static slots, so 2 is the last buffer of segment 1, and
			// buffer 3 starts the dynamic part.
			Assert.Equal(2u, data.LastMessageBufferInSegment1.GetValue(controller));
			// the longest dynamic frame sent
			Assert.Equal(4u, data.PPayloadLengthDynMax.GetValue(controller));
			// The key slot is slot 1 of EngineStatus, and it is used for both sync and startup.
			Assert.Equal(1u, data.PKeySlotId.GetValue(controller));
			Assert.True(data.PKeySlotUsedForSync.GetValue(controller) & data.PKeySlotUsedForStartup.GetValue(controller));

			this.Wizard.SetStaticTXBuffersTransmissionMode(this.net.NodeId, EBufferTransmissionMode.TriggerModeAlwaysAtSubsequentStaticSlotBoundary);
			// Only the static producer buffers 0 and 1 get the mode. The consumer buffer 2 and the
			// dynamic buffer 3 stay null.
			Assert.Equal(new EBufferTransmissionMode?[] { EBufferTransmissionMode.TriggerModeAlwaysAtSubsequentStaticSlotBoundary, EBufferTransmissionMode.TriggerModeAlwaysAtSubsequentStaticSlotBoundary, null, null },
				this.Cfg.CommunicationController.Relations.IsParentOfBusCfgCCBuffer.Children(controller).OrderBy(b => this.Cfg.CCBuffer.Data.BufferNumber.GetValue(b))
					.Select(b => this.Cfg.CCBuffer.Data.BufferTransmissionMode.GetValue(b)));
		}

		[Fact]
		public void NumbersTheBuffersOfAStaticSlotOnceWhenItsReceivedFrameComesFirst()
		{
			string node = this.net.NodeId;
			this.net.Supporter.SetHardwareType(node, ESupportedBoardType.DS1006, ESupportedIOBoardType.DS2211, ESupportedCCType.DS180, false);
			this.net.Supporter.AssignSignalToMonitoring(node, "VehicleSpeed_Instance", "Gateway_Out_A");
			this.net.Supporter.AssignSignalToSimulation(node, "EngineTemperature_Instance", "Engine_Out_A");
			this.net.Supporter.AssignFrameToSimulation(node, "EngineRawData", "Engine_Out_A");
			this.Wizard.AutomaticallyCreateAndConfigureTasks(node);
			// EngineRawData moved into GatewayInfo's static slot 10, received before it is sent
			this.net.KMatrix.LPDU.Data.SlotId.SetValue(this.net.KMatrix.LPDU.GetEntity("EngineRawData_LPDU"), 10);
			this.Wizard.AutomaticallyAssignFramesToCCsAndBuffers(node);

			IObjectBase controller = this.Cfg.CommunicationController.TopNodes.Single();
			// GatewayInfo, received in slot 10, takes buffer 1 and EngineRawData takes buffer 2.
			// The slot is numbered once, with consecutive buffers, and the last static buffer is
			// still 2.
			Assert.Equal(new[] { "0 EngineStatus_LPDUA Producer 4 A", "1 GatewayInfo_LPDUA Consumer 4 A", "2 EngineRawData_LPDUA Producer 8 A" }, this.Buffers(controller));
			Assert.Equal(2u, this.Cfg.CommunicationController.Data.LastMessageBufferInSegment1.GetValue(controller));
		}

		[Fact]
		public void AssignsTheFramesToTheBuffersOfAnMFR4300Controller()
		{
			this.ConfigureNode(ESupportedCCType.DS181_PCC);
			this.Wizard.AutomaticallyAssignFramesToCCsAndBuffers(this.net.NodeId);

			IObjectBase controller = this.Cfg.CommunicationController.TopNodes.Single();
			IBusCfgCommunicationControllerData data = this.Cfg.CommunicationController.Data;
			// The MFR4300 (DS181_PCC) controller offers 120 buffers instead of 128.
			Assert.Equal(120u, data.BuffersNumber.GetValue(controller));
			// two memory segments: the static slots at the cluster's static payload (8 words), the dynamic frame (4 words)
			Assert.Equal(new uint?[] { 8, 4, 2 }, new[] { data.MessageBuffer1DataSize.GetValue(controller), data.MessageBuffer2DataSize.GetValue(controller), data.LastMessageBufferInSegment1.GetValue(controller) });
			// Every static buffer gets segment 1's size of 8, even the 4-word frames EngineStatus
			// and GatewayInfo.
			Assert.Equal(new[] { "0 EngineStatus_LPDUA Producer 8 A", "1 EngineRawData_LPDUA Producer 8 A", "2 GatewayInfo_LPDUA Consumer 8 A", "3 Diagnostics_LPDUA Producer 4 A" },
				this.Buffers(controller));
			Assert.Equal(1u, data.PKeySlotId.GetValue(controller));
		}

		[Fact]
		public void CountsTheSyncAndStartupFramesTheNodeSends()
		{
			string node = this.net.NodeId;
			this.net.Supporter.AssignSignalToSimulation(node, "EngineTemperature_Instance", "Engine_Out_A");
			this.net.Supporter.AssignSignalToSimulation(node, "BrakePressure_Instance", "Brake_Out_A");
			this.net.Supporter.AssignFrameToSimulation(node, "EngineRawData", "Engine_Out_A");
			// only frames of the tasks count
			Assert.Equal(0u, this.net.Supporter.GetNumberOfStartUpSyncFrames(node));
			this.Wizard.AutomaticallyCreateAndConfigureTasks(node);
			// After the wizard, no frame is sync only and two are startup sync frames:
			// EngineStatus and BrakeStatus.
			Assert.Equal(new uint[] { 0, 2 }, new[] { this.net.Supporter.GetNumberOfSyncFrames(node), this.net.Supporter.GetNumberOfStartUpSyncFrames(node) });

			// BrakeStatus made a sync frame only: its controller's key slot is no startup slot
			this.net.Manager.GetParameterAccess().SetParameter(this.Cfg.Frame.GetEntity("BrakeStatusA"), this.Cfg.Frame.Data.FlexRayKeyFrameType, EFlexRayKeySlotType.e_Sync);
			Assert.Equal(new uint[] { 1, 1 }, new[] { this.net.Supporter.GetNumberOfSyncFrames(node), this.net.Supporter.GetNumberOfStartUpSyncFrames(node) });
			this.Wizard.AutomaticallyAssignFramesToCCsAndBuffers(node);
			IBusCfgCommunicationControllerData data = this.Cfg.CommunicationController.Data;
			// Each controller has a single key slot id, so the two key frames end up on two
			// controllers. They are ordered by ControllerNo; the second one's key slot is not used
			// for startup.
			Assert.Equal(new[] { "1 True True", "2 True False" }, this.Cfg.CommunicationController.TopNodes.OrderBy(c => data.ControllerNo.GetValue(c))
				.Select(c => data.PKeySlotId.GetValue(c) + " " + data.PKeySlotUsedForSync.GetValue(c) + " " + data.PKeySlotUsedForStartup.GetValue(c)));
		}

		[Fact]
		public void PreparesTheCodeGenerationOfACompleteNode()
		{
			string node = this.net.NodeId;
			IObjectBase app = this.net.Supporter.CreateTask(node, ETaskType.Application, "App1");
			this.Cfg.AbstractTask.Data.Offset.SetValue(app, 1000);
			this.net.Supporter.AssignSignalToSimulation(node, "EngineTemperature_Instance", "Engine_Out_A");
			this.net.Supporter.AssignSignalToTask(this.net.Id(app), "EngineTemperature_InstanceA", this.net.PortOf("EngineStatusA"));
			// App1 runs a second time in the cycle, at 3000.
			this.Cfg.ApplicationTask.Data.OffsetsVector.SetValue(app, new List<uint> { 3000 });
			this.net.Supporter.AssignSignalToMonitoring(node, "VehicleSpeed_Instance", "Gateway_Out_A");
			this.Wizard.AutomaticallyCreateAndConfigureTasks(node);

			this.net.Supporter.PrepareForCodeGeneration(node);
			// C code names in task order: empty for the ground state task, App1's own name,
			// "dsftcom_exit_App1" for its exit task, and a name built from the offset 3075 for the
			// static fetch task.
			Assert.Equal(new[] { "", "App1", "dsftcom_exit_App1", "dsftcom_task_at_3075_0_1" },
				this.Cfg.AbstractTask.TopNodes.Select(t => this.Cfg.CommunicationTask.Data.CCode.GetValue(t)));
			// The ground state task's entry code resets App1's task chain counter.
			Assert.Equal(new[] { "DSFTCOM_TASKCHAIN_CNT_RESET_App1" }, this.Cfg.GroundStateTask.Data.EntryCCode.GetValue(this.Task("Synchronization task")));
			// EngineStatus (offset 0) is sent with the data of the last of the two runs of App1 in the cycle
			Assert.Equal(1, this.Cfg.AbstractPort.Data.TaskChainCounterValue.GetValue(this.Cfg.AbstractPort.GetEntity(this.net.PortOf("EngineStatusA"))));
			Assert.True(this.net.Supporter.IsCodeGenerationPossible);
			// A single controller serves both the simulated and the monitored frame.
			Assert.Single(this.Cfg.CommunicationController.TopNodes);
		}

		[Fact]
		public void CodeGenerationIsNotPossibleWithoutControllersOrWithABadTaskTiming()
		{
			// nothing simulated or monitored: no controller
			Assert.False(this.net.Supporter.IsCodeGenerationPossible);

			this.ConfigureNode(ESupportedCCType.DS180);
			Assert.True(this.net.Supporter.IsCodeGenerationPossible);
			// a task moved onto the ground state task
			this.Cfg.AbstractTask.Data.Offset.SetValue(this.Task("ComTaskStaticFetch"), 4930);
			Assert.False(this.net.Supporter.IsCodeGenerationPossible);
			Assert.True(this.net.Sent(MessageIDList.ID_FLCM_APPTASK_AND_GROUNDSTATETASK_ARE_OVERLAPPED));
		}
	}
}
