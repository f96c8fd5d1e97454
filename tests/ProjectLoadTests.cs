namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Tests
{
	using System;
	using System.Linq;

	using TorneTec.Hbc.Data;
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
	using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
	using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
	using torneTec.FlexRayMM.KMatrixImporter;
	using torneTec.FlexRayMM.MessageManager.Interfaces;
	using torneTec.FlexRayMM.ProjectManager.Interfaces;

	using Xunit;

	/// <summary>
	/// A saved project loaded into the component as the host does (its models handed over as the DataObject), and the component cleared.
	/// </summary>
	public class ProjectLoadTests
	{
		/// <summary>
		/// A stored version equal to this one counts as current, so no migration runs.
		/// </summary>
		private static readonly string CurrentVersion = typeof(FlexRayConfigurationManager).Assembly.GetName().Version.ToString();

		/// <summary>
		/// The project: the node simulates EngineRawData, written by an application task, and monitors BrakePressure.
		/// </summary>
		private readonly ExampleNetwork saved = new ExampleNetwork();

		/// <summary>
		/// The component that loads it, holding the host's models it got at start.
		/// </summary>
		private readonly ExampleNetwork loader = new ExampleNetwork(false);

		public ProjectLoadTests()
		{
			IdSPACENodeConfigurationSupporter supporter = this.saved.Manager.GetdSPACENodeConfigurationSupporter();
			supporter.AssignFrameToSimulation(this.saved.NodeId, "EngineRawData", "Engine_Out_A");
			supporter.AssignSignalToMonitoring(this.saved.NodeId, "BrakePressure_Instance", "Brake_Out_B");
			IObjectBase task = supporter.CreateTask(this.saved.NodeId, ETaskType.Application, "App1");
			this.Cfg.AbstractTask.Data.Offset.SetValue(task, 1000);
			supporter.AssignFrameToTask(this.saved.Id(task), "EngineRawDataA", this.saved.Id(this.Port("EngineRawDataA")));

			// an L-PDU that an older version made and that no port uses
			IObjectBase unused = this.Cfg.LPDU.Generate("EngineStatus_LPDU");
			this.Cfg.LPDU.Data.ShortName.SetValue(unused, "EngineStatus_LPDU");
			this.Cfg.LPDU.Data.ECULPDUId.SetValue(unused, "EngineStatus_LPDU");
		}

		private IBusCfgEntities Cfg
		{
			get { return this.saved.BusCfg; }
		}

		private IKMatrixEntities KMatrix
		{
			get { return this.saved.KMatrix; }
		}

		private IObjectBase Root
		{
			get { return this.Cfg.Root.TopNodes.Single(); }
		}

		/// <summary>
		/// The HIL port of the node that simulates or monitors the HIL frame.
		/// </summary>
		private IObjectBase Port(string frameId)
		{
			return this.Cfg.Frame.Relations.IsChildOfBusCfgAbstractPort.Children(this.Cfg.Frame.GetEntity(frameId)).Single();
		}

		/// <summary>
		/// Opens the project as the host does: the KMatrix read again from its file (the links from the BusCfg go
		/// with the old objects), then the project's models handed to the loading component.
		/// </summary>
		private void Load()
		{
			var reader = new ECUNetworkFileReader(this.saved.Messages);
			reader.SetDataStructureReference(this.saved.Host.KMatrixData(null));
			// The KMatrix is imported again first, since links are restored when the data object
			// is handed over below.
			reader.ImportECUNetwork(ExampleNetwork.File, false);
			((IProjectComponent)this.loader.Manager).DataObject = this.saved.Host;
		}

		[Fact]
		public void LoadsAProjectOfTheCurrentVersionAndRestoresItsLinksToTheKMatrix()
		{
			int notified = 0;
			this.loader.Manager.DataSetOrClearedEvent += (sender, e) => notified++;
			// With the current version the load leaves the unused LPDU in place, as checked at the
			// end.
			this.Cfg.Root.Data.DataManagerAssemblyVersion.SetValue(this.Root, CurrentVersion);
			this.Load();

			Assert.Same(this.saved.Host.BusCfgData(null), this.loader.Manager.GetBusCfgData());
			Assert.Same(this.saved.Host.KMatrixData(null), this.loader.Manager.GetKMatrixData());
			Assert.Same(this.KMatrix.Frame.GetEntity("EngineRawData"), this.Cfg.Frame.Relations.ECUFrameRef.Children(this.Cfg.Frame.GetEntity("EngineRawDataA")).Single());
			IObjectBase port = this.Port("EngineRawDataA");
			Assert.Same(this.KMatrix.OutPort.GetEntity("Engine_Out_A"), this.Cfg.AbstractPort.Relations.IsParentOfKMatrixAbstractPort.Children(port).Single());
			Assert.Same(this.KMatrix.ECU.GetEntity("Engine"), this.Cfg.AbstractPort.Relations.ECURef.Children(port).Single());
			Assert.Same(this.KMatrix.LPDU.GetEntity("EngineRawData_LPDU"), this.Cfg.LPDU.Relations.ECULPDURef.Children(this.Cfg.LPDU.GetEntity("EngineRawData_LPDUA")).Single());
			Assert.Same(
				this.KMatrix.SignalInstance.GetEntity("BrakePressure_Instance"),
				this.Cfg.SignalInstance.Relations.ECUSignalInstanceRef.Children(this.Cfg.SignalInstance.GetEntity("BrakePressure_InstanceB")).Single());
			Assert.Equal(CurrentVersion, this.Cfg.Root.Data.FlexRayConfigurationManagerAssemblyVersion.GetValue(this.Root));
			Assert.True(this.loader.Manager.GetKMatrixHandler().KMatrixFileImported);
			// One load raises the event exactly once.
			Assert.Equal(1, notified);

			// not migrated
			Assert.NotNull(this.Cfg.LPDU.GetEntity("EngineStatus_LPDU"));
		}

		[Fact]
		public void MigratesAProjectOfAnOlderDataManager()
		{
			// An older data manager version makes the load remove the LPDU no port uses, keep the
			// used ones and stamp the current version.
			this.Cfg.Root.Data.DataManagerAssemblyVersion.SetValue(this.Root, "1.10.0.1");
			this.Load();

			Assert.Null(this.Cfg.LPDU.GetEntity("EngineStatus_LPDU"));
			Assert.NotNull(this.Cfg.LPDU.GetEntity("EngineRawData_LPDUA"));
			Assert.Equal(CurrentVersion, this.Cfg.Root.Data.DataManagerAssemblyVersion.GetValue(this.Root));
		}

		[Fact]
		public void LinksTheLPDUsMadeAgainForAProjectOfAnOlderComponentToTheirPorts()
		{
			// a project of a component that wrote no version of its own, on a FIBEX+ KMatrix
			this.Cfg.Root.Data.FlexRayConfigurationManagerAssemblyVersion.SetValue(this.Root, null);
			this.KMatrix.Root.Data.ECUNetworkFileFormat.SetValue(this.KMatrix.Root.TopNodes.Single(), "FIBEX+");
			// Called directly on the saved network, without a load.
			this.saved.Supporter.RestoreReferencesBetweenDataStructures(true, false, false);

			IBusCfgLPDURelations relations = this.Cfg.LPDU.Relations;
			Assert.Same(this.Port("EngineRawDataA"), relations.IsChildOfBusCfgOutPort.Children(this.Cfg.LPDU.GetEntity("EngineRawData_LPDU")).Single());
			Assert.Same(this.Port("BrakeStatusB"), relations.IsChildOfBusCfgInPort.Children(this.Cfg.LPDU.GetEntity("BrakeStatus_LPDU")).Single());
		}

		[Fact]
		public void RefusesAProjectThatRefersToWhatIsGone()
		{
			// its frame refers to a KMatrix frame that the file no longer holds
			IObjectBase frame = this.Cfg.Frame.GetEntity("EngineRawDataA");
			this.Cfg.Frame.Data.ECUFrameId.SetValue(frame, "RetiredFrame");
			// The load fails with a fixed message and reports the missing frame through the
			// loader's messages.
			Assert.Equal("Project load failed", Assert.Throws<ArgumentException>(() => this.Load()).Message);
			Assert.True(this.loader.Sent(MessageIDList.CMID900CoudNotFindFrame));

			// its monitor ECU is gone: the consistency check refuses it
			this.Cfg.Frame.Data.ECUFrameId.SetValue(frame, "EngineRawData");
			this.Cfg.Cluster.Data.XCPMasterNodeId.SetValue(this.Cfg.Cluster.TopNodes.Single(), "RetiredECU");
			Assert.Equal("Project load failed", Assert.Throws<ArgumentException>(() => this.Load()).Message);
			Assert.True(this.loader.Sent(MessageIDList.CheckErrorMonitorECUIdNotExistent));
		}

		[Fact]
		public void ClearsTheKMatrixOfTheLoadedProject()
		{
			// the host wires up the KMatrix handler before it opens a project
			var handler = (IProjectComponent)this.loader.Manager.GetKMatrixHandler();
			this.Load();

			// The handler was wired up before the load, so clearing it empties the loaded
			// project's KMatrix.
			handler.ClearDataStructure();
			Assert.Empty(this.KMatrix.Element.TopNodes);
		}

		[Fact]
		public void ClearsBothModelsAndTellsSo()
		{
			int notified = 0;
			this.saved.Manager.DataSetOrClearedEvent += (sender, e) => notified++;

			((IProjectComponent)this.saved.Manager).ClearDataStructure();
			Assert.Empty(this.Cfg.Element.TopNodes);
			Assert.Empty(this.KMatrix.Element.TopNodes);
			Assert.Equal(1, notified);
		}
	}
}
