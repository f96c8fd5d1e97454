/*
 * Tests how RefreshAfterECUNetworkRead derives the BusCfg node germ from a KMatrix built by hand,
 * without any file import. The constructor wires a manager to fresh host models and fills the
 * KMatrix with one root, a Powertrain cluster with its timing values and speed, channels A and B,
 * and the ECUs Engine and Gateway. Each test then runs the refresh. The asserts fix what the germ
 * holds: a copied cluster, one generated node with a fixed name and board, the channels in order,
 * and project settings with a buffer mode and one CRC settings object.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Tests
{
	using System.Linq;

	using TorneTec.Hbc.Data;
	using torneTec.Bus.Common.BusDataAccessSupporter;
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
	using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
	using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
	using torneTec.FlexRayMM.MessageManager;

	using Xunit;

	/// <summary>
	/// The node germ that the component builds in the BusCfg model after a KMatrix was read.
	/// </summary>
	public class NodeGermTests
	{
		private readonly FlexRayConfigurationManager manager;

		/// <summary>
		/// xUnit runs the constructor before each test, so every test refreshes its own untouched
		/// models.
		/// </summary>
		public NodeGermTests()
		{
			var host = new BusDataAccessSupporter();
			this.manager = new FlexRayConfigurationManager(new MessageSaver().SendMessage);
			this.manager.SetDataStructuresReferences(host.KMatrixData(null), host.BusCfgData(null));

			IKMatrixEntities km = host.KMatrixData(null).Entities;
			IObjectBase root = km.Root.Generate("root");
			IObjectBase cluster = km.Cluster.Generate("cluster");
			km.Root.Relations.IsParentOfKMatrixCluster.Add(cluster, root);
			km.Cluster.Data.ShortName.SetValue(cluster, "Powertrain");
			km.Cluster.Data.GdCycle.SetValue(cluster, 5000.0);
			km.Cluster.Data.GdMacrotick.SetValue(cluster, 1.0);
			km.Cluster.Data.GdStaticSlot.SetValue(cluster, 24u);
			km.Cluster.Data.GNumberOfStaticSlots.SetValue(cluster, 100u);
			km.Cluster.Data.GdMinislot.SetValue(cluster, 5u);
			km.Cluster.Data.GNumberOfMinislots.SetValue(cluster, 400u);
			// The germ's expected GdBit of 0.1 matches the reciprocal of this speed, 1 / 10.
			km.Cluster.Data.Speed.SetValue(cluster, 10.0);
			// Iterating the string's characters makes channelA and channelB, with channel names
			// 'A' and 'B'.
			foreach (char name in "AB")
			{
				IObjectBase channel = km.Channel.Generate("channel" + name);
				km.Channel.Data.FlexRayChannelName.SetValue(channel, name);
				km.Cluster.Relations.IsParentOfKMatrixChannel.Add(channel, cluster);
			}
			// Two ECUs are listed, yet the germ below holds a single node of its own.
			foreach (string name in new[] { "Engine", "Gateway" })
			{
				km.Cluster.Relations.IsParentOfKMatrixECU.Add(km.ECU.Generate(name), cluster);
			}
		}

		[Fact]
		public void BuildsTheNodeGermFromTheKMatrix()
		{
			this.manager.RefreshAfterECUNetworkRead();

			IBusCfgEntities cfg = this.manager.GetBusCfgData().Entities;
			IObjectBase root = cfg.Root.TopNodes.Single();
			IObjectBase cluster = cfg.Root.Relations.IsParentOfBusCfgCluster.Children(root).Single();
			Assert.Equal("Powertrain", cfg.Cluster.Data.ShortName.GetValue(cluster));
			Assert.Equal(5000.0, cfg.Cluster.Data.GdCycle.GetValue(cluster));
			Assert.Equal(24u, cfg.Cluster.Data.GdStaticSlot.GetValue(cluster));
			Assert.Equal(0.1, cfg.Cluster.Data.GdBit.GetValue(cluster));

			IObjectBase node = cfg.Cluster.Relations.IsParentOfBusCfgECU.Children(cluster).Single();
			// The node gets the short name torneTecNode and board DS600, whatever ECUs the KMatrix
			// lists.
			Assert.Equal("torneTecNode", cfg.ECU.Data.ShortName.GetValue(node));
			Assert.Equal(ESupportedBoardType.DS600, cfg.ECU.Data.BoardType.GetValue(node));
			// The channels keep the KMatrix ids and their order.
			Assert.Equal(new[] { "channelA", "channelB" },
				cfg.Cluster.Relations.IsParentOfBusCfgChannel.Children(cluster).Select(c => cfg.Channel.Data.Id.GetValue(c)));
			Assert.Equal('B', cfg.Channel.Data.FlexRayChannelName.GetValue(cfg.Channel.GetEntity("channelB")));

			IObjectBase settings = cfg.Root.Relations.IsParentOfBusCfgProjectSettings.Children(root).Single();
			Assert.Equal(EBufferTransmissionMode.PartitionBuffering, cfg.ProjectSettings.Data.BufferTransmissionMode.GetValue(settings));
			// Project settings get partition buffering and exactly one CRC settings child.
			Assert.Single(cfg.ProjectSettings.Relations.IsParentOfBusCfgCrcSettings.Children(settings));
		}

		[Fact]
		public void RefusesATaskOnAnUnknownNode()
		{
			this.manager.RefreshAfterECUNetworkRead();

			// CreateTask throws EntityDoesNotExistException for a node id that is not in the
			// model.
			Assert.Throws<EntityDoesNotExistException>(() =>
				this.manager.GetdSPACENodeConfigurationSupporter().CreateTask("no such node", ETaskType.Application, "Task1"));
		}
	}
}
