/*
 * Tests that assigning a frame or signal of another ECU to simulation or monitoring gives the node
 * its own HIL copies of the KMatrix port, frame, LPDU, signal instance and signal, linked to their
 * KMatrix originals, and that removing the assignment deletes them again. Each test starts from a
 * fresh ExampleNetwork. HilPort, HilFrame and HilSignal find the copies by id, assert their links
 * and return them, so each helper's result feeds the next one's containment check.
 * AssertNoHilObjectLeft confirms that a removal took everything away. The remaining tests cover
 * the consistency checker's refusals, the links between the channel A and B copies, and the ECU
 * membership rules.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Tests
{
	using System;
	using System.Linq;

	using TorneTec.Hbc.Data;
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
	using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
	using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
	using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
	using torneTec.FlexRayMM.MessageManager.Interfaces;

	using Xunit;

	/// <summary>
	/// KMatrix frames and signals of other ECUs simulated and monitored by the torneTec node.
	/// </summary>
	public class SimulationAndMonitoringTests
	{
		/// <summary>
		/// xUnit builds a new instance of the class for each fact, so every test gets its own
		/// network and no assignment carries over from another test.
		/// </summary>
		private readonly ExampleNetwork net = new ExampleNetwork();

		private IBusCfgEntities Cfg
		{
			get { return this.net.BusCfg; }
		}

		/// <summary>
		/// The HIL port of the node that stands for the KMatrix port, checked for its links.
		/// </summary>
		private IObjectBase HilPort(string ecuPortId, string ecuId, string channelId, bool simulated)
		{
			var relations = this.Cfg.AbstractPort.Relations;
			// Single finds the one node port whose KMatrix parent is the given port. It throws if
			// no port stands for it, or if two do.
			IObjectBase port = this.Cfg.AbstractPort.TopNodes.Single(p =>
				relations.IsParentOfKMatrixAbstractPort.Children(p).Single() == this.net.KMatrix.AbstractPort.GetEntity(ecuPortId));
			Assert.Equal(simulated, this.Cfg.AbstractPort.Data.IsSimulated.GetValue(port));
			Assert.Equal(!simulated, this.Cfg.AbstractPort.Data.IsMonitored.GetValue(port));
			// Only a simulated copy of an "_Out_" KMatrix port is an OutPort of the BusCfg. For
			// example, Engine_Out_A gives true when simulated and false when monitored.
			Assert.Equal(simulated && ecuPortId.Contains("_Out_"), this.Cfg.OutPort.CanHandleEntity(port));
			Assert.Same(this.net.KMatrix.ECU.GetEntity(ecuId), relations.ECURef.Children(port).Single());
			Assert.Same(this.Cfg.Channel.GetEntity(channelId), relations.IsChildOfBusCfgChannel.Children(port).Single());
			// The copy belongs to the node under test, not to the KMatrix ECU it stands for; that
			// ECU is reached through ECURef.
			Assert.Equal(this.net.NodeId, this.Cfg.ECU.Data.Id.GetValue(relations.IsChildOfBusCfgECU.Children(port).Single()));
			return port;
		}

		/// <summary>
		/// The HIL frame of the KMatrix frame on channel A, in its HIL LPDU, both sent or received by the port.
		/// </summary>
		private IObjectBase HilFrame(string frameId, IObjectBase port)
		{
			// A HIL id is the KMatrix id with the channel letter appended, so "EngineRawData"
			// becomes "EngineRawDataA". Only channel A is looked up here.
			IObjectBase frame = this.Cfg.Frame.GetEntity(frameId + "A");
			Assert.Same(this.net.KMatrix.Frame.GetEntity(frameId), this.Cfg.Frame.Relations.ECUFrameRef.Children(frame).Single());
			IObjectBase lpdu = this.Cfg.Frame.Relations.IsChildOfBusCfgLPDU.Children(frame).Single();
			// The HIL LPDU follows the same pattern: "EngineRawData" gives "EngineRawData_LPDUA".
			Assert.Equal(frameId + "_LPDUA", this.Cfg.Element.Data.Id.GetValue(lpdu));
			Assert.Same(this.net.KMatrix.LPDU.GetEntity(frameId + "_LPDU"), this.Cfg.LPDU.Relations.ECULPDURef.Children(lpdu).Single());
			// The port's frames followed by its LPDUs must be exactly these two, in this order. A
			// port holding a second frame fails here.
			Assert.Equal(new[] { frame, lpdu }, this.Cfg.AbstractPort.Relations.IsParentOfBusCfgFrame.Children(port)
				.Concat(this.Cfg.AbstractPort.Relations.IsParentOfBusCfgLPDU.Children(port)));
			return frame;
		}

		/// <summary>
		/// The HIL signal instance and signal of the KMatrix signal on channel A, in the HIL frame and the port.
		/// </summary>
		private IObjectBase HilSignal(string signalId, IObjectBase frame, IObjectBase port)
		{
			// Instance ids take the form "<signal>_InstanceA", for example
			// "EngineTemperature_InstanceA".
			IObjectBase instance = this.Cfg.SignalInstance.GetEntity(signalId + "_InstanceA");
			var relations = this.Cfg.SignalInstance.Relations;
			Assert.Same(this.net.KMatrix.SignalInstance.GetEntity(signalId + "_Instance"), relations.ECUSignalInstanceRef.Children(instance).Single());
			Assert.Same(frame, relations.IsChildOfBusCfgFrame.Children(instance).Single());
			// Single: the port holds this one signal instance and no other.
			Assert.Same(instance, this.Cfg.AbstractPort.Relations.IsParentOfBusCfgSignalInstance.Children(port).Single());
			IObjectBase signal = relations.IsChildOfBusCfgSignal.Children(instance).Single();
			Assert.Equal(signalId + "A", this.Cfg.Signal.Data.Id.GetValue(signal));
			Assert.Same(this.net.KMatrix.Signal.GetEntity(signalId), this.Cfg.Signal.Relations.ECUSignalRef.Children(signal).Single());
			return signal;
		}

		/// <summary>
		/// After a removal the node has no port, frame, LPDU or signal instance left. HIL signals
		/// are checked separately, in the test that expects them gone.
		/// </summary>
		private void AssertNoHilObjectLeft()
		{
			Assert.Empty(this.Cfg.AbstractPort.TopNodes);
			Assert.Empty(this.Cfg.Frame.TopNodes);
			Assert.Empty(this.Cfg.LPDU.TopNodes);
			Assert.Empty(this.Cfg.SignalInstance.TopNodes);
		}

		[Fact]
		public void SimulatesAFrameAndASignalOfAnotherECUAndRemovesThem()
		{
			string node = this.net.NodeId;
			this.net.Supporter.AssignFrameToSimulation(node, "EngineRawData", "Engine_Out_A");
			IObjectBase port = this.HilPort("Engine_Out_A", "Engine", "ChannelA", true);
			this.HilFrame("EngineRawData", port);
			// A removal names the HIL frame ("EngineRawDataA") together with the KMatrix port
			// ("Engine_Out_A").
			this.net.Supporter.RemoveFrameFromSimulation(node, "EngineRawDataA", "Engine_Out_A");
			this.AssertNoHilObjectLeft();

			// Assigning one signal brings its whole frame along: the port gets the frame
			// EngineStatusA and its LPDU as well as the signal.
			this.net.Supporter.AssignSignalToSimulation(node, "EngineTemperature_Instance", "Engine_Out_A");
			port = this.HilPort("Engine_Out_A", "Engine", "ChannelA", true);
			IObjectBase frame = this.HilFrame("EngineStatus", port);
			IObjectBase signal = this.HilSignal("EngineTemperature", frame, port);
			Assert.Equal(40UL, this.Cfg.Signal.Data.CodedInitialValue.GetValue(signal));
			// The HIL frame of EngineStatus carries the startup key type. The wizard tests use
			// this frame as the key slot.
			Assert.Equal(EFlexRayKeySlotType.e_Startup, this.Cfg.Frame.Data.FlexRayKeyFrameType.GetValue(frame));
			this.net.Supporter.RemoveSignalFromSimulation(node, "EngineTemperature_InstanceA", "Engine_Out_A");
			this.AssertNoHilObjectLeft();
			// Taking back the last signal also deletes the HIL signal, not only its instance.
			Assert.Empty(this.Cfg.Signal.TopNodes);
		}

		[Fact]
		public void MonitorsAFrameAndASignalOfAnotherECUAndRemovesThem()
		{
			string node = this.net.NodeId;
			this.net.Supporter.AssignFrameToMonitoring(node, "EngineRawData", "Engine_Out_A");
			// false: a monitored port must have IsMonitored set and must not be an OutPort.
			this.HilFrame("EngineRawData", this.HilPort("Engine_Out_A", "Engine", "ChannelA", false));
			this.net.Supporter.RemoveFrameFromMonitoring(node, "EngineRawDataA", "Engine_Out_A");
			this.AssertNoHilObjectLeft();

			this.net.Supporter.AssignSignalToMonitoring(node, "BrakePressure_Instance", "Brake_Out_A");
			IObjectBase port = this.HilPort("Brake_Out_A", "Brake", "ChannelA", false);
			this.HilSignal("BrakePressure", this.HilFrame("BrakeStatus", port), port);
			this.net.Supporter.RemoveSignalFromMonitoring(node, "BrakePressure_InstanceA", "Brake_Out_A");
			this.AssertNoHilObjectLeft();
		}

		[Fact]
		public void AFrameThatIsNoKeyFrameStaysSoWhenOneOfItsSignalsIsTakenBack()
		{
			string node = this.net.NodeId;
			// Two signals of GatewayInfo are monitored and one is taken back, so the frame stays
			// with VehicleSpeed alone.
			this.net.Supporter.AssignSignalToMonitoring(node, "VehicleSpeed_Instance", "Gateway_Out_A");
			this.net.Supporter.AssignSignalToMonitoring(node, "DriveMode_Instance", "Gateway_Out_A");
			this.net.Supporter.RemoveSignalFromMonitoring(node, "DriveMode_InstanceA", "Gateway_Out_A");

			IObjectBase frame = this.Cfg.Frame.GetEntity("GatewayInfoA");
			// Both the frame and its LPDU keep e_Null after the removal.
			Assert.Equal(EFlexRayKeySlotType.e_Null, this.Cfg.Frame.Data.FlexRayKeyFrameType.GetValue(frame));
			Assert.Equal(EFlexRayKeySlotType.e_Null, this.Cfg.LPDU.Data.FlexRayKeyFrameType.GetValue(this.Cfg.LPDU.GetEntity("GatewayInfo_LPDUA")));
		}

		[Fact]
		public void LinksTheHilObjectsOfBothChannelsAndUnlinksThemOnRemoval()
		{
			// The same signal on both channels makes two sets of copies, one ending in "A" and one
			// in "B".
			this.net.Supporter.AssignSignalToSimulation(this.net.NodeId, "EngineSpeed_Instance", "Engine_Out_A");
			this.net.Supporter.AssignSignalToSimulation(this.net.NodeId, "EngineSpeed_Instance", "Engine_Out_B");

			// Returns the single child of the element through the relation. Single throws on zero
			// or on two, so each link must be one-to-one.
			Func<IObjectBase, IRelationAccessor, IObjectBase> other = (element, relation) => relation.Children(element).Single();
			IObjectBase portA = this.HilPort("Engine_Out_A", "Engine", "ChannelA", true);
			IObjectBase portB = this.HilPort("Engine_Out_B", "Engine", "ChannelB", true);
			// The link between the channels reads the same from both ends.
			Assert.Same(portB, other(portA, this.Cfg.OutPort.Relations.RelatedHILOutPortOnTheSecondChannel));
			Assert.Same(portA, other(portB, this.Cfg.OutPort.Relations.RelatedHILOutPortOnTheSecondChannel));
			IObjectBase frameB = other(this.Cfg.Frame.GetEntity("EngineStatusA"), this.Cfg.Frame.Relations.RelatedHILFrameOnTheSecondChannel);
			Assert.Equal("EngineStatusB", this.Cfg.Frame.Data.Id.GetValue(frameB));
			Assert.Equal("EngineStatus_LPDUB", this.Cfg.Element.Data.Id.GetValue(
				other(this.Cfg.LPDU.GetEntity("EngineStatus_LPDUA"), this.Cfg.LPDU.Relations.RelatedHILLPDUOnTheSecondChannel)));
			Assert.Equal("EngineSpeedB", this.Cfg.Signal.Data.Id.GetValue(
				other(this.Cfg.Signal.GetEntity("EngineSpeedA"), this.Cfg.Signal.Relations.RelatedHILSignalOnTheSecondChannel)));
			Assert.Equal("EngineSpeed_InstanceB", this.Cfg.SignalInstance.Data.Id.GetValue(other(this.Cfg.SignalInstance.GetEntity("EngineSpeed_InstanceA"),
				this.Cfg.SignalInstance.Relations.RelatedHILSignalInstanceOnTheSecondChannel)));

			// Removing the channel A copies leaves the channel B copies in place, but their links
			// to the other channel are gone.
			this.net.Supporter.RemoveSignalFromSimulation(this.net.NodeId, "EngineSpeed_InstanceA", "Engine_Out_A");
			Assert.Same(portB, this.Cfg.AbstractPort.TopNodes.Single());
			Assert.Empty(this.Cfg.OutPort.Relations.RelatedHILOutPortOnTheSecondChannel.Children(portB));
			Assert.Empty(this.Cfg.Frame.Relations.RelatedHILFrameOnTheSecondChannel.Children(frameB));
		}

		[Fact]
		public void RefusesWhatTheCheckerRefuses()
		{
			string node = this.net.NodeId;
			IdSPACENodeConsistencyChecker checker = this.net.Manager.GetdSPACENodeConsistencyChecker();
			// Unknown ids throw EntityDoesNotExistException, for a missing signal and for a
			// missing port alike.
			Assert.Throws<EntityDoesNotExistException>(() => this.net.Supporter.AssignSignalToSimulation(node, "NoSuchSignal_Instance", "Engine_Out_A"));
			Assert.Throws<EntityDoesNotExistException>(() => this.net.Supporter.AssignFrameToMonitoring(node, "EngineRawData", "NoSuchPort"));

			// a port that does not send the signal, a frame with signals, a port that does not send the frame
			Assert.False(checker.CanSignalBeSimulated(node, "EngineSpeed_Instance", "Brake_Out_A"));
			// Each refusal of the checker is matched by an ArgumentException from the supporter.
			Assert.Throws<ArgumentException>(() => this.net.Supporter.AssignSignalToSimulation(node, "EngineSpeed_Instance", "Brake_Out_A"));
			Assert.False(checker.CanFrameBeSimulated(node, "EngineStatus", "Engine_Out_A"));
			Assert.Throws<ArgumentException>(() => this.net.Supporter.AssignFrameToSimulation(node, "EngineStatus", "Engine_Out_A"));
			Assert.False(checker.CanSignalBeMonitored(node, "BrakePressure_Instance", "Engine_In_A"));
			Assert.Throws<ArgumentException>(() => this.net.Supporter.AssignSignalToMonitoring(node, "BrakePressure_Instance", "Engine_In_A"));
			Assert.False(checker.CanFrameBeMonitored(node, "EngineRawData", "Gateway_In_A"));

			// twice on the same port, and removed from simulation while it is monitored
			this.net.Supporter.AssignSignalToSimulation(node, "EngineSpeed_Instance", "Engine_Out_A");
			// Once EngineSpeed is simulated on Engine_Out_A, a second simulation on the same port
			// is refused.
			Assert.False(checker.CanSignalBeSimulated(node, "EngineSpeed_Instance", "Engine_Out_A"));
			Assert.Throws<ArgumentException>(() => this.net.Supporter.AssignSignalToSimulation(node, "EngineSpeed_Instance", "Engine_Out_A"));
			this.net.Supporter.AssignFrameToMonitoring(node, "EngineRawData", "Engine_Out_A");
			Assert.False(checker.CanFrameBeMonitored(node, "EngineRawData", "Engine_Out_A"));
			// EngineRawData on Engine_Out_A is monitored, not simulated, so removing it from
			// simulation throws.
			Assert.Throws<ArgumentException>(() => this.net.Supporter.RemoveFrameFromSimulation(node, "EngineRawDataA", "Engine_Out_A"));
			// The simulated and the monitored copy of the same KMatrix port Engine_Out_A are two
			// separate HIL ports.
			Assert.Equal(2, this.Cfg.AbstractPort.TopNodes.Count());
		}

		[Fact]
		public void RefusesAFrameMonitoredTwiceOnTheSecondChannel()
		{
			// EngineRawData sent on channel B too
			IKMatrixEntities km = this.net.KMatrix;
			IObjectBase portB = km.OutPort.GetEntity("Engine_Out_B");
			// The KMatrix is edited directly so that EngineRawData and its LPDU are also sent on
			// Engine_Out_B.
			km.Frame.Relations.IsChildOfKMatrixOutPort.Add(portB, km.Frame.GetEntity("EngineRawData"));
			km.LPDU.Relations.IsChildOfKMatrixOutPort.Add(portB, km.LPDU.GetEntity("EngineRawData_LPDU"));

			// The first monitoring on channel B succeeds; only the repeat of it is refused.
			this.net.Supporter.AssignFrameToMonitoring(this.net.NodeId, "EngineRawData", "Engine_Out_B");

			Assert.False(this.net.Manager.GetdSPACENodeConsistencyChecker().CanFrameBeMonitored(this.net.NodeId, "EngineRawData", "Engine_Out_B"));
			Assert.Throws<ArgumentException>(() => this.net.Supporter.AssignFrameToMonitoring(this.net.NodeId, "EngineRawData", "Engine_Out_B"));
			// The refused second assignment created no port.
			Assert.Single(this.Cfg.AbstractPort.TopNodes);
		}

		[Fact]
		public void FollowsTheMembershipOfTheSendingECU()
		{
			// the membership of an ECU whose controller still sends, as a loaded project holds it
			IObjectBase membership = this.Cfg.ECUMembership.Generate("EngineMembership");
			IBusCfgECUMembershipData data = this.Cfg.ECUMembership.Data;
			data.EcuID.SetValue(membership, "Engine");
			data.ECUDisableMode.SetValue(membership, EECUDisableMode.ecuDisableModeIgnoreDisabledState);
			data.TxCCMembership.SetValue(membership, 2);
			data.IsInMonitoring.SetValue(membership, false);
			this.Cfg.ProjectSettings.Relations.IsParentOfBusCfgECUMembership.Add(membership, this.Cfg.ProjectSettings.TopNodes.Single());

			this.net.Supporter.AssignFrameToSimulation(this.net.NodeId, "EngineRawData", "Engine_Out_A");
			// Simulating Engine's frame is refused through message MsgCFGCheck3 rather than an
			// exception, and it leaves no HIL object behind.
			Assert.True(this.net.Sent(MessageIDList.MsgCFGCheck3));
			this.AssertNoHilObjectLeft();

			this.net.Supporter.AssignFrameToMonitoring(this.net.NodeId, "EngineRawData", "Engine_Out_A");
			// Monitoring is accepted, and the membership's MonitoringCCMembership becomes 2, equal
			// to the TxCCMembership set above.
			Assert.Equal((int?)2, data.MonitoringCCMembership.GetValue(membership));
		}
	}
}
