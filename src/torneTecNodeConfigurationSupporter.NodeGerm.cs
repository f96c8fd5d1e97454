/*
 * Builds a new bus configuration from a K-Matrix. It takes or creates the bus-config root and adds
 * one new cluster under it, which is named "torneTecCluster" and marked XCP-capable when the
 * K-Matrix has an XCP ECU. It then records two version strings and adds one ECU node with fixed
 * board settings to that cluster. Last, it copies the first K-Matrix cluster's parameters and all
 * of its channels into the new cluster before CalculateMissingParameters runs.
 * CopyClusterParameters reads the class's busCfgData and kMatrixData members rather than
 * parameters, so it acts on whatever models those members hold.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using System.Linq;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// This class implements the interface <see cref="IdSPACENodeConfigurationSupporter"/> and provides the possibility to create a torneTec node configuration from an existing K-Matrix.
    /// </summary>
    partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
    {
        /// <summary>
        /// Steps run in a fixed order: the cluster exists and is attached to the root before the
        /// ECU, cluster copy and channels refer to it, and CalculateMissingParameters runs only
        /// once every channel is attached.
        /// </summary>
        private void CreatedSPACENodeGerm(ref IBusCfgData busCfgData, IKMatrixData kMatrixData)
        {
            // An existing top node is reused as the root element; a root is generated only when
            // the bus configuration has none yet.
            IObjectBase BusCfgElement = busCfgData.Entities.Root.TopNodes.FirstOrDefault() ?? busCfgData.Entities.Root.Generate();
            // First() throws InvalidOperationException when the K-Matrix has no top node, so an
            // empty K-Matrix stops the whole build here.
            IObjectBase KMatrixElement = kMatrixData.Entities.Root.TopNodes.First();
            IKMatrixRootRelations KMatrixRootRelations = kMatrixData.Entities.Root.Relations;
            IBusCfgRootRelations BusCfgRootRelations = busCfgData.Entities.Root.Relations;
            IBusCfgRootData BusCfgRootData = busCfgData.Entities.Root.Data;
            IBusCfgECUData BusCfgECUData = busCfgData.Entities.ECU.Data;
            IBusCfgClusterRelations BusCfgClusterRelations = busCfgData.Entities.Cluster.Relations;
            IKMatrixClusterRelations KMatrixClusterRelations = kMatrixData.Entities.Cluster.Relations;

            // A fresh GUID string is the id, so each call creates a separate cluster rather than
            // updating an earlier one.
            IObjectBase HILCluster = busCfgData.Entities.Cluster.Generate(Guid.NewGuid().ToString());
            IBusCfgClusterData BusCfgClusterData = busCfgData.Entities.Cluster.Data;
            BusCfgClusterData.ShortName.SetValue(HILCluster, "torneTecCluster");
            // The XCP master node id stays non-settable unless the loop below finds an XCP ECU in
            // the K-Matrix.
            BusCfgClusterData.XCPMasterNodeId.SetSettable(HILCluster, false);

            foreach (var node in kMatrixData.Entities.ECU.TopNodes)
            {
                // One matching ECU is enough, so the loop breaks at the first hit; with no ECUs,
                // or none matching, the flag stays false.
                if (this.IsXcpEcu(node))
                {
                    BusCfgClusterData.XCPMasterNodeId.SetSettable(HILCluster, true);
                    break;
                }
            }

            
            // The relation Add calls take the child first and the parent second, as they also do
            // for the ECU and the channels below.
            BusCfgRootRelations.IsParentOfBusCfgCluster.Add(HILCluster,BusCfgElement);

            var assemblyVersion = new Version(1, 10, 0, 1);
            BusCfgRootData.DataManagerAssemblyVersion.SetValue(BusCfgElement, assemblyVersion.ToString());

            // Save file version FlexRayConfigurationManagerAssemblyVersion
            Assembly managerAssembly = Assembly.GetExecutingAssembly();
            // The file version comes from the version resource of the file this assembly was
            // loaded from, not from the assembly version, so the two stored version strings can
            // differ.
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(managerAssembly.Location);
            var configurationManagerAssemblyVersion = versionInfo.FileVersion;

            BusCfgRootData.FlexRayConfigurationManagerAssemblyVersion.SetValue(BusCfgElement, configurationManagerAssemblyVersion.ToString());

            SetDefaultSlotSafetyMarginsFactor();

            // The HIL ECU gets a new GUID id and fixed hardware values, DS600 board, V34x
            // controller, DS401 IO board and response address 0, none of which come from the
            // K-Matrix.
            IObjectBase BusCfgECU = busCfgData.Entities.ECU.Generate(Guid.NewGuid().ToString());
            BusCfgECUData.BoardType.SetValue(BusCfgECU, ESupportedBoardType.DS600);
            BusCfgECUData.CCType.SetValue(BusCfgECU, ESupportedCCType.V34x);
            BusCfgECUData.IOBoardType.SetValue(BusCfgECU, ESupportedIOBoardType.DS401);
            BusCfgECUData.ResponseAddress.SetValue(BusCfgECU, 0);
            BusCfgECUData.ShortName.SetValue(BusCfgECU, "torneTecNode");
            BusCfgClusterRelations.IsParentOfBusCfgECU.Add(BusCfgECU, HILCluster);

            CreateProjectSettingsElement();

            // Only the first cluster under the first K-Matrix top node is used; other clusters are
            // ignored, and First() throws if that node has no cluster.
            IObjectBase ECUCluster = KMatrixRootRelations.IsParentOfKMatrixCluster.Children(KMatrixElement).First();

            // This copy also overwrites the ShortName set above with the K-Matrix cluster's
            // ShortName, so "torneTecCluster" does not survive it.
            this.CopyClusterParameters(ref HILCluster, ECUCluster);

            foreach (var KMatrixChannel in KMatrixClusterRelations.IsParentOfKMatrixChannel.Children(ECUCluster))
            {
                // Each new channel takes its id from the K-Matrix channel through IdAccessor, so
                // the channel ids in both models match one to one.
                IObjectBase HILChannel = busCfgData.Entities.Channel.Generate(IdAccessor.GetValue(KMatrixChannel));
                this.CopyChannelParameters(ref HILChannel, KMatrixChannel);
                BusCfgClusterRelations.IsParentOfBusCfgChannel.Add(HILChannel, HILCluster);
            }

            // Runs after the cluster copy and the channel loop, so it sees the copied cluster
            // values and every attached channel.
            this.CalculateMissingParameters(HILCluster);

            return;
        }

        /// <summary>
        /// Copies each listed cluster property from the K-Matrix cluster to the HIL cluster by
        /// reading it with GetValue and writing it with SetValue, with no conversion, range check
        /// or default in between.
        /// </summary>
        private void CopyClusterParameters(ref IObjectBase HILCluster, IObjectBase ECUCluster)
        {
            // These accessors come from the class members busCfgData and kMatrixData, not from the
            // caller's locals.
            IBusCfgClusterData BusCfg = busCfgData.Entities.Cluster.Data;
            IKMatrixClusterData KMatrix = kMatrixData.Entities.Cluster.Data;

            BusCfg.BitCountingPolicy.SetValue(HILCluster, KMatrix.BitCountingPolicy.GetValue(ECUCluster));
            BusCfg.DescriptionDe.SetValue(HILCluster, KMatrix.DescriptionDe.GetValue(ECUCluster));
            BusCfg.DescriptionEn.SetValue(HILCluster, KMatrix.DescriptionEn.GetValue(ECUCluster));
            BusCfg.DynamicPartLength.SetValue(HILCluster, KMatrix.DynamicPartLength.GetValue(ECUCluster));
            BusCfg.FibexId.SetValue(HILCluster, KMatrix.FibexId.GetValue(ECUCluster));
            BusCfg.GColdStartAttempts.SetValue(HILCluster, KMatrix.GColdStartAttempts.GetValue(ECUCluster));
            BusCfg.GListenNoise.SetValue(HILCluster, KMatrix.GListenNoise.GetValue(ECUCluster));
            BusCfg.GMacroInitialOffset.SetValue(HILCluster, KMatrix.GMacroInitialOffset.GetValue(ECUCluster));
            BusCfg.GMacroPerCycle.SetValue(HILCluster, KMatrix.GMacroPerCycle.GetValue(ECUCluster));
            BusCfg.GMaxPayloadLengthDynamic.SetValue(HILCluster, KMatrix.GMaxPayloadLengthDynamic.GetValue(ECUCluster));
            BusCfg.GMaxWithoutClockCorrectionFatal.SetValue(HILCluster, KMatrix.GMaxWithoutClockCorrectionFatal.GetValue(ECUCluster));
            BusCfg.GMaxWithoutClockCorrectionPassive.SetValue(HILCluster, KMatrix.GMaxWithoutClockCorrectionPassive.GetValue(ECUCluster));
            BusCfg.GNetworkManagementVectorLength.SetValue(HILCluster, KMatrix.GNetworkManagementVectorLength.GetValue(ECUCluster));
            BusCfg.GNumberOfMinislots.SetValue(HILCluster, KMatrix.GNumberOfMinislots.GetValue(ECUCluster));
            BusCfg.GNumberOfStaticSlots.SetValue(HILCluster, KMatrix.GNumberOfStaticSlots.GetValue(ECUCluster));
            BusCfg.GOffsetCorrectionStart.SetValue(HILCluster, KMatrix.GOffsetCorrectionStart.GetValue(ECUCluster));
            BusCfg.GPayloadLengthStatic.SetValue(HILCluster, KMatrix.GPayloadLengthStatic.GetValue(ECUCluster));
            BusCfg.GSyncNodeMax.SetValue(HILCluster, KMatrix.GSyncNodeMax.GetValue(ECUCluster));
            BusCfg.GdActionPointOffset.SetValue(HILCluster, KMatrix.GdActionPointOffset.GetValue(ECUCluster));
            BusCfg.GdBit.SetValue(HILCluster, KMatrix.GdBit.GetValue(ECUCluster));
            BusCfg.GdCASRxLowMax.SetValue(HILCluster, KMatrix.GdCASRxLowMax.GetValue(ECUCluster));
            BusCfg.GdCycle.SetValue(HILCluster, KMatrix.GdCycle.GetValue(ECUCluster));
            BusCfg.GdDynamicSlotIdlePhase.SetValue(HILCluster, KMatrix.GdDynamicSlotIdlePhase.GetValue(ECUCluster));
            BusCfg.GdMacrotick.SetValue(HILCluster, KMatrix.GdMacrotick.GetValue(ECUCluster));
            BusCfg.GdMinislot.SetValue(HILCluster, KMatrix.GdMinislot.GetValue(ECUCluster));
            BusCfg.GdMinislotActionPointOffset.SetValue(HILCluster, KMatrix.GdMinislotActionPointOffset.GetValue(ECUCluster));
            BusCfg.GdNIT.SetValue(HILCluster, KMatrix.GdNIT.GetValue(ECUCluster));
            BusCfg.GdSampleClockPeriod.SetValue(HILCluster, KMatrix.GdSampleClockPeriod.GetValue(ECUCluster));
            BusCfg.GdStaticSlot.SetValue(HILCluster, KMatrix.GdStaticSlot.GetValue(ECUCluster));
            BusCfg.GdSymbolWindow.SetValue(HILCluster, KMatrix.GdSymbolWindow.GetValue(ECUCluster));
            BusCfg.GdTSSTransmitter.SetValue(HILCluster, KMatrix.GdTSSTransmitter.GetValue(ECUCluster));
            BusCfg.GdWakeupSymbolRxIdle.SetValue(HILCluster, KMatrix.GdWakeupSymbolRxIdle.GetValue(ECUCluster));
            BusCfg.GdWakeupSymbolRxLow.SetValue(HILCluster, KMatrix.GdWakeupSymbolRxLow.GetValue(ECUCluster));
            BusCfg.GdWakeupSymbolRxWindow.SetValue(HILCluster, KMatrix.GdWakeupSymbolRxWindow.GetValue(ECUCluster));
            BusCfg.GdWakeupSymbolTxIdle.SetValue(HILCluster, KMatrix.GdWakeupSymbolTxIdle.GetValue(ECUCluster));
            BusCfg.GdWakeupSymbolTxLow.SetValue(HILCluster, KMatrix.GdWakeupSymbolTxLow.GetValue(ECUCluster));
            BusCfg.LongNameDe.SetValue(HILCluster, KMatrix.LongNameDe.GetValue(ECUCluster));
            BusCfg.LongNameEn.SetValue(HILCluster, KMatrix.LongNameEn.GetValue(ECUCluster));
            // The cycle counts are copied as they are, not derived here from the static and
            // dynamic counts, so they keep whatever relation they had in the K-Matrix.
            BusCfg.NumberOfCycles.SetValue(HILCluster, KMatrix.NumberOfCycles.GetValue(ECUCluster));
            BusCfg.NumberOfDynamicCycles.SetValue(HILCluster, KMatrix.NumberOfDynamicCycles.GetValue(ECUCluster));
            BusCfg.NumberOfStaticCycles.SetValue(HILCluster, KMatrix.NumberOfStaticCycles.GetValue(ECUCluster));
            BusCfg.Physical.SetValue(HILCluster, KMatrix.Physical.GetValue(ECUCluster));
            BusCfg.PhysicalLayer.SetValue(HILCluster, KMatrix.PhysicalLayer.GetValue(ECUCluster));
            BusCfg.PhysicalVersion.SetValue(HILCluster, KMatrix.PhysicalVersion.GetValue(ECUCluster));
            // This replaces the fixed cluster name set by CreatedSPACENodeGerm with the K-Matrix
            // cluster's own short name.
            BusCfg.ShortName.SetValue(HILCluster, KMatrix.ShortName.GetValue(ECUCluster));
            BusCfg.SingleChannelCRCSelection.SetValue(HILCluster, KMatrix.SingleChannelCRCSelection.GetValue(ECUCluster));
            BusCfg.Speed.SetValue(HILCluster, KMatrix.Speed.GetValue(ECUCluster));
            BusCfg.StaticPartLength.SetValue(HILCluster, KMatrix.StaticPartLength.GetValue(ECUCluster));         
        }
    }
}
