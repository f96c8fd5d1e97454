/*
 * Tests of the KMatrix handler. They import the example network file into the KMatrix and BusCfg
 * models, and refuse a file whose content or path is no KMatrix. They also cover file information,
 * converting paths between absolute and relative forms, and saving and restoring the imported file
 * path through the handler's project data object. Each test builds its own ExampleNetwork, which
 * imports the example file unless import is false. The project round trip needs its steps in
 * order: set the project path and the relative-path setting, read DataObject, clear the KMatrix
 * model, then assign the saved dictionary back.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Tests
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;

	using TorneTec.Hbc.Data;
	using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
	using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
	using torneTec.FlexRayMM.ProjectManager.Interfaces;

	using Xunit;

	/// <summary>
	/// Import of the KMatrix (ECU network file), its file information and its path in a project.
	/// </summary>
	public class KMatrixImportTests
	{
		[Fact]
		public void ImportsTheNetworkAndBuildsTheNode()
		{
			// The default constructor imports the example file, so the asserts below check what
			// one import leaves in both models.
			var network = new ExampleNetwork();

			Assert.True(network.Manager.GetKMatrixHandler().KMatrixFileImported);
			Assert.Equal(3, network.KMatrix.ECU.TopNodes.Count());
			// The network file format is read from the single KMatrix root node.
			Assert.Equal("FIBEX", network.KMatrix.Root.Data.ECUNetworkFileFormat.GetValue(network.KMatrix.Root.TopNodes.Single()));
			IObjectBase coding = network.KMatrix.Coding.GetEntity("EngineSpeed_Coding");
			// The coded maximum 65535 is expected together with the flag on the next line, which
			// marks it as deduced rather than read from the file.
			Assert.Equal(65535.0, Convert.ToDouble(network.KMatrix.Coding.Data.CodedMaxValue.GetValue(coding)));
			Assert.True(network.KMatrix.Coding.Data.IsCodedMaxValueDeduced.GetValue(coding));

			// The import builds exactly one BusCfg node, since Single throws otherwise, with the
			// board, IO board and controller types below and one ground state task.
			IObjectBase node = network.BusCfg.ECU.TopNodes.Single();
			Assert.Equal(ESupportedBoardType.DS1006, network.BusCfg.ECU.Data.BoardType.GetValue(node));
			Assert.Equal(ESupportedIOBoardType.DS2211, network.BusCfg.ECU.Data.IOBoardType.GetValue(node));
			Assert.Equal(ESupportedCCType.DS180, network.BusCfg.ECU.Data.CCType.GetValue(node));
			Assert.Single(network.BusCfg.GroundStateTask.TopNodes);
		}

		[Fact]
		public void RefusesAFileThatIsNoKMatrix()
		{
			// Built without import, so that the empty-model checks at the end see only the effect
			// of the refused imports.
			var network = new ExampleNetwork(import: false);
			string file = Path.Combine(AppContext.BaseDirectory, "gearbox.xml");
			// The file is well-formed XML, but its root holds a Gearbox element instead of KMatrix
			// content, so the import returns false rather than throwing.
			System.IO.File.WriteAllText(file, "<ECUNetworkFile><Root Id=\"r\"><Gearbox Id=\"g\" /></Root></ECUNetworkFile>");

			Assert.False(network.Manager.GetKMatrixHandler().ImportKMatrixFile(file, network.Manager.GetHardwareConfigurationHelper()));
			// A missing file is refused with false as well, here even with a null hardware helper.
			Assert.False(network.Manager.GetKMatrixHandler().ImportKMatrixFile(ExampleNetwork.File + ".missing", null));
			Assert.Empty(network.KMatrix.Element.TopNodes);
			Assert.Empty(network.BusCfg.Element.TopNodes);

			// nor does a project load with it
			var project = new Dictionary<string, object> { { "Version", 3 }, { "FIBEXFilePath", file } };
			// A project dictionary whose FIBEXFilePath names the refused file makes the DataObject
			// setter throw ArgumentException.
			Assert.Throws<ArgumentException>(() => ((IProjectComponent)network.Manager.GetKMatrixHandler()).DataObject = project);
		}

		[Fact]
		public void GivesTheFileInformation()
		{
			IKMatrixHandler handler = new ExampleNetwork(import: false).Manager.GetKMatrixHandler();

			IKMatrixFileInformation info = handler.GetFileInfo(ExampleNetwork.File);

			Assert.Equal(ExampleNetwork.File, info.FileName);
			Assert.Equal("FIBEX", info.FileFormat);
			Assert.Equal("1.0", info.FileVersion);
			Assert.Equal(EKMatrixFileSupportInfo.Supported, info.FileSupportInfo);
			// The modification time must equal the file system's last write time, and a missing
			// file gives null instead of an exception.
			Assert.Equal(System.IO.File.GetLastWriteTime(ExampleNetwork.File), info.FileModificationTime);
			Assert.Null(handler.GetFileInfo(ExampleNetwork.File + ".missing"));
		}

		[Fact]
		public void TransformsPathsBothWays()
		{
			IPathHelper paths = new ExampleNetwork(import: false).Manager.GetPathHelper();
			bool converted;

			// With true, an absolute path becomes relative to the base and is prefixed with ./.
			// For example, /data/net/a.xml against /data/projects goes up to /data and down into
			// net, giving ./../net/a.xml.
			Assert.Equal("./../net/a.xml", paths.TransformPath("/data/net/a.xml", "/data/projects", true, out converted));
			Assert.True(converted);
			// With false, the relative path is resolved against the base back to the absolute
			// path.
			Assert.Equal("/data/net/a.xml", paths.TransformPath("../net/a.xml", "/data/projects", false, out converted));
			Assert.True(converted);
			// A relative base cannot serve, so the path comes back unchanged and converted is
			// false.
			Assert.Equal("/data/net/a.xml", paths.TransformPath("/data/net/a.xml", "projects", true, out converted));
			Assert.False(converted);
			// The . segment is normalized away first, so /data/./net/a.xml under /data/net gives
			// ./a.xml.
			Assert.Equal("./a.xml", paths.TransformPath("/data/./net/a.xml", "/data/net", true, out converted));
		}

		[Fact]
		public void SavesAndReloadsTheKMatrixPathOfAProject()
		{
			var network = new ExampleNetwork();
			var handler = (IProjectComponent)network.Manager.GetKMatrixHandler();
			// The project file lies in a projects folder beside the network file, so the saved
			// relative path climbs one level.
			network.Manager.GetKMatrixHandler().ProjectPath = Path.Combine(Path.GetDirectoryName(ExampleNetwork.File), "projects", "node.cc");
			IObjectBase settings = network.BusCfg.ProjectSettings.TopNodes.Single();
			// The relative-path choice lives in the BusCfg project settings, so it has to be set
			// before DataObject is read.
			network.BusCfg.ProjectSettings.Data.SaveRelativeCommunicationClusterPath.SetValue(settings, true);

			var saved = (IDictionary<string, object>)handler.DataObject;
			Assert.Equal("./../network.xml", saved["FIBEXFilePath"]);

			// Clearing the KMatrix and assigning the saved dictionary imports the file again,
			// resolving ./../network.xml back to the absolute path through the project path.
			network.Manager.GetKMatrixData().Clear();
			handler.DataObject = saved;

			Assert.Equal(3, network.KMatrix.ECU.TopNodes.Count());
			Assert.Equal(ExampleNetwork.File, network.Manager.GetKMatrixHandler().ImportedKMatrixFilePathName);
			Assert.True(network.Manager.GetKMatrixHandler().SaveRelativeKMatrixFilePath);

			// the host's file information of the KMatrix
			network.Manager.GetKMatrixData().Clear();
			// Besides a dictionary, the setter takes an object exposing ECUNetworkFileName and
			// imports the file it names.
			handler.DataObject = new ECUNetworkFileInfo { ECUNetworkFileName = ExampleNetwork.File };
			Assert.Equal(3, network.KMatrix.ECU.TopNodes.Count());
		}

		/// <summary>
		/// Carries only the file name property that the DataObject setter reads.
		/// </summary>
		private class ECUNetworkFileInfo
		{
			public string ECUNetworkFileName { get; set; }
		}
	}
}
