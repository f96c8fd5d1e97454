/*
 * Initializes parts of a FlexRay node's bus configuration: it creates the ground-state
 * synchronization task for an ECU node, sets each HIL frame's TRC, raw-data and init-model
 * parameters by mode, and fills in transmission-mode parameters for normal and multiplexed PDUs.
 * All methods read and write through the shared busCfgData model, and most also use the K-matrix
 * model (the kMatrixData field or a passed-in IKMatrixData). They reach the K-matrix frame behind
 * a bus configuration frame through the ECUFrameRef relation. Most parameters are written as a
 * pair: first the value, then whether the user may edit it. SetInitialTransmissionModeParameters
 * picks the mode value and then hands off to SetTransmissionModeForMuxPDU or
 * SetTransmissionModeOfHilPDU.
 */
using System;
using System.Linq;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;

using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
    {
        #region Private Methods
        /// <summary>
        /// Builds the ground-state task for an ECU node and returns false only when CreateTask
        /// gives back null. The cluster and the project settings node are taken with First(), so a
        /// node without a cluster child, or a model without project settings, throws instead of
        /// returning false.
        /// </summary>
        private bool CreateGST(IObjectBase node)
        {
            bool toReturn = true;

            IBusCfgECURelations EcuRelations = busCfgData.Entities.ECU.Relations;
            IBusCfgECUData EcuData = busCfgData.Entities.ECU.Data;
            IBusCfgProjectSettingsData ProjSettingsData = busCfgData.Entities.ProjectSettings.Data;
            IBusCfgClusterData ClusterData = busCfgData.Entities.Cluster.Data;
            IBusCfgGroundStateTaskData GSTData = busCfgData.Entities.GroundStateTask.Data;

            IObjectBase cluster = EcuRelations.IsChildOfBusCfgCluster.Children(node).First();

            var BoardType = EcuData.BoardType.GetValue(node).Value;

            var projSettingsObject = busCfgData.Entities.ProjectSettings.TopNodes.First();

            var IsProjectWithNMOptimization = false;
            // NM optimization counts as on only when ConfigurationId is settable and non-zero; for
            // example, a value of 3 turns it on, while 0 or a non-settable field leaves it off.
            if (ProjSettingsData.ConfigurationId.IsSettable(projSettingsObject))
            {
                IsProjectWithNMOptimization = ProjSettingsData.ConfigurationId.GetValue(projSettingsObject).Value != 0;
            }

            // The cluster's cycle and macrotick values are converted to double with formatProvider
            // and passed, together with the board type and the NM flag, to the timing analyzer,
            // which returns the task's initial offset.
            uint IFO_Offset = TimingAnalyzer.GSTTaskInitialOffsetCalculation(Convert.ToDouble(ClusterData.GdCycle.GetValue(cluster), formatProvider), Convert.ToDouble(ClusterData.GdMacrotick.GetValue(cluster), formatProvider), BoardType, IsProjectWithNMOptimization);

            // The task is created with the node's id from IdAccessor, the GroundState task type
            // and the computed offset as its initial offset.
            var newGST = CreateTask(IdAccessor.GetValue(node), torneTec.FlexRayMM.FlexRayDataModel.Interfaces.ETaskType.GroundState, torneTec.FlexRayMM.FlexRayDataModel.Interfaces.ECommunciationTaskType.Normal, "Synchronization task", false, IFO_Offset, true, false);
            if (newGST != null)
            {
                // Name and WCET are locked, while offset, cycle repetition and base cycle stay
                // editable, so the user can move the task in the schedule.
                GSTData.ShortName.SetSettable(newGST, false);
                GSTData.WCET.SetSettable(newGST, false);
                GSTData.Offset.SetSettable(newGST, true);
                GSTData.CycleRepetition.SetSettable(newGST, true);
                GSTData.BaseCycle.SetSettable(newGST, true);
            }
            else
            {
                toReturn = false;
            }

            return toReturn;
        }

        /// <summary>
        /// Mode 0 is the default mode and 1 the normal mode; any other value skips both branches
        /// but still applies the init-model parameters and the ignore-update-bit setting. Frames
        /// used for XCP take a separate path that locks everything down.
        /// </summary>
        private void SetInitialFrameParameters(IObjectBase HILFrame, IObjectBase HILPort, bool IsSimulated, uint Mode)
        {
            IBusCfgFrameRelations BusCfgFrameRelations = busCfgData.Entities.Frame.Relations;
            IBusCfgFrameData BusCfgFrameData = busCfgData.Entities.Frame.Data;
            IKMatrixFrameData KMatrixFrameData = kMatrixData.Entities.Frame.Data;
            IBusCfgAbstractPortData BusCfgAbstractPortData = busCfgData.Entities.AbstractPort.Data;

            // First() throws if the HIL frame has no ECU frame reference.
            IObjectBase ecuFrame = BusCfgFrameRelations.ECUFrameRef.Children(HILFrame).First();

            if (!IsFrameUsedForXCP(ecuFrame))
            {
                if (Mode == 0) // default mode
                {
                    // TRC enable variable
                    BusCfgAbstractPortData.GenerateTRCFrameVariable.SetValue(HILPort, false);
                    // In default mode the TRC variable is off but left editable.
                    BusCfgAbstractPortData.GenerateTRCFrameVariable.SetSettable(HILPort, true);
                    // raw data stream (input & output)
                    BusCfgFrameData.TXRawDataSLGeneration.SetValue(HILFrame, false);
                    BusCfgFrameData.RXRawDataSLGeneration.SetValue(HILFrame, false);
                    // In default mode raw data generation stays off either way; the payload length
                    // only decides whether the user may switch it on. A frame with a payload of 0
                    // bytes has nothing to stream, so it stays locked.
                    if (GetPayloadLength(busCfgData, kMatrixData, HILFrame) > 0)
                    {
                        BusCfgFrameData.TXRawDataSLGeneration.SetSettable(HILFrame, true);
                        BusCfgFrameData.RXRawDataSLGeneration.SetSettable(HILFrame, true);
                    }
                    else
                    {
                        BusCfgFrameData.TXRawDataSLGeneration.SetSettable(HILFrame, false);
                        BusCfgFrameData.RXRawDataSLGeneration.SetSettable(HILFrame, false);
                    }
                    // The raw-data byte limits are cleared and locked in default mode.
                    BusCfgFrameData.MaxNumberOfSLTXRawDataBytes.SetValue(HILFrame, null);
                    BusCfgFrameData.MaxNumberOfSLTXRawDataBytes.SetSettable(HILFrame, false);
                    BusCfgFrameData.MaxNumberOfSLRXRawDataBytes.SetValue(HILFrame, null);
                    BusCfgFrameData.MaxNumberOfSLRXRawDataBytes.SetSettable(HILFrame, false);
                }
                else
                    if (Mode == 1) // normal mode
                {
                    // TRC enable variable
                    if (!IsSimulated)
                    {
                        // In normal mode the TRC variable starts on for frames that are not
                        // simulated and off for simulated ones, and in both cases it stays
                        // editable.
                        BusCfgAbstractPortData.GenerateTRCFrameVariable.SetValue(HILPort, true);
                        BusCfgAbstractPortData.GenerateTRCFrameVariable.SetSettable(HILPort, true);
                    }
                    else // IsSimulated
                    {
                        BusCfgAbstractPortData.GenerateTRCFrameVariable.SetValue(HILPort, false);
                        BusCfgAbstractPortData.GenerateTRCFrameVariable.SetSettable(HILPort, true);
                    }

                    // raw data stream (input & output)
                    if (GetPayloadLength(busCfgData, kMatrixData, HILFrame) > 0)
                    {
                        // In normal mode raw data generation is switched on and editable for
                        // frames with a payload, and off and locked for frames without one.
                        BusCfgFrameData.RXRawDataSLGeneration.SetValue(HILFrame, true);
                        BusCfgFrameData.RXRawDataSLGeneration.SetSettable(HILFrame, true);
                        BusCfgFrameData.TXRawDataSLGeneration.SetValue(HILFrame, true);
                        BusCfgFrameData.TXRawDataSLGeneration.SetSettable(HILFrame, true);
                    }
                    else
                    {
                        BusCfgFrameData.RXRawDataSLGeneration.SetValue(HILFrame, false);
                        BusCfgFrameData.RXRawDataSLGeneration.SetSettable(HILFrame, false);
                        BusCfgFrameData.TXRawDataSLGeneration.SetValue(HILFrame, false);
                        BusCfgFrameData.TXRawDataSLGeneration.SetSettable(HILFrame, false);
                    }

                    // Both byte limits take the K-matrix payload length of the ECU frame; for
                    // example, a 32-byte payload sets both the TX and RX limits to 32.
                    BusCfgFrameData.MaxNumberOfSLTXRawDataBytes.SetValue(HILFrame, Convert.ToUInt32(KMatrixFrameData.PayloadLength.GetValue(ecuFrame), formatProvider));
                    BusCfgFrameData.MaxNumberOfSLTXRawDataBytes.SetSettable(HILFrame, true);
                    BusCfgFrameData.MaxNumberOfSLRXRawDataBytes.SetValue(HILFrame, Convert.ToUInt32(KMatrixFrameData.PayloadLength.GetValue(ecuFrame), formatProvider));
                    BusCfgFrameData.MaxNumberOfSLRXRawDataBytes.SetSettable(HILFrame, true);
                } // End if mode configuration                               

                // 'InitSLMOdelStartEnable' parameters for both normal- and default mode:
                ParametersConfigurator.SetInitSLModelStartEnableParameters(busCfgData, kMatrixData, HILFrame);
            }
            else
            {
                // On XCP frames, CRC settings and raw data are locked and the byte limits are
                // cleared.
                BusCfgFrameData.TXCRCAlgorithmId.SetSettable(HILFrame, false);
                BusCfgFrameData.TXCRCCalculationEnabled.SetSettable(HILFrame, false);
                BusCfgFrameData.TXRawDataSLGeneration.SetValue(HILFrame, false);
                BusCfgFrameData.TXRawDataSLGeneration.SetSettable(HILFrame, false);
                BusCfgFrameData.RXCRCAlgorithmId.SetSettable(HILFrame, false);
                BusCfgFrameData.RXRawDataSLGeneration.SetValue(HILFrame, false);
                BusCfgFrameData.RXRawDataSLGeneration.SetSettable(HILFrame, false);
                BusCfgFrameData.MaxNumberOfSLTXRawDataBytes.SetValue(HILFrame, null);
                BusCfgFrameData.MaxNumberOfSLTXRawDataBytes.SetSettable(HILFrame, false);
                BusCfgFrameData.MaxNumberOfSLRXRawDataBytes.SetValue(HILFrame, null);
                BusCfgFrameData.MaxNumberOfSLRXRawDataBytes.SetSettable(HILFrame, false);
                ParametersConfigurator.SetInitSLModelStartEnableParameters(busCfgData, kMatrixData, HILFrame);
                // These locks come after the configurator call, so they are the final editable
                // state of the HW and SW enable flags, whatever the configurator set.
                BusCfgFrameData.InitSLModelStartHWEnable.SetSettable(HILFrame, false);
                BusCfgFrameData.InitSLModelStartSWEnable.SetSettable(HILFrame, false);
            }

            // Ignore PDU Update Bit
            SetIgnoreUpdateBitParameter(HILFrame, true);
        }

        /// <summary>
        /// A frame counts as multiplexed when its K-matrix frame has a multiplexer child.
        /// Multiplexed frames force the override to true and lock it, while normal frames with
        /// supported modes take the caller's override value and stay editable. Frames without modes
        /// have the override, default timing and SL interface cleared and locked. For a multiplexed
        /// frame whose subframe has no modes, the true written first is then overwritten with
        /// false.
        /// </summary>
        internal void SetInitialTransmissionModeParameters(IObjectBase busCfgFrame, bool overrideDefaultTransmissionModeValueForNormalFrames, uint? initialTransmissionMode, IKMatrixData kMatrixData)
        {
            // FirstOrDefault leaves ecuFrame null when no ECU frame is linked, and that null is
            // passed on to the multiplexer lookup.
            var ecuFrame = busCfgData.Entities.Frame.Relations.ECUFrameRef.Children(busCfgFrame).FirstOrDefault();
            var multiplexer = kMatrixData.Entities.Frame.Relations.IsParentOfKMatrixFrameMultiplexer.Children(ecuFrame).FirstOrDefault();
            var frameHasTransmissionModes = false;

            if (multiplexer != null) // it's a multiplexed PDU
            {
                busCfgData.Entities.Frame.Data.OverrideDefaultTransmissionMode.SetValue(busCfgFrame, true);
                busCfgData.Entities.Frame.Data.OverrideDefaultTransmissionMode.SetSettable(busCfgFrame, false);

                var activeSubFrame = kMatrixData.Entities.FrameMultiplexer.Relations.IsParentOfKMatrixSubFrame.Children(multiplexer).FirstOrDefault();
                // Only the first subframe of the multiplexer is checked for supported modes here,
                // not the one selected by switch code.
                frameHasTransmissionModes = GetSupportedTransmissionModesOfHilPDU(activeSubFrame).Any();
            }
            else if (GetSupportedTransmissionModesOfHilPDU(busCfgFrame).Any()) // it's a normal PDU
            {
                busCfgData.Entities.Frame.Data.OverrideDefaultTransmissionMode.SetValue(busCfgFrame, overrideDefaultTransmissionModeValueForNormalFrames);
                busCfgData.Entities.Frame.Data.OverrideDefaultTransmissionMode.SetSettable(busCfgFrame, true);
                frameHasTransmissionModes = true;
            }

            if (!frameHasTransmissionModes) // it doesn't support transmission modes
            {
                busCfgData.Entities.Frame.Data.OverrideDefaultTransmissionMode.SetValue(busCfgFrame, false);
                busCfgData.Entities.Frame.Data.OverrideDefaultTransmissionMode.SetSettable(busCfgFrame, false);
                // The default timing relation is cleared together with its id, so no stale timing
                // reference is left on a frame that has no modes.
                busCfgData.Entities.Frame.Relations.DefaultTransmissionModeTiming.Clear(busCfgFrame);
                busCfgData.Entities.Frame.Data.DefaultTransmissionModeTimingId.SetValue(busCfgFrame, null);
                busCfgData.Entities.Frame.Data.DefaultTransmissionModeTimingId.SetSettable(busCfgFrame, false);
                busCfgData.Entities.Frame.Data.EnableTXTransmissionModesSLInterface.SetValue(busCfgFrame, false);
                busCfgData.Entities.Frame.Data.EnableTXTransmissionModesSLInterface.SetSettable(busCfgFrame, false);
            }

            // determine what the Transmission mode should be ...
            uint transmissionModeValue = 1;
            // The mode value comes from the explicit argument if given, otherwise from the
            // project's global default, and otherwise stays 1. For example, a null argument and a
            // null project default give 1.
            if (initialTransmissionMode != null)
            {
                transmissionModeValue = initialTransmissionMode.Value;
            }
            else
            {
                // First() throws if the model has no project settings node.
                var value = busCfgData.Entities.ProjectSettings.Data.DefaultGlobalTransmissionMode.GetValue(busCfgData.Entities.ProjectSettings.TopNodes.First());
                if (value != null)
                {
                    transmissionModeValue = value.Value;
                }
            }

            // ... and set it
            if (multiplexer == null)
                SetTransmissionModeOfHilPDU(busCfgFrame, transmissionModeValue, null, kMatrixData);
            else
                SetTransmissionModeForMuxPDU(busCfgFrame, transmissionModeValue, kMatrixData);
        }

        /// <summary>
        /// Selects the active subframe of a multiplexed PDU and applies the mode value to it. The
        /// switch code used for matching is the cyclic default if set, otherwise the event default.
        /// The override flag is then forced to true and locked.
        /// </summary>
        internal void SetTransmissionModeForMuxPDU(IObjectBase busCfgFrame, uint TransmissionModeDefaultValue, IKMatrixData kMatrixData)
        {
            var frame = busCfgData.Entities.Frame;

            var ecuFrame = frame.Relations.ECUFrameRef.Children(busCfgFrame).FirstOrDefault();
            var multiplexer = kMatrixData.Entities.Frame.Relations.IsParentOfKMatrixFrameMultiplexer.Children(ecuFrame).FirstOrDefault();
            IObjectBase activeSubFrame = null;
            uint? activeFrameSwitchCode = null;

            var cyclicSwitchCode = frame.Data.DefaultCyclicSwitchCode.GetValue(busCfgFrame);
            var eventSwitchCode = frame.Data.DefaultEventSwitchCode.GetValue(busCfgFrame);

            if (cyclicSwitchCode != null)
            {
                activeFrameSwitchCode = cyclicSwitchCode.Value;
            }
            else if (eventSwitchCode != null)
            {
                activeFrameSwitchCode = eventSwitchCode.Value;
            }

            // The first subframe whose switch code matches ends the search. Until a match is
            // found, each N_Pdu subframe seen replaces the previous fallback. For example, with
            // subframes A (code 1, N_Pdu) and B (code 2) and active code 2, A is remembered and
            // then B matches, so B is used. With no match, the last N_Pdu seen is used, and with
            // neither, null is passed on.
            foreach (var subFrame in kMatrixData.Entities.FrameMultiplexer.Relations.IsParentOfKMatrixSubFrame.Children(multiplexer))
            {
                var swichCode = kMatrixData.Entities.SubFrame.Data.SwitchCode.GetValue(subFrame);
                if (swichCode == activeFrameSwitchCode)
                {
                    activeSubFrame = subFrame;
                    break;
                }

                var subPduType = kMatrixData.Entities.SubFrame.Data.SubPDUType.GetValue(subFrame);
                if (subPduType == torneTec.FlexRayMM.FlexRayDataModel.Interfaces.ESubPDUType.N_Pdu)
                {
                    activeSubFrame = subFrame;
                }
            }

            SetTransmissionModeOfHilPDU(busCfgFrame, TransmissionModeDefaultValue, activeSubFrame, kMatrixData);
            // The override is set after the mode is applied and is locked, so multiplexed frames
            // always keep an overridden transmission mode.
            frame.Data.OverrideDefaultTransmissionMode.SetValue(busCfgFrame, true);
            frame.Data.OverrideDefaultTransmissionMode.SetSettable(busCfgFrame, false);
        }

        /// <summary>
        /// Returns true only on a dual-channel cluster when the frame sits under a bus
        /// configuration out port whose K-matrix port belongs to channel "B".
        /// </summary>
        private Boolean IsFrameConnectedWithTheSecondChannel(IObjectBase HILFrame, IKMatrixData kMatrixData)
        {
            IBusCfgFrameRelations BusCfgFrameRelations = busCfgData.Entities.Frame.Relations;
            IBusCfgAbstractPortRelations pPortRelations = busCfgData.Entities.AbstractPort.Relations;
            IKMatrixChannelData kMatrixChannelData = kMatrixData.Entities.Channel.Data;
            IKMatrixOutPortRelations kMatrixOutPortRelations = kMatrixData.Entities.OutPort.Relations;

            var toReturn = false;

            // The Any() check guards the First() calls that follow; frames not under an out port
            // return false.
            if (IsDualChannelCluster && BusCfgFrameRelations.IsChildOfBusCfgOutPort.Children(HILFrame).Any())
            {
                IObjectBase busCfgOutPort = BusCfgFrameRelations.IsChildOfBusCfgOutPort.Children(HILFrame).First();
                IObjectBase kmOutPort = pPortRelations.IsParentOfKMatrixAbstractPort.Children(busCfgOutPort).First();
                
                // The channel name is upper-cased before comparing, so both "b" and "B" count as
                // the second channel.
                if (kMatrixChannelData.FlexRayChannelName.GetValue(kMatrixOutPortRelations.IsChildOfKMatrixChannel.Children(kmOutPort).First()).ToString().ToUpper().Equals("B")) // handle pPorts which 'belong' to second FlexRay Channel
                {
                    toReturn = true;
                }                
            }
            return toReturn;
        }
        #endregion
    }
}
