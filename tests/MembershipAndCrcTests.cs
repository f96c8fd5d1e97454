/*
 * Tests of communication controller membership for the node's HIL ports, and of the CRC helper's
 * XML serialization of algorithm definitions. EngineMembership assigns an Engine frame to
 * simulation and an Engine signal to monitoring, then synchronizes ECU memberships; the membership
 * tests build on that. Controller numbers set on a membership flow down to its ports, unless a
 * port has a separate membership, which overrides them until it is undefined. The CRC tests write
 * definitions to a stream, read them back into a second network or a plain structure, and expect
 * schema validation to reject foreign documents.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Tests
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Xml.Schema;

	using TorneTec.Hbc.Data;
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
	using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;

	using Xunit;

	/// <summary>
	/// The communication controller serving each HIL port of the node, and the CRC algorithm definitions.
	/// </summary>
	public class MembershipAndCrcTests
	{
		/// <summary>
		/// xUnit creates a new class instance per test, so each test gets its own imported network.
		/// </summary>
		private readonly ExampleNetwork net = new ExampleNetwork();

		private IMembershipHandler Handler
		{
			get { return this.net.Manager.GetCCMembershipHandler(); }
		}

		/// <summary>
		/// Reads the controller number stored on a port, as a nullable int.
		/// </summary>
		private int? CC(IObjectBase port)
		{
			return this.net.BusCfg.AbstractPort.Data.CCMembership.GetValue(port);
		}

		/// <summary>
		/// Engine's out-port simulated and its in-port monitored, the ECU memberships synchronized.
		/// </summary>
		private IObjectBase EngineMembership(out IObjectBase outPort, out IObjectBase inPort)
		{
			var supporter = this.net.Manager.GetdSPACENodeConfigurationSupporter();
			// Synchronization runs after both assignments, so the Engine membership covers the
			// out-port and in-port they create.
			supporter.AssignFrameToSimulation(this.net.NodeId, "EngineRawData", "Engine_Out_A");
			supporter.AssignSignalToMonitoring(this.net.NodeId, "EngineSpeed_Instance", "Engine_Out_A");
			// Single holds because the two assignments leave exactly one out-port and one in-port.
			outPort = this.net.BusCfg.OutPort.TopNodes.Single();
			inPort = this.net.BusCfg.InPort.TopNodes.Single();
			this.Handler.SynchronizeEcuMemberhships();
			return this.Handler.GetMembership("Engine");
		}

		[Fact]
		public void GivesThePortsToTheControllersOfTheirECUMembership()
		{
			IObjectBase outPort, inPort;
			IObjectBase membership = this.EngineMembership(out outPort, out inPort);
			IBusCfgECUMembershipData data = this.net.BusCfg.ECUMembership.Data;
			// Engine's membership is both in configuration and in monitoring, while Brake, with
			// nothing assigned, is not in configuration.
			Assert.True(data.IsInConfiguration.GetValue(membership) & data.IsInMonitoring.GetValue(membership));
			Assert.False(data.IsInConfiguration.GetValue(this.Handler.GetMembership("Brake")));

			// SetCCMembership(2, 1, 3, ...) gives the out-port 2 and the in-port 3, so the first
			// argument reaches sending ports and the third receiving ones.
			Assert.True(this.Handler.SetCCMembership(2, 1, 3, true, membership));
			Assert.Equal(new int?[] { 2, 3 }, new[] { this.CC(outPort), this.CC(inPort) });

			// A second definition replaces the first: the port ends at 4, not 7, and only one port
			// membership exists, as the later empty check shows.
			this.Handler.DefineSeparateHilPortMembership(outPort, membership, 7);
			this.Handler.DefineSeparateHilPortMembership(outPort, membership, 4);
			Assert.True(this.Handler.HasSeparateMembership(outPort));
			Assert.Equal(4, this.CC(outPort));
			// A membership-wide change to 5 leaves the port at 4 while its separate membership
			// exists.
			this.Handler.SetCCMembership(5, 1, 1, true, membership);
			Assert.Equal(4, this.CC(outPort));

			// Undefining deletes the port membership object, and the port falls back to the
			// membership's value 5.
			this.Handler.UndefineSeparateHilPortMembership(outPort, membership);
			Assert.False(this.Handler.HasSeparateMembership(outPort));
			Assert.Empty(this.net.BusCfg.PortMembership.TopNodes);
			Assert.Equal(5, this.CC(outPort));

			// the memberships the synchronization made let the node simulate their ECUs' signals
			this.Handler.SynchronizeEcuMemberhships();
			this.net.Manager.GetdSPACENodeConfigurationSupporter().AssignSignalToSimulation(this.net.NodeId, "BrakePressure_Instance", "Brake_Out_A");
			Assert.Same(membership, this.Handler.GetMembership("Engine"));
			// A TxCCMembership written straight to the model reaches the ports only through
			// SynchronizeMemberships.
			data.TxCCMembership.SetValue(membership, 6);
			this.Handler.SynchronizeMemberships(membership);
			Assert.Equal(6, this.CC(outPort));
			// Clearing the membership puts both ports back to controller 1.
			this.Handler.ClearDataObject(membership);
			Assert.Equal(new int?[] { 1, 1 }, new[] { this.CC(outPort), this.CC(inPort) });
		}

		[Fact]
		public void RefusesAnotherECUsMembershipAndTakesBackALoadedSeparateMembership()
		{
			IObjectBase outPort, inPort;
			IObjectBase membership = this.EngineMembership(out outPort, out inPort);
			// A port of Engine cannot get a separate membership under Brake's membership.
			Assert.Throws<ArgumentException>(() => this.Handler.DefineSeparateHilPortMembership(outPort, this.Handler.GetMembership("Brake"), 2));
			this.Handler.DefineSeparateHilPortMembership(outPort, membership, 2);

			// the same models loaded by another component, the frame taken back from simulation
			var loaded = new FlexRayConfigurationManager(this.net.Messages);
			loaded.SetDataStructuresReferences(this.net.Host.KMatrixData(null), this.net.Host.BusCfgData(null));
			loaded.GetdSPACENodeConfigurationSupporter().RemoveFrameFromSimulation(this.net.NodeId, "EngineRawDataA", "Engine_Out_A");
			Assert.Empty(this.net.BusCfg.PortMembership.TopNodes);
		}

		[Fact]
		public void WritesAndReadsTheCrcAlgorithmDefinitions()
		{
			ICRCHelper crc = this.net.Manager.GetCRCHelper();
			IObjectBase settings = this.net.BusCfg.CrcSettings.GetEntity("CRCDataStructure");
			// Three definitions are created and the one with index 3 is deleted, so the stream
			// holds two, in creation order.
			crc.CreateAlgorithmDefinition("Crc8", "CRC8_SAE_J1850", 1, settings, false);
			IObjectBase deleted = crc.CreateAlgorithmDefinition("Crc32", "CRC32", 3, settings, false);
			crc.CreateAlgorithmDefinition("Crc16", "CRC16_CCITT", 2, settings, false);
			crc.DeleteCrcAlgorithmDefinition(deleted);
			// The header path and its relative flag are written along with the algorithms.
			this.net.BusCfg.CrcSettings.Data.CrcHeaderFilePath.SetValue(settings, "crc/crc.h");
			this.net.BusCfg.CrcSettings.Data.IsCrcHeaderFilePathRelativeIfPossible.SetValue(settings, true);
			var stream = new MemoryStream();
			crc.Write(stream, settings, this.net.Manager.GetParameterAccess());

			var fresh = new ExampleNetwork();
			IObjectBase freshSettings = fresh.BusCfg.CrcSettings.GetEntity("CRCDataStructure");
			// Old does not survive the Read: only the two read algorithms remain, so reading
			// replaces the settings' definitions.
			fresh.Manager.GetCRCHelper().CreateAlgorithmDefinition("Old", "OLD", 9, freshSettings, true);
			// The stream is rewound before each read because Write leaves its position at the end.
			stream.Position = 0;
			fresh.Manager.GetCRCHelper().Read(stream, freshSettings, fresh.Manager.GetParameterAccess());
			var algorithm = fresh.BusCfg.CrcAlgorithm.Data;
			// Each algorithm is rendered as name, index and IsUsed, so that order and values are
			// compared in one assertion.
			Assert.Equal(new[] { "CRC8_SAE_J1850 1 False", "CRC16_CCITT 2 False" }, fresh.BusCfg.CrcSettings.Relations.IsParentOfBusCfgCrcAlgorithm
				.Children(freshSettings).Select(a => algorithm.Name.GetValue(a) + " " + algorithm.Index.GetValue(a) + " " + algorithm.IsUsed.GetValue(a)));
			Assert.Equal("crc/crc.h", fresh.BusCfg.CrcSettings.Data.CrcHeaderFilePath.GetValue(freshSettings));

			stream.Position = 0;
			// ReadToStructure parses the same stream into a structure whose algorithms carry the
			// same name, ID and used values.
			ICRCHoldingStructure structure = crc.ReadToStructure(stream);
			Assert.Equal(new[] { "CRC8_SAE_J1850 1 False", "CRC16_CCITT 2 False" }, structure.CRCAlgorithms.Select(a => a.Name + " " + a.ID + " " + a.Used));
		}

		[Fact]
		public void RefusesADocumentThatIsNoCrcData()
		{
			ICRCHelper crc = this.net.Manager.GetCRCHelper();
			IObjectBase settings = this.net.BusCfg.CrcSettings.GetEntity("CRCDataStructure");
			// Builds an in-memory UTF-8 stream from literal XML.
			Func<string, Stream> xml = text => new MemoryStream(Encoding.UTF8.GetBytes(text));
			// An empty algorithms list, an algorithm with only a name, and a document with another
			// root each fail schema validation with XmlSchemaValidationException.
			Assert.Throws<XmlSchemaValidationException>(() => crc.ReadToStructure(xml("<crc-data><algorithms/></crc-data>")));
			Assert.Throws<XmlSchemaValidationException>(() => crc.Read(xml("<crc-data><algorithms><algorithm><name>A</name></algorithm></algorithms>"
				+ "<crc-file-path relative=\"true\"/><include-path relative=\"true\"/></crc-data>"), settings, this.net.Manager.GetParameterAccess()));
			Assert.Throws<XmlSchemaValidationException>(() => crc.ReadToStructure(xml("<project/>")));
		}
	}
}
