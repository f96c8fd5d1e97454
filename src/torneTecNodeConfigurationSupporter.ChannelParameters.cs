using System.Linq;
using System.Timers;

using TorneTec.Hbc.Data;


using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;

using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;



using torneTec.FlexRayMM.MessageManager.Interfaces;


namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
    {
        /// <summary>
        /// Copy Channel parameters from ECU to HIL Model
        /// </summary>
        private void CopyChannelParameters(ref IObjectBase HILChannel, IObjectBase ECUChannel)
        {
            // Only names, descriptions and the FIBEX id are copied from the K-Matrix channel; no
            // other channel fields are touched.
            IBusCfgChannelData busCfgChannelData = busCfgData.Entities.Channel.Data;
            IKMatrixChannelData kMatrixChannelData = kMatrixData.Entities.Channel.Data;

            busCfgChannelData.DescriptionDe.SetValue(HILChannel, kMatrixChannelData.DescriptionDe.GetValue(ECUChannel));
            busCfgChannelData.DescriptionEn.SetValue(HILChannel, kMatrixChannelData.DescriptionEn.GetValue(ECUChannel));
            busCfgChannelData.FibexId.SetValue(HILChannel, kMatrixChannelData.FibexId.GetValue(ECUChannel));
            busCfgChannelData.FlexRayChannelName.SetValue(HILChannel, kMatrixChannelData.FlexRayChannelName.GetValue(ECUChannel));
            busCfgChannelData.LongNameDe.SetValue(HILChannel, kMatrixChannelData.LongNameDe.GetValue(ECUChannel));
            busCfgChannelData.LongNameEn.SetValue(HILChannel, kMatrixChannelData.LongNameEn.GetValue(ECUChannel));
            busCfgChannelData.ShortName.SetValue(HILChannel, kMatrixChannelData.ShortName.GetValue(ECUChannel));
        }


        /// <summary>
        /// Calculate missing cluster parmeters gdBit
        /// </summary>
        /// <param name="cluster">input Cluster object</param>
        private void CalculateMissingParameters(IObjectBase cluster)
        {
            IBusCfgClusterData busCfgClusterData = busCfgData.Entities.Cluster.Data;

            double? gdBit = busCfgClusterData.GdBit.GetValue(cluster);
            if (gdBit == null)
            {
                // Bit duration is the reciprocal of the speed, e.g. a Speed of 10 gives 0.1.
                // Speed.Value throws if the speed is unset too.
                busCfgClusterData.GdBit.SetValue(cluster, 1.0 / busCfgClusterData.Speed.GetValue(cluster).Value);
            }
        }

        /// <summary>
        /// Checks whether a GST can be created. If a GST is available, checks for corrective action for default node placement;
        /// otherwise creates a GST on the first ECU and deletes it again.
        /// </summary>
        /// <returns>
        /// True if GST can be created or is already present and default node placement is correct
        /// False if expected check process failed
        /// </returns>
        private bool CanGSTBeCreated()
        {
            bool result = true;
            // An existing GST is not recreated; only its default placement is checked.
            if (busCfgData.Entities.GroundStateTask.TopNodes.Any())
            {
                IObjectBase GSTTask = busCfgData.Entities.GroundStateTask.TopNodes.First();

                if (!m_torneTecNodeConsistencyChecker.IsGSTTaskDefaultPlacementCorrect(GSTTask, true))
                {
                    result = false;
                }
            }
            else
            {
                // Trial run: a GST is created on the first ECU only to see whether that succeeds,
                // then deleted, so the configuration ends up as it was. First() throws when there
                // is no ECU.
                IObjectBase ECUForGST = busCfgData.Entities.ECU.TopNodes.First();

                if (!CreateGST(ECUForGST))
                {
                    result = false;
                }
                else
                {
                    // No GST existed before, so the first top node is the one just created.
                    IObjectBase GSTTask = busCfgData.Entities.GroundStateTask.TopNodes.First();

                    busCfgData.Entities.GroundStateTask.Delete(GSTTask);
                }
            }
            return result;
        }
    }
}
