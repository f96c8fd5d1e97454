/*
 * Imports a KMatrix file into the FlexRay configuration manager and prints what it built. The
 * host's data models are wired in first, then the file named by the first command-line argument is
 * imported. The program then walks the bus configuration from its first cluster to the cluster's
 * nodes and channels, and finally runs the consistency check. The process exits with 1 if the
 * import fails and with 0 otherwise.
 */
namespace torneTec.FlexRayMM.Example
{
	using System;
	using System.Linq;

	using TorneTec.Hbc.Data;
	using torneTec.Bus.Common.BusDataAccessSupporter;
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
	using torneTec.FlexRayMM.FlexRayConfigurationManager;
	using torneTec.FlexRayMM.MessageManager;

	/// <summary>
	/// Does the host's part: creates the models, loads the component, imports the KMatrix file given on
	/// the command line and prints the node the component built from it.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			var host = new BusDataAccessSupporter();
			var messages = new MessageSaver();
			// The handler is attached before the saver is given to the manager, so every message
			// the manager sends through it is printed with an indent.
			messages.MessageSent += message => Console.WriteLine("  message: " + message);

			var manager = new FlexRayConfigurationManager(messages);
			// The manager gets references to the host's two models before the import, and the
			// import result is later read back through GetBusCfgData.
			manager.SetDataStructuresReferences(host.KMatrixData(null), host.BusCfgData(null));

			Console.WriteLine("Importing " + args[0]);
			if (!manager.GetKMatrixHandler().ImportKMatrixFile(args[0], manager.GetHardwareConfigurationHelper()))
			{
				Console.WriteLine("Import failed.");
				return 1;
			}

			IBusCfgEntities cfg = manager.GetBusCfgData().Entities;
			// First() throws InvalidOperationException if the bus configuration holds no cluster.
			IObjectBase cluster = cfg.Cluster.TopNodes.First();
			Console.WriteLine("Cluster " + cfg.Cluster.Data.ShortName.GetValue(cluster) +
				", cycle " + cfg.Cluster.Data.GdCycle.GetValue(cluster) + " us");
			foreach (IObjectBase node in cfg.Cluster.Relations.IsParentOfBusCfgECU.Children(cluster))
			{
				Console.WriteLine("Node " + cfg.ECU.Data.ShortName.GetValue(node) +
					": board " + cfg.ECU.Data.BoardType.GetValue(node) +
					", IO board " + cfg.ECU.Data.IOBoardType.GetValue(node) +
					", CC " + cfg.ECU.Data.CCType.GetValue(node));
			}
			foreach (IObjectBase channel in cfg.Cluster.Relations.IsParentOfBusCfgChannel.Children(cluster))
			{
				Console.WriteLine("Channel " + cfg.Channel.Data.FlexRayChannelName.GetValue(channel) +
					" (" + cfg.Channel.Data.ShortName.GetValue(channel) + ")");
			}
			// Passing false for allowIncorrectTaskTiming means task timing is not exempted from
			// the check; the result is only printed.
			Console.WriteLine("Configuration consistent: " +
				manager.GetdSPACENodeConsistencyChecker().CheckConfigurationConsistency(false));
			// The exit code stays 0 even when the consistency check returns false.
			return 0;
		}
	}
}
