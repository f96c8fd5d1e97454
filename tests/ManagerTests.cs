/*
 * Checks that the manager hands back, by reference, the very KMatrix and BusCfg model instances
 * that SetDataStructuresReferences gave it, not copies or new models.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Tests
{
	using torneTec.Bus.Common.BusDataAccessSupporter;
	using torneTec.FlexRayMM.MessageManager;

	using Xunit;

	public class ManagerTests
	{
		[Fact]
		public void HandsBackTheModelsTheHostGaveIt()
		{
			var host = new BusDataAccessSupporter();
			var messages = new MessageSaver();
			var manager = new FlexRayConfigurationManager(messages.SendMessage);

			manager.SetDataStructuresReferences(host.KMatrixData(null), host.BusCfgData(null));

			Assert.Same(host.BusCfgData(null), manager.GetBusCfgData());
			Assert.Same(host.KMatrixData(null), manager.GetKMatrixData());
		}
	}
}
