/*
 * Tests of the parameter access rules on the node's simulated signals, frames and ports, and of
 * the supporter's conversions between coded and physical values. Simulate assigns a signal to
 * simulation on one or more out-ports and fetches the created HIL element by id, usually the
 * KMatrix id plus the channel letter. Values set through IParameterAccess are range-checked,
 * passed to the other channel of a common transmit buffer and converted between coded and physical
 * forms. The manager's own SetParameter skips those checks. Several tests toggle the project
 * setting that deduces physical data types, which fills and clears coding types and physical
 * initial values.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Tests
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using TorneTec.Hbc.Data;
	using torneTec.Bus.Common.BusDataAccessSupporter;
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
	using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
	using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
	using torneTec.FlexRayMM.FlexRayConfigurationManager.Properties;
	using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
	using torneTec.FlexRayMM.MessageManager;

	using Xunit;

	/// <summary>
	/// The node's parameters with their rules, coded and physical values and the PDU features of simulated PDUs.
	/// </summary>
	public class NodeParametersTests
	{
		/// <summary>
		/// xUnit creates a new instance per test, so each test starts from a freshly imported
		/// network.
		/// </summary>
		private readonly ExampleNetwork net = new ExampleNetwork();

		private IParameterAccess Access
		{
			get { return this.net.Manager.GetParameterAccess(); }
		}

		private IBusCfgEntities Cfg
		{
			get { return this.net.BusCfg; }
		}

		/// <summary>
		/// Simulates the signal on the ports and returns the HIL object of that id.
		/// </summary>
		private IObjectBase Simulate(string signalId, string hilId, params string[] portIds)
		{
			// Each port assignment adds the signal on that port's channel, so A and B ports create
			// an A and a B copy.
			foreach (string portId in portIds)
			{
				this.net.Supporter.AssignSignalToSimulation(this.net.NodeId, signalId + "_Instance", portId);
			}
			// Element spans the BusCfg element kinds, so the id may name a signal or a frame.
			return this.Cfg.Element.GetEntity(hilId);
		}

		private IObjectBase OutPort(IObjectBase hilFrame)
		{
			// The frame must have exactly one parent out-port.
			return this.Cfg.Frame.Relations.IsChildOfBusCfgOutPort.Children(hilFrame).Single();
		}

		private void DeducePhysicalDataTypes(bool deduce)
		{
			IObjectBase settings = this.Cfg.ProjectSettings.TopNodes.Single();
			// Goes through the parameter access; the later tests rely on it deducing or clearing
			// the coding types.
			this.Access.SetParameter(settings, this.Cfg.ProjectSettings.Data.ArePhysicalDataTypesDeduced, deduce);
		}

		[Fact]
		public void SetsAParameterAndPropagatesItToTheSecondChannelOfACommonBuffer()
		{
			IObjectBase signalA = this.Simulate("EngineTemperature", "EngineTemperatureA", "Engine_Out_A", "Engine_Out_B");
			IObjectBase signalB = this.Cfg.Signal.GetEntity("EngineTemperatureB");
			IDataAccessor<object> coded = this.Cfg.Signal.Data.CodedInitialValue;

			// Without a common buffer, 77 on channel A leaves channel B at its initial 40.
			this.Access.SetParameter(signalA, coded, 77);
			Assert.Equal(40UL, this.Access.GetParameter(signalB, coded));

			// Turning on common buffer mode for one frame switches every LPDU on, so the next
			// value reaches both channels.
			this.Access.SetParameter(this.Cfg.Frame.GetEntity("EngineStatusA"), this.Cfg.LPDU.Data.CommonTXBufferMode, true);
			Assert.All(this.Cfg.LPDU.TopNodes, lpdu => Assert.True(this.Cfg.LPDU.Data.CommonTXBufferMode.GetValue(lpdu)));
			this.Access.SetParameter(signalA, coded, 50);
			// Both values come back as byte, though they were set as int.
			Assert.Equal(new object[] { (byte)50, (byte)50 }, new[] { this.Access.GetParameter(signalA, coded), this.Access.GetParameter(signalB, coded) });

			// a frame sent on one channel only has no second buffer to share
			this.net.Supporter.AssignFrameToSimulation(this.net.NodeId, "EngineRawData", "Engine_Out_A");
			// EngineRawData is sent on A only, so the common buffer request is ignored without
			// throwing and its LPDU stays false.
			this.Access.SetParameter(this.Cfg.Frame.GetEntity("EngineRawDataA"), this.Cfg.LPDU.Data.CommonTXBufferMode, true);
			Assert.False(this.Cfg.LPDU.Data.CommonTXBufferMode.GetValue(this.Cfg.LPDU.GetEntity("EngineRawData_LPDUA")));
		}

		[Fact]
		public void TheManagersOwnParameterCallsBypassTheRules()
		{
			IObjectBase signal = this.Simulate("EngineTemperature", "EngineTemperatureA", "Engine_Out_A");
			// 300 exceeds the 8 bit range that the parameter access enforces, yet the manager
			// stores it unchanged as the given int.
			this.net.Manager.SetParameter(signal, this.Cfg.Signal.Data.CodedInitialValue, 300);
			Assert.Equal(300, this.net.Manager.GetParameter(signal, this.Cfg.Signal.Data.CodedInitialValue));
		}

		[Fact]
		public void RefusesValuesOutOfTheirRange()
		{
			IObjectBase signal = this.Simulate("EngineTemperature", "EngineTemperatureA", "Engine_Out_A");
			IObjectBase port = this.OutPort(this.Cfg.Frame.GetEntity("EngineStatusA"));
			IBusCfgOutPortData data = this.Cfg.OutPort.Data;
			// The port becomes an alive counter with stop 100 before the range checks below.
			this.Access.SetParameter(port, data.IsUsedAsAliveCounter, true);
			this.Access.SetParameter(port, data.AliveCounterStop, "100");

			// the coded values of an 8 bit signal, the alive counter's step and its stop below its start
			Assert.Throws<ArgumentOutOfRangeException>(() => this.Access.SetParameter(signal, this.Cfg.Signal.Data.CodedInitialValue, 256));
			Assert.Throws<ArgumentOutOfRangeException>(() => this.Access.SetParameter(port, data.AliveCounterStop, "256"));
			// An increment of 101 is refused with the step message; it is larger than the span
			// from start 0 to stop 100.
			Assert.Equal(Resources.AliveCounterStepError,
				Assert.Throws<ArgumentOutOfRangeException>(() => this.Access.SetParameter(port, data.AliveCounterIncrement, "101")).Message);
			// With start 10, a stop of 5 would lie below the start and is refused with the
			// start-stop message.
			this.Access.SetParameter(port, data.AliveCounterStart, "10");
			Assert.Equal(Resources.AliveCounterStartStopError,
				Assert.Throws<ArgumentOutOfRangeException>(() => this.Access.SetParameter(port, data.AliveCounterStop, "5")).Message);
			// Every refused call left its value as it was: coded 40, start 10, stop 100 and
			// increment 1.
			Assert.Equal(new object[] { 40UL, (byte)10, (byte)100, 1 },
				new[] { this.Access.GetParameter(signal, this.Cfg.Signal.Data.CodedInitialValue), data.AliveCounterStart.GetValue(port), data.AliveCounterStop.GetValue(port), data.AliveCounterIncrement.GetValue(port) });
		}

		[Fact]
		public void RefusesAKeyFrameTypeOfAFrameSimulatedByTheNodesController()
		{
			// Engine's membership leaves its controller sending (as a loaded project holds it)
			IObjectBase membership = this.Cfg.ECUMembership.Generate("EngineMembership");
			this.Cfg.ECUMembership.Data.EcuID.SetValue(membership, "Engine");
			this.Cfg.ECUMembership.Data.ECUDisableMode.SetValue(membership, EECUDisableMode.LeaveComplete);
			this.Cfg.ECUMembership.Data.TxCCMembership.SetValue(membership, 1);
			this.net.Supporter.AssignFrameToSimulation(this.net.NodeId, "EngineRawData", "Engine_Out_A");
			IObjectBase frame = this.Cfg.Frame.GetEntity("EngineRawDataA");
			// Linking the frame's out-port to the membership ties the frame to controller 1.
			this.Cfg.ECUMembership.Relations.IsParentOfBusCfgOutPort.Add(this.OutPort(frame), membership);
			// a frame that is no key frame may start the model by hardware
			Assert.True(this.Cfg.Frame.Data.InitSLModelStartHWEnable.IsSettable(frame));

			// e_Sync is refused with the key frame message; the type stays e_Null and the hardware
			// start flag stays settable.
			Assert.Equal(Resources.FlexRayKeyFrameTypeError, Assert.Throws<ArgumentOutOfRangeException>(() =>
				this.Access.SetParameter(frame, this.Cfg.Frame.Data.FlexRayKeyFrameType, EFlexRayKeySlotType.e_Sync)).Message);
			Assert.Equal(EFlexRayKeySlotType.e_Null, this.Cfg.Frame.Data.FlexRayKeyFrameType.GetValue(frame));
			Assert.True(this.Cfg.Frame.Data.InitSLModelStartHWEnable.IsSettable(frame));
		}

		[Fact]
		public void AParameterAccessTakenBeforeTheModelsWorksOnThem()
		{
			// The access is taken before models are set and before the import, and it still acts
			// on the imported models below.
			var manager = new FlexRayConfigurationManager(new MessageSaver());
			IParameterAccess access = manager.GetParameterAccess();
			var host = new BusDataAccessSupporter();
			manager.SetDataStructuresReferences(host.KMatrixData(null), host.BusCfgData(null));
			manager.GetKMatrixHandler().ImportKMatrixFile(ExampleNetwork.File, manager.GetHardwareConfigurationHelper());
			IBusCfgEntities cfg = manager.GetBusCfgData().Entities;
			string node = cfg.ECU.Data.Id.GetValue(cfg.ECU.TopNodes.Single());
			// Assigning EngineSpeed on both channels puts the frames EngineStatusA and
			// EngineStatusB on the node.
			manager.GetdSPACENodeConfigurationSupporter().AssignSignalToSimulation(node, "EngineSpeed_Instance", "Engine_Out_A");
			manager.GetdSPACENodeConfigurationSupporter().AssignSignalToSimulation(node, "EngineSpeed_Instance", "Engine_Out_B");

			// the key frame type goes to every frame of the node in that slot
			access.SetParameter(cfg.Frame.GetEntity("EngineStatusA"), cfg.Frame.Data.FlexRayKeyFrameType, EFlexRayKeySlotType.e_Sync);
			Assert.Equal(EFlexRayKeySlotType.e_Sync, cfg.Frame.Data.FlexRayKeyFrameType.GetValue(cfg.Frame.GetEntity("EngineStatusB")));
		}

		[Fact]
		public void TurnsCodedValuesIntoPhysicalOnesByTheCodingAndBack()
		{
			IObjectBase signal = this.Simulate("EngineTemperature", "EngineTemperatureA", "Engine_Out_A");
			const string Coding = "EngineTemperature_Coding";
			// Until physical data types are deduced, the conversion gives null.
			Assert.Null(this.net.Supporter.GetPhysicalValue(100, Coding));

			// physical = coded - 40, coded values are unsigned 8 bit integers
			this.DeducePhysicalDataTypes(true);
			// With physical = coded - 40, coded 100 gives 60.
			Assert.Equal(60.0, this.net.Supporter.GetPhysicalValue(100, Coding));
			// Coded results are rounded and clamped to 0..255: 60.4 + 40 = 100.4 gives 100, 300 +
			// 40 = 340 gives 255, and -50 + 40 = -10 gives 0.
			Assert.Equal(new object[] { 100.0, 255.0, 0.0 }, new[] { 60.4, 300, -50 }.Select(value => this.net.Supporter.GetCodedValue(value, Coding)));
			Assert.Throws<EntityDoesNotExistException>(() => this.net.Supporter.GetCodedValue(1, "NoSuchCoding"));

			IBusCfgSignalData data = this.Cfg.Signal.Data;
			// Setting one value updates the other: physical 20 gives coded 60, and coded 50 gives
			// physical 10.
			this.Access.SetParameter(signal, data.PhysicalInitialValue, "20");
			Assert.Equal(60.0, data.CodedInitialValue.GetValue(signal));
			this.Access.SetParameter(signal, data.CodedInitialValue, 50);
			Assert.Equal(10.0, data.PhysicalInitialValue.GetValue(signal));
		}

		[Fact]
		public void KeepsTheValuesOfAnIdenticallyCodedSignal()
		{
			IObjectBase signal = this.Simulate("BrakePressure", "BrakePressureA", "Brake_Out_A");
			this.DeducePhysicalDataTypes(true);

			IBusCfgSignalData data = this.Cfg.Signal.Data;
			Assert.NotNull(data.PhysicalInitialValue.GetValue(signal));
			// An identical coding makes the physical value equal the coded one, and 100 converts
			// to 100 both ways.
			Assert.Equal(data.CodedInitialValue.GetValue(signal), data.PhysicalInitialValue.GetValue(signal));
			Assert.Equal(new object[] { 100, 100 },
				new[] { this.net.Supporter.GetPhysicalValue(100, "BrakePressure_Coding"), this.net.Supporter.GetCodedValue(100, "BrakePressure_Coding") });
		}

		[Fact]
		public void DeducesAndClearsThePhysicalDataTypes()
		{
			IObjectBase signal = this.Simulate("EngineTemperature", "EngineTemperatureA", "Engine_Out_A");
			IKMatrixCodingData coding = this.net.KMatrix.Coding.Data;
			// Looks up the coding named after the signal with _Coding appended.
			Func<string, EDataTypes?> type = id => coding.PhysicalDataType.GetValue(this.net.KMatrix.Coding.GetEntity(id + "_Coding"));

			this.DeducePhysicalDataTypes(true);
			// linear: double, identical: the coded type, linear 16 bit types are not deduced
			Assert.Equal(new EDataTypes?[] { EDataTypes.ETypeDouble, EDataTypes.ETypeUInt16, null },
				new[] { "EngineTemperature", "BrakePressure", "EngineSpeed" }.Select(type));
			// After deduction, the signal's physical initial value is 0.0 and its default SL data
			// type is Coded.
			Assert.Equal(new object[] { 0.0, EDataTypeTypes.Coded },
				new object[] { this.Cfg.Signal.Data.PhysicalInitialValue.GetValue(signal), this.Cfg.Signal.Data.DefaultSLDataType.GetValue(signal) });

			// Switching deduction off clears every coding's physical type and resets the signal's
			// values.
			this.DeducePhysicalDataTypes(false);
			Assert.All(this.net.KMatrix.Coding.TopNodes, c => Assert.Null(coding.PhysicalDataType.GetValue(c)));
			Assert.Null(this.Cfg.Signal.Data.PhysicalInitialValue.GetValue(signal));
			Assert.Equal(EDataTypeTypes.Unspecified, this.Cfg.Signal.Data.DefaultSLDataType.GetValue(signal));
		}

		[Fact]
		public void DeducesAndClearsTheCodedLimits()
		{
			IKMatrixCodingData coding = this.net.KMatrix.Coding.Data;
			IObjectBase driveMode = this.net.KMatrix.Coding.GetEntity("DriveMode_Coding");
			// The import left DriveMode with limits 0 and 15.
			Assert.Equal(new object[] { (byte)0, 15 }, new[] { coding.CodedMinValue.GetValue(driveMode), coding.CodedMaxValue.GetValue(driveMode) });

			// Clearing removes the deduced maximum, and deducing again restores 15.
			this.net.Supporter.ClearDeducedCodedMinMaxValues();
			Assert.Null(coding.CodedMaxValue.GetValue(driveMode));
			this.net.Supporter.DeduceCodedMinMaxValues();
			Assert.Equal(15, coding.CodedMaxValue.GetValue(driveMode));
		}

		[Fact]
		public void SetsTheTransmissionModeTheKMatrixDeclaresForTheFrame()
		{
			this.net.Supporter.AssignFrameToSimulation(this.net.NodeId, "EngineRawData", "Engine_Out_A");
			IObjectBase frame = this.Cfg.Frame.GetEntity("EngineRawDataA");
			Func<string> timing = () => this.Cfg.Frame.Data.DefaultTransmissionModeTimingId.GetValue(frame);
			Assert.Equal("EngineRawData_Timing", timing());
			// The frame supports only transmission mode 1.
			Assert.Equal(new[] { 1u }, this.net.Supporter.GetSupportedTransmissionModesOfHilPDU(frame));

			// With the timing relation cleared, the unsupported mode 2 leaves it empty, while mode
			// 1 links the KMatrix timing object back.
			this.Cfg.Frame.Relations.DefaultTransmissionModeTiming.Clear(frame);
			this.net.Supporter.SetTransmissionModeOfHilPDU(frame, 2);
			Assert.Empty(this.Cfg.Frame.Relations.DefaultTransmissionModeTiming.Children(frame));
			this.net.Supporter.SetTransmissionModeOfHilPDU(frame, 1);
			Assert.Same(this.net.KMatrix.TransmissionModeTiming.GetEntity("EngineRawData_Timing"),
				this.Cfg.Frame.Relations.DefaultTransmissionModeTiming.Children(frame).Single());
		}

		[Fact]
		public void MakesTheLengthOfADynamicPDUManipulableWhileItsRawDataIsGenerated()
		{
			IObjectBase frame = this.Simulate("DiagnosticRequest", "DiagnosticsA", "Gateway_Out_A");
			IBusCfgFrameData data = this.Cfg.Frame.Data;
			IObjectBase port = this.OutPort(frame);
			// Pairs the frame's manipulable flag with whether its port's payload length can be
			// set.
			Func<object[]> state = () => new object[]
			{
				data.IsTXPayloadLengthManipulable.GetValue(frame), this.Cfg.OutPort.Data.TXPayloadLengthPort.IsSettable(port),
			};

			// Both follow the raw data generation flag: off makes them false, on makes them true.
			this.Access.SetParameter(frame, data.TXRawDataSLGeneration, false);
			Assert.Equal(new object[] { false, false }, state());
			this.Access.SetParameter(frame, data.TXRawDataSLGeneration, true);
			Assert.Equal(new object[] { true, true }, state());
		}

		[Fact]
		public void UsesAn8BitSignalAsAliveCounter()
		{
			IObjectBase port = this.OutPort(this.Simulate("EngineTemperature", "EngineStatusA", "Engine_Out_A"));
			// The BrakeStatusA port cannot be an alive counter, and forcing it throws
			// AccessViolationException.
			IObjectBase port16Bit = this.OutPort(this.Simulate("BrakePressure", "BrakeStatusA", "Brake_Out_A"));
			IBusCfgOutPortData data = this.Cfg.OutPort.Data;
			Assert.False(data.IsUsedAsAliveCounter.IsSettable(port16Bit));
			Assert.Throws<AccessViolationException>(() => this.Access.SetParameter(port16Bit, data.IsUsedAsAliveCounter, true));

			// Switching the flag on through the access fills in start 0, stop 1 and increment 1.
			this.Access.SetParameter(port, data.IsUsedAsAliveCounter, true);
			Func<object[]> counter = () => new[] { data.AliveCounterStart.GetValue(port), data.AliveCounterStop.GetValue(port), data.AliveCounterIncrement.GetValue(port) };
			Assert.Equal(new object[] { 0, 1, 1 }, counter());
			// The flag is cleared directly in the model, then SetAliveCounterProperty, given the
			// port id, sets the three values to null.
			data.IsUsedAsAliveCounter.SetValue(port, false);
			this.net.Supporter.SetAliveCounterProperty(this.Cfg.Element.Data.Id.GetValue(port));
			Assert.Equal(new object[] { null, null, null }, counter());
		}

		[Fact]
		public void SetsTheSwitchCodesAndTheUpdateBitOfAMultiplexedPDU()
		{
			// GearPosition and GearRequest share the GearDataA frame, so the second Simulate call
			// adds to the same frame.
			IObjectBase frame = this.Simulate("GearPosition", "GearDataA", "Gateway_Out_A");
			this.Simulate("GearRequest", "GearDataA", "Gateway_Out_A");
			IList<uint> eventCodes, cyclicCodes;
			// The frame's PDUs switch with code 2 for event and 1 for cyclic sending.
			this.net.Supporter.GetMuxPDUSwitchCodes("GearDataA", out eventCodes, out cyclicCodes);
			Assert.Equal(new[] { 2u }, eventCodes);
			Assert.Equal(new[] { 1u }, cyclicCodes);

			IBusCfgFrameData data = this.Cfg.Frame.Data;
			Assert.Equal(new uint?[] { 1, 2 }, new[] { data.DefaultCyclicSwitchCode.GetValue(frame), data.DefaultEventSwitchCode.GetValue(frame) });
			// 2 is no cyclic switch code and is refused; a 7 written straight to the model is
			// reset by SetDefaultSwitchCode to the KMatrix default 1.
			Assert.Throws<ArgumentOutOfRangeException>(() => this.Access.SetParameter(frame, data.DefaultCyclicSwitchCode, 2u));
			data.DefaultCyclicSwitchCode.SetValue(frame, 7);
			this.net.Supporter.SetDefaultSwitchCode(frame, this.net.KMatrix.Frame.GetEntity("GearData"), this.net.Manager.GetKMatrixData());
			Assert.Equal(1u, data.DefaultCyclicSwitchCode.GetValue(frame));

			// its PDU has an update bit, the PDU of EngineStatus has none
			this.net.Supporter.SetIgnoreUpdateBitParameter(frame, false);
			Assert.False(data.IgnoreUpdateBit.GetValue(frame));
			IObjectBase other = this.Simulate("EngineSpeed", "EngineStatusA", "Engine_Out_A");
			this.net.Supporter.SetIgnoreUpdateBitParameter(other, false);
			Assert.Null(data.IgnoreUpdateBit.GetValue(other));
			Assert.False(data.IgnoreUpdateBit.IsSettable(other));
		}
	}
}
