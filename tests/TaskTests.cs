/*
 * Tests the node's tasks through the supporter. A new application task gets an offset and a WCET.
 * Assigning simulated frames or signals to it creates an exit communication task, and the exit
 * task's WCET is added to the application task's. Removing them brings every value back. The
 * expected numbers come from the example network's timing. The refusal tests check that a rejected
 * request leaves the task set as it was.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Tests
{
	using System;
	using System.Linq;

	using TorneTec.Hbc.Data;
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
	using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
	using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;

	using Xunit;

	/// <summary>
	/// Tasks of the torneTec node: created, placed, given frames and signals, timed (DS1006 timing table) and removed.
	/// </summary>
	public class TaskTests
	{
		/// <summary>
		/// A fresh network per test, since xUnit builds the class anew for each fact.
		/// </summary>
		private readonly ExampleNetwork net = new ExampleNetwork();

		private IBusCfgEntities Cfg
		{
			get { return this.net.BusCfg; }
		}

		private uint? WCET(IObjectBase task)
		{
			return this.Cfg.AbstractTask.Data.WCET.GetValue(task);
		}

		[Fact]
		public void CreatesAnApplicationTaskGivesItAFrameAndASignalAndRemovesIt()
		{
			string node = this.net.NodeId;
			// The node starts with one ground state task. Its WCET is kept so the end of the test
			// can show that it never changed.
			IObjectBase gst = this.Cfg.GroundStateTask.TopNodes.Single();
			uint? gstWCET = this.WCET(gst);

			IObjectBase app = this.net.Supporter.CreateTask(node, ETaskType.Application, "App1");
			Assert.Equal(0u, this.Cfg.AbstractTask.Data.Offset.GetValue(app));
			// 6 is the base WCET of an application task with no function WCET; it reappears as the
			// "+ 6" in the sums below.
			Assert.Equal(6u, this.WCET(app));
			// placed after the first one
			IObjectBase app2 = this.net.Supporter.CreateTask(node, ETaskType.Application, "App2");
			// App1 runs from 0 and ends at 0 + 6, so App2 is placed at offset 7.
			Assert.Equal(7u, this.Cfg.AbstractTask.Data.Offset.GetValue(app2));

			// the function's own WCET, as the host sets it
			this.Cfg.ApplicationTask.Data.FunctionWCET.SetValue(app, 100);
			// The WCET is recalculated on request: 100 + 6 = 106.
			this.net.Supporter.RecalculateWCET(this.net.Id(app));
			Assert.Equal(106u, this.WCET(app));

			// after slot 1 (EngineStatus), in which the task must not write the frame
			this.Cfg.AbstractTask.Data.Offset.SetValue(app, 1000);
			this.net.Supporter.AssignSignalToSimulation(node, "EngineTemperature_Instance", "Engine_Out_A");
			this.net.Supporter.AssignFrameToSimulation(node, "EngineRawData", "Engine_Out_A");
			this.net.Supporter.AssignSignalToTask(this.net.Id(app), "EngineTemperature_InstanceA", this.net.PortOf("EngineStatusA"));
			// The signal assignment creates one communication task under App1, named "ExitCode".
			// The task holds the whole HIL frame EngineStatusA.
			IObjectBase exit = this.Cfg.ApplicationTask.Relations.IsParentOfBusCfgCommunicationTask.Children(app).Single();
			Assert.Equal("ExitCode", this.Cfg.AbstractTask.Data.ShortName.GetValue(exit));
			Assert.Equal(new[] { this.Cfg.Frame.GetEntity("EngineStatusA") }, this.Cfg.CommunicationTask.Relations.IsParentOfBusCfgFrame.Children(exit));
			// exit task: static TX of the 8 byte frame with 2 signals (15.8 us) + 6; application task: 100 + 22 + 6
			Assert.Equal(22u, this.WCET(exit));
			Assert.Equal(128u, this.WCET(app));

			this.net.Supporter.AssignFrameToTask(this.net.Id(app), "EngineRawDataA", this.net.PortOf("EngineRawDataA"));
			// EngineRawDataA joins the same exit task, which now holds two LPDUs. The application
			// task grows from 128 to 150, that is, by 22.
			Assert.Equal(2, this.Cfg.CommunicationTask.Relations.IsParentOfBusCfgLPDU.Children(exit).Count());
			Assert.Equal(150u, this.WCET(app));

			this.net.Supporter.RemoveSignalFromTask(this.net.Id(app), "EngineTemperature_InstanceA", this.net.PortOf("EngineStatusA"));
			// With the signal gone only EngineRawData remains, and 134 = 106 + 28.
			Assert.Equal(134u, this.WCET(app));
			this.net.Supporter.RemoveFrameFromTask(this.net.Id(app), "EngineRawDataA", this.net.PortOf("EngineRawDataA"));
			Assert.Equal(106u, this.WCET(app));
			// Removing the last frame deletes the exit task itself, and the WCET returns to 106.
			Assert.Empty(this.Cfg.CommunicationTask.TopNodes);

			this.net.Supporter.RemoveTask(this.net.Id(app));
			this.net.Supporter.RemoveTask(this.net.Id(app2));
			// After both application tasks are removed, only the ground state task is left, with
			// its original WCET.
			Assert.Same(gst, this.Cfg.AbstractTask.TopNodes.Single());
			Assert.Equal(gstWCET, this.WCET(gst));
		}

		[Fact]
		public void RefusesATaskNameTwiceASecondGroundStateTaskAndRemovingIt()
		{
			string node = this.net.NodeId;
			this.net.Supporter.CreateTask(node, ETaskType.Application, "App1");
			// Task names are unique across task types.
			Assert.Throws<EntityAlreadyExistsException>(() => this.net.Supporter.CreateTask(node, ETaskType.Communication, "App1"));
			// "Synchronization task" is the ground state task's name, so no new task may take it.
			Assert.Throws<EntityAlreadyExistsException>(() => this.net.Supporter.CreateTask(node, ETaskType.Application, "Synchronization task"));
			// A second ground state task is refused with ArgumentException; removing the existing
			// one throws IncorrectEntityTypeException.
			Assert.Throws<ArgumentException>(() => this.net.Supporter.CreateTask(node, ETaskType.GroundState, "GST2"));
			IObjectBase gst = this.Cfg.GroundStateTask.TopNodes.Single();
			Assert.Throws<IncorrectEntityTypeException>(() => this.net.Supporter.RemoveTask(this.net.Id(gst)));
			// The ground state task plus App1: none of the refused requests added or removed a
			// task.
			Assert.Equal(2, this.Cfg.AbstractTask.TopNodes.Count());
		}

		[Fact]
		public void RefusesASignalTheApplicationTaskCannotHandle()
		{
			string node = this.net.NodeId;
			IObjectBase app = this.net.Supporter.CreateTask(node, ETaskType.Application, "App1");
			this.net.Supporter.AssignSignalToSimulation(node, "EngineTemperature_Instance", "Engine_Out_A");
			this.net.Supporter.AssignSignalToSimulation(node, "DiagnosticRequest_Instance", "Gateway_Out_A");

			// at offset 0 the task would write EngineStatus while slot 1 is sent; Diagnostics is a dynamic frame
			Assert.Throws<ArgumentException>(() =>
				this.net.Supporter.AssignSignalToTask(this.net.Id(app), "EngineTemperature_InstanceA", this.net.PortOf("EngineStatusA")));
			// Moved past slot 1, EngineStatus would be accepted, as in the first test. The dynamic
			// frame Diagnostics is still refused.
			this.Cfg.AbstractTask.Data.Offset.SetValue(app, 1000);
			Assert.Throws<ArgumentException>(() =>
				this.net.Supporter.AssignSignalToTask(this.net.Id(app), "DiagnosticRequest_InstanceA", this.net.PortOf("DiagnosticsA")));
			// Neither refused assignment left an exit task behind.
			Assert.Empty(this.Cfg.CommunicationTask.TopNodes);
		}
	}
}
