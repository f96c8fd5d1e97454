/*
 * These tests check the node hardware and timing against the imported example network, whose node
 * starts as DS1006 with DS2211 and DS180. The supporter takes hardware as enum values, while the
 * hardware configuration helper takes and returns names as strings. Several tests place a task
 * close to the ground state task and then ask for a change that would move or grow that task. They
 * assert that a refused change leaves the board, the ground state task's offset and the task
 * offsets unchanged and sends no message. Safety margin and multiple-bus settings likewise fall
 * back to their old values when the configuration would become inconsistent.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Tests
{
	using System;
	using System.Linq;

	using TorneTec.Hbc.Data;
	using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
	using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
	using torneTec.FlexRayMM.MessageManager.Interfaces;

	using Xunit;

	/// <summary>
	/// The hardware of the torneTec node (board, IO board, CC) and its timing settings.
	/// </summary>
	public class HardwareAndTimingTests
	{
		/// <summary>
		/// A new instance per Fact gives each test its own imported network.
		/// </summary>
		private readonly ExampleNetwork net = new ExampleNetwork();

		private IHardwareConfigurationHelper Helper
		{
			get { return this.net.Manager.GetHardwareConfigurationHelper(); }
		}

		private uint GSTOffset
		{
			// The offset accessor yields a nullable value here; .Value throws
			// InvalidOperationException if the ground state task has no offset.
			get { return this.net.BusCfg.GroundStateTask.Data.Offset.GetValue(this.net.BusCfg.GroundStateTask.TopNodes.Single()).Value; }
		}

		/// <summary>
		/// A communication task of the node at the given offset.
		/// </summary>
		private IObjectBase Task(uint offset)
		{
			// Every call uses the name Task1, so each test creates at most one task this way.
			IObjectBase task = this.net.Supporter.CreateTask(this.net.NodeId, ETaskType.Communication, "Task1");
			this.net.BusCfg.AbstractTask.Data.Offset.SetValue(task, offset);
			return task;
		}

		[Fact]
		public void ListsTheSupportedHardware()
		{
			// Assert.Equal on sequences also compares order, so these lists must come back in
			// exactly this order.
			Assert.Equal(new[] { ESupportedBoardType.DS1006, ESupportedBoardType.DS1007, ESupportedBoardType.DS2650, ESupportedBoardType.DS2655 },
				this.net.Supporter.GetSupportedProcessorBoards());
			Assert.Equal(new[] { ESupportedIOBoardType.FIU, ESupportedIOBoardType.FIU_QUAD }, this.net.Supporter.GetSupportedIOBoards(ESupportedBoardType.DS2650));
			// DS183 is for single channel clusters only
			Assert.Equal(new[] { ESupportedCCType.DS180, ESupportedCCType.DS181_PCC, ESupportedCCType.DS181_QSC },
				this.net.Supporter.GetSupportedCCs(ESupportedBoardType.DS1006, ESupportedIOBoardType.DS2211));
			// DS181_FIUC is the only controller offered for DS2655 with FIUC, which is why DS180
			// is refused for that pair further down.
			Assert.Equal(new[] { "DS181_FIUC" }, this.Helper.GetAvailableControllerModules("DS2655", "FIUC"));
		}

		[Fact]
		public void SetsACompatibleHardwareAndReadsItBack()
		{
			// The hardware the node has right after the import.
			Assert.Equal(new[] { "DS1006", "DS2211", "DS180" }, new[] { this.Helper.UsedProcessorBoardType, this.Helper.UsedIOBoardType, this.Helper.UsedControllerModule });
			// With no task in the way, moving to DS1007 with DS181_PCC is rated Equal.
			Assert.Equal(EBoardTypeCompatibilityLevel.Equal,
				this.net.Supporter.CheckConfigurationAgainstHardware(this.net.NodeId, ESupportedBoardType.DS1007, ESupportedIOBoardType.DS2211, ESupportedCCType.DS181_PCC));

			this.net.Supporter.SetHardwareType(this.net.NodeId, ESupportedBoardType.DS1007, ESupportedIOBoardType.DS2211, ESupportedCCType.DS181_PCC, false);

			IObjectBase node = this.net.BusCfg.ECU.TopNodes.Single();
			Assert.Equal(ESupportedBoardType.DS1007, this.net.BusCfg.ECU.Data.BoardType.GetValue(node));
			Assert.Equal(ESupportedCCType.DS181_PCC, this.net.BusCfg.ECU.Data.CCType.GetValue(node));
			// the ground state task ends 21 us (the DS1007's free space) before the end of the 5000 us cycle
			Assert.Equal(4979u, this.GSTOffset + this.net.BusCfg.GroundStateTask.Data.WCET.GetValue(this.net.BusCfg.GroundStateTask.TopNodes.Single()));

			this.net.Messages.Messages.Clear();
			// The messages were cleared just before, so the change message asserted below comes
			// from this call.
			this.Helper.SetHardwareConfiguration("DS2650", "FIU_QUAD", "DS180");
			Assert.Equal(new[] { "DS2650", "FIU_QUAD", "DS180" }, new[] { this.Helper.UsedProcessorBoardType, this.Helper.UsedIOBoardType, this.Helper.UsedControllerModule });
			Assert.True(this.net.Sent(MessageIDList.HardwareConfigurationChangedMessage));
		}

		[Fact]
		public void RefusesAnIncompatibleHardwareAndListsTheViolation()
		{
			// the task ends just before the ground state task on the DS1006, where the DS1007's longer one would start
			IObjectBase task = this.Task(4910);
			// Saved so the test can show that the refused change below did not move the ground
			// state task.
			uint offset = this.GSTOffset;
			this.net.Messages.Messages.Clear();

			// The check rates the change CanNotBeCreated, and setting it through the supporter
			// throws ArgumentException. The four assertions that follow show the board, both
			// offsets and the message list all unchanged.
			Assert.Equal(EBoardTypeCompatibilityLevel.CanNotBeCreated,
				this.net.Supporter.CheckConfigurationAgainstHardware(this.net.NodeId, ESupportedBoardType.DS1007, ESupportedIOBoardType.DS2211, ESupportedCCType.DS180));
			Assert.Throws<ArgumentException>(() =>
				this.net.Supporter.SetHardwareType(this.net.NodeId, ESupportedBoardType.DS1007, ESupportedIOBoardType.DS2211, ESupportedCCType.DS180, false));

			Assert.Equal("DS1006", this.Helper.UsedProcessorBoardType);
			Assert.Equal(offset, this.GSTOffset);
			Assert.Equal(4910u, this.net.BusCfg.AbstractTask.Data.Offset.GetValue(task));
			Assert.Empty(this.net.Messages.Messages);

			// Listing the violations sends the overlap message that the check and the refused set
			// did not send.
			this.net.Supporter.ListConfigurationViolations(this.net.NodeId, ESupportedBoardType.DS1007, ESupportedIOBoardType.DS2211, ESupportedCCType.DS180);
			Assert.True(this.net.Sent(MessageIDList.ID_FLCM_APPTASK_AND_GROUNDSTATETASK_ARE_OVERLAPPED));

			// by name the helper overrides the configuration: it removes the tasks
			this.Helper.SetHardwareConfiguration("DS1007", "DS2211", "DS180");
			Assert.Equal("DS1007", this.Helper.UsedProcessorBoardType);
			// The override removed the communication task instead of refusing the change.
			Assert.Empty(this.net.BusCfg.CommunicationTask.TopNodes);
		}

		[Fact]
		public void RefusesHardwareThatIsNotOffered()
		{
			// DS183 is missing from the CC list for DS1006 with DS2211, FIU from the IO boards for
			// DS1006, and DS180 from the list for DS2655 with FIUC. Each combination throws
			// ArgumentException, and the used controller stays DS180.
			Assert.Throws<ArgumentException>(() =>
				this.net.Supporter.CheckConfigurationAgainstHardware(this.net.NodeId, ESupportedBoardType.DS1006, ESupportedIOBoardType.DS2211, ESupportedCCType.DS183));
			Assert.Throws<ArgumentException>(() =>
				this.net.Supporter.SetHardwareType(this.net.NodeId, ESupportedBoardType.DS1006, ESupportedIOBoardType.FIU, ESupportedCCType.DS180, false));
			Assert.Throws<ArgumentException>(() => this.Helper.CheckHardwareConfiguration("DS2655", "FIUC", "DS180"));
			Assert.Equal("DS180", this.Helper.UsedControllerModule);
		}

		[Fact]
		public void ChangesTheSafetyMarginsAndRollsThemBackWhenTheConfigurationDoesNotAllowIt()
		{
			this.Helper.TXSlotSafetyMarginFactor = 2;
			Assert.Equal(2, this.Helper.TXSlotSafetyMarginFactor);
			Assert.Equal(100, this.Helper.MaximumSlotSafetyMarginFactor);
			// A factor of 1.5 converts to 75 us.
			Assert.Equal(75, this.Helper.GetMicroSeconds(1.5));
			this.Helper.ResetSafetyMargins();
			// ResetSafetyMargins brings the TX factor back to 1.5, not to the 2 set above.
			Assert.Equal(1.5, this.Helper.TXSlotSafetyMarginFactor);

			// a task that overlaps the ground state task makes the configuration inconsistent
			this.Task(this.GSTOffset);

			// With an overlapping task present, setting the RX factor throws
			// ArgumentOutOfRangeException and the factor stays at 0.5.
			Assert.Throws<ArgumentOutOfRangeException>(() => this.Helper.RXSlotSafetyMarginFactor = 1);
			Assert.Equal(0.5, this.Helper.RXSlotSafetyMarginFactor);
		}

		[Fact]
		public void SetsMultipleBussesAndRollsThemBackWhenTheGroundStateTaskCannotMove()
		{
			var supporter = (IdSPACENodeConfigurationSupporterExtended)this.net.Supporter;
			IObjectBase settings = this.net.BusCfg.ProjectSettings.TopNodes.Single();
			var data = this.net.BusCfg.ProjectSettings.Data;

			// Turning multiple busses on moves the ground state task to offset 0 and stores
			// configuration id 1.
			supporter.SetMultipleBusses(true, 1);
			Assert.Equal(0u, this.GSTOffset);
			Assert.Equal(1u, data.ConfigurationId.GetValue(settings));
			supporter.SetAutomaticComDeliverTaskOffsetShift(7);
			Assert.Equal(7u, data.AutomaticComDeliverTaskOffsetShift.GetValue(settings));

			// Turning them off moves the ground state task away from 0 and makes the configuration
			// id no longer settable.
			supporter.SetMultipleBusses(false, 0);
			Assert.NotEqual(0u, this.GSTOffset);
			Assert.False(data.PreparedForMultipleBussesOnCN.GetValue(settings));
			Assert.False(data.ConfigurationId.IsSettable(settings));

			// a task at the cycle start leaves no room for the ground state task of a slave node
			this.Task(0);
			uint offset = this.GSTOffset;
			// With a task at offset 0 the request is not applied, yet no exception is expected:
			// the flag stays false and the ground state task keeps its offset.
			supporter.SetMultipleBusses(true, 2);
			Assert.False(data.PreparedForMultipleBussesOnCN.GetValue(settings));
			Assert.Equal(offset, this.GSTOffset);
		}
	}
}
