namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Tests
{
	using System;
	using System.IO;
	using System.Linq;

	using TorneTec.Hbc.Data;
	using torneTec.Bus.Common.BusDataAccessSupporter;
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
	using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
	using torneTec.FlexRayMM.MessageManager;
	using torneTec.FlexRayMM.MessageManager.Interfaces;

	/// <summary>
	/// A component loaded as its host does, with example/network.xml imported.
	/// </summary>
	internal class ExampleNetwork
	{
		/// <summary>
		/// network.xml must sit in the test output directory, next to the test assembly.
		/// </summary>
		public static readonly string File = Path.Combine(AppContext.BaseDirectory, "network.xml");

		public ExampleNetwork(bool import = true)
		{
			this.Host = new BusDataAccessSupporter();
			this.Messages = new MessageSaver();
			this.Manager = new FlexRayConfigurationManager(this.Messages);
			// The models must be set before the import, which fills them.
			this.Manager.SetDataStructuresReferences(this.Host.KMatrixData(null), this.Host.BusCfgData(null));
			// With import false, nothing is imported. A failed import throws, so no test runs on a
			// half-built network.
			if (import && !this.Manager.GetKMatrixHandler().ImportKMatrixFile(File, this.Manager.GetHardwareConfigurationHelper()))
			{
				throw new InvalidOperationException("The example network was not imported.");
			}
		}

		public BusDataAccessSupporter Host { get; private set; }

		public MessageSaver Messages { get; private set; }

		public FlexRayConfigurationManager Manager { get; private set; }

		public IBusCfgEntities BusCfg
		{
			get { return this.Manager.GetBusCfgData().Entities; }
		}

		public IKMatrixEntities KMatrix
		{
			get { return this.Manager.GetKMatrixData().Entities; }
		}

		public IdSPACENodeConfigurationSupporterExtended Supporter
		{
			get { return (IdSPACENodeConfigurationSupporterExtended)this.Manager.GetdSPACENodeConfigurationSupporter(); }
		}

		public string Id(IObjectBase element)
		{
			return this.BusCfg.Element.Data.Id.GetValue(element);
		}

		/// <summary>
		/// The id of the HIL port of the node that simulates the HIL frame.
		/// </summary>
		public string PortOf(string hilFrameId)
		{
			// Single() throws unless the frame has exactly one out-port.
			return this.Id(this.BusCfg.Frame.Relations.IsChildOfBusCfgOutPort.Children(this.BusCfg.Frame.GetEntity(hilFrameId)).Single());
		}

		/// <summary>
		/// The id of the torneTec node the component built.
		/// </summary>
		public string NodeId
		{
			// Valid only while the bus configuration holds exactly one ECU; otherwise Single()
			// throws.
			get { return this.BusCfg.ECU.Data.Id.GetValue(this.BusCfg.ECU.TopNodes.Single()); }
		}

		/// <summary>
		/// True if a message of this id was sent since the last call of Clear.
		/// </summary>
		public bool Sent(MessageIDList id)
		{
			// Messages left in the list from earlier steps count as well.
			return this.Messages.Messages.Any(message => message.Id == id);
		}
	}
}
