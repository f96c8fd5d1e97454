/*
 * Links HIL objects across FlexRay channels A and B through paired relations, and removes a HIL
 * signal instance together with the HIL data that depends on it. The linking methods look up the
 * same-named ECU object on the other channel and add the relation in both directions. Removal
 * first detaches the instance from its communication task and stops early if the port stays in
 * that task. Otherwise it tears down the port, the instance, an emptied frame, orphaned LPDUs and
 * the signal in that order. It recalculates WCET, CRC lists and key-slot types as it goes.
 * RemoveRelatedElementOnTheSecondChannel is the shared helper that drops a cross-channel link and
 * returns the partner it had.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Diagnostics.CodeAnalysis;

using torneTec.FlexRayMM.ProjectManager.Interfaces;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.KMatrixImporter.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Internal.Handler;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;



namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "")]

        /*!
             * Sets the related HIL Frame on the second channel
             */
        void SetRelatedFrameOnTheSecondChannel(IObjectBase ECUFrame, StringBuilder StringBld, string ChannelPostfix, IObjectBase HILFrame)
        {
            IBusCfgFrameRelations rel = this.busCfgData.Entities.Frame.Relations;
            string ECUFrameId = this.IdAccessor.GetValue(ECUFrame);

            // Only a postfix exactly equal to "B" maps to "A"; "A" and any other value map to "B".
            // The comparison is case-sensitive, and a null ChannelPostfix throws here.
            string otherChannel = "B";
            if (ChannelPostfix.Equals("B"))
            {
                otherChannel = "A";
            }
            // The ECU id is rebuilt through AppendChannelPrefix for the other channel, using
            // StringBld, and the result is used only as the lookup key below.
            ECUFrameId = AppendChannelPrefix(StringBld, otherChannel, ECUFrameId);

            // If no frame with the rebuilt id exists, for example an ECU frame sent on one channel
            // only, the method does nothing.
            if (busCfgData.Entities.Frame.ContainsEntity(ECUFrameId))
            {
                IObjectBase otherChannelECUFrame = busCfgData.Entities.Frame.GetEntity(ECUFrameId);
                // The pair is added in both directions so that Children lookups from either the
                // HIL frame or the other-channel ECU frame find the partner.
                // RemoveRelatedElementOnTheSecondChannel depends on this lookup.
                rel.RelatedHILFrameOnTheSecondChannel.Add(HILFrame, otherChannelECUFrame);
                rel.RelatedHILFrameOnTheSecondChannel.Add(otherChannelECUFrame, HILFrame);
            }
        }
        /*!
             * Sets the related HIL Signal Instance on the second channel
             */
        internal void SetRelatedSignalInstanceOnTheSecondChannel(IObjectBase ECUSignalInstance, StringBuilder StringBld, string ChannelPostfix, IObjectBase HILSignalInstance)
        {
            IBusCfgSignalInstanceRelations relations = this.busCfgData.Entities.SignalInstance.Relations;
            string ECUSignalInstanceId = this.IdAccessor.GetValue(ECUSignalInstance);

            string otherChannel = "B";
            if (ChannelPostfix.Equals("B"))
            {
                otherChannel = "A";
            }
            ECUSignalInstanceId = AppendChannelPrefix(StringBld, otherChannel, ECUSignalInstanceId);

            // Same rule as for frames: a signal instance that exists on only one channel gets no
            // cross-channel link.
            if (busCfgData.Entities.SignalInstance.ContainsEntity(ECUSignalInstanceId))
            {
                IObjectBase otherChannelECUSignalInstance = busCfgData.Entities.SignalInstance.GetEntity(ECUSignalInstanceId);
                // The link is stored both ways, like the frame relation, so either side can find
                // its partner.
                relations.RelatedHILSignalInstanceOnTheSecondChannel.Add(otherChannelECUSignalInstance, HILSignalInstance);
                relations.RelatedHILSignalInstanceOnTheSecondChannel.Add(HILSignalInstance, otherChannelECUSignalInstance);
            }
        }
        /*!
             * Sets the related HIL In Port on the second channel
             */
        private void SetRelatedInPortOnTheSecondChannel(IObjectBase HILPortCh1, IObjectBase HILPortCh2)
        {
            IBusCfgInPortRelations rel = this.busCfgData.Entities.InPort.Relations;

            // Unlike the frame and signal variants, no lookup happens here; the caller supplies
            // both ports, and they are linked symmetrically.
            rel.RelatedHILInPortOnTheSecondChannel.Add(HILPortCh2, HILPortCh1);
            rel.RelatedHILInPortOnTheSecondChannel.Add(HILPortCh1, HILPortCh2);
        }
        /*!
            * Sets the related HIL Out Port on the second channel
            */
        private void SetRelatedOutPortOnTheSecondChannel(IObjectBase HILPortCh1, IObjectBase HILPortCh2)
        {
            IBusCfgOutPortRelations rel = this.busCfgData.Entities.OutPort.Relations;

            // Out ports are paired both ways, just as in ports are above.
            rel.RelatedHILOutPortOnTheSecondChannel.Add(HILPortCh2, HILPortCh1);
            rel.RelatedHILOutPortOnTheSecondChannel.Add(HILPortCh1, HILPortCh2);
        }
        /*!
         * Removes a HIL signal instance from the FlexRay controller configuration
         */
        /// <summary>
        /// Removes a HIL signal instance from the FlexRay controller configuration and undefines all dependent HIL data.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "")]
        private void RemoveSignalInstanceFromConfiguration(IObjectBase signalInstance, IObjectBase HILPort)
        {
            // Passing false lets a frame that is left with no signals be deleted, together with
            // its now empty LPDUs.
            RemoveSignalInstanceFromConfiguration(signalInstance, HILPort, false);
        }
        /// <summary>
        /// Removes a HIL signal instance from the FlexRay controller configuration
        /// and optionally undefines all dependent HIL data.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "")]
        private void RemoveSignalInstanceFromConfiguration(IObjectBase signalInstance, IObjectBase HILPort, bool keepEmptyFrames)
        {


            // These are local aliases for the relation and data accessors used in the steps below;
            // none of them changes state.
            IBusCfgFrameRelations busCfgFrameRelations = this.busCfgData.Entities.Frame.Relations;
            IBusCfgFrameData busCfgFrameData = this.busCfgData.Entities.Frame.Data;
            IBusCfgFrame busCfg_Frame = this.busCfgData.Entities.Frame;
            IKMatrixFrameRelations kMatrixFrameRelations = this.kMatrixData.Entities.Frame.Relations;
            IKMatrixFrameData kMatrixFrameData = this.kMatrixData.Entities.Frame.Data;
            IKMatrixFrame kMatrixFrameEntity = this.kMatrixData.Entities.Frame;
            IBusCfgAbstractPortRelations busCfgAbstractPortRelations = this.busCfgData.Entities.AbstractPort.Relations;
            IBusCfgInPortRelations busCfgInPortRelations = this.busCfgData.Entities.InPort.Relations;
            IBusCfgOutPortRelations busCfgOutPortRelations = this.busCfgData.Entities.OutPort.Relations;
            IBusCfgOutPortData busCfgOutPortData = this.busCfgData.Entities.OutPort.Data;
            IBusCfgLPDURelations busCfgLPDURelations = this.busCfgData.Entities.LPDU.Relations;
            IBusCfgLPDUData busCfgLPDUData = this.busCfgData.Entities.LPDU.Data;
            IBusCfgLPDU busCfgLPDUEntity = this.busCfgData.Entities.LPDU;
            IBusCfgSignalInstanceRelations busCfgSignalInstanceRelations = this.busCfgData.Entities.SignalInstance.Relations;
            IBusCfgSignalRelations busCfgSignalRelations = this.busCfgData.Entities.Signal.Relations;

            // First() throws if the signal instance has no parent frame or signal, so both
            // relations must exist on entry.
            var hilFrame = busCfgSignalInstanceRelations.IsChildOfBusCfgFrame.Children(signalInstance).First();
            var hilSignal = busCfgSignalInstanceRelations.IsChildOfBusCfgSignal.Children(signalInstance).First();


            // This can be true only when keepEmptyFrames is set. With false it is always false,
            // and the port is then deleted in the branch below rather than just detached.
            var hilFrameContainsOnlyOneSignal = keepEmptyFrames && busCfgFrameRelations.IsParentOfBusCfgSignalInstance.Children(hilFrame).Count() == 1;

            // The LPDUs are copied before the frame can be deleted, because afterwards they can no
            // longer be reached through the frame. The later cleanup loops and
            // RemoveObsoleteHilLPdus work from this snapshot.
            var hilLPDUsCopy = new List<IObjectBase>();
            foreach (var hilLPDU in busCfgFrameRelations.IsChildOfBusCfgLPDU.Children(hilFrame))
            {
                hilLPDUsCopy.Add(hilLPDU);
            }

            // if existing remove signal instance from that task:
            IObjectBase hilTask;

            // The port's first communication task is used, or null if it belongs to none.
            if (busCfgAbstractPortRelations.IsChildOfBusCfgCommunicationTask.Children(HILPort).Any())
            {
                hilTask = busCfgAbstractPortRelations.IsChildOfBusCfgCommunicationTask.Children(HILPort).First();
            }
            else
            {
                hilTask = null;
            }
            if (hilTask != null)
            {

                // RemoveSignalFromTask is called with ids rather than objects.
                RemoveSignalFromTask(IdAccessor.GetValue(hilTask), IdAccessor.GetValue(signalInstance), IdAccessor.GetValue(HILPort));

                // If the port is still in the task after the signal is removed, the port is still
                // in use. The method then returns before any port, instance, frame or LPDU
                // cleanup.
                if (busCfgAbstractPortRelations.IsChildOfBusCfgCommunicationTask.Children(HILPort).Contains(hilTask))
                {
                    return;
                }
            }

            // The port is handled only if it still exists, since the task removal above may
            // already have changed the configuration.
            if (busCfgData.Entities.AbstractPort.ContainsEntity(IdAccessor.GetValue(HILPort)))
            {
                // When an empty frame is to be kept and this is its last signal, only the link
                // between the port and the signal instance is removed; the port itself survives.
                if (hilFrameContainsOnlyOneSignal)
                {
                    busCfgAbstractPortRelations.IsParentOfBusCfgSignalInstance.Remove(signalInstance, HILPort);
                }
                else
                {
                    EFrameDirection frameDirection;
                    // An in-port means RX; anything else is treated as TX. The second-channel link
                    // is dropped before the port is deleted.
                    if (busCfgData.Entities.InPort.CanHandleEntity(HILPort))
                    {
                        RemoveRelatedElementOnTheSecondChannel(HILPort, busCfgInPortRelations.RelatedHILInPortOnTheSecondChannel);
                        frameDirection = EFrameDirection.RX;
                    }
                    else
                    {
                        RemoveRelatedElementOnTheSecondChannel(HILPort, busCfgOutPortRelations.RelatedHILOutPortOnTheSecondChannel);
                        frameDirection = EFrameDirection.TX;
                    }
                    // For out ports, the separate HIL port membership for the port's ECU is
                    // undefined, but only if a membership exists for that ECU id.
                    if (busCfgData.Entities.OutPort.CanHandleEntity(HILPort))
                    {
                        var ecuId = busCfgOutPortData.ECUId.GetValue(HILPort);
                        var membership = ((MembershipHandler)((FlexRayConfigurationManager)m_ConfigurationManager).GetCCMembershipHandler()).GetMembership(ecuId);

                        if (membership != null)
                        {
                            ((FlexRayConfigurationManager)m_ConfigurationManager).GetCCMembershipHandler().UndefineSeparateHilPortMembership(HILPort, membership);
                        }
                    }
                    busCfgData.Entities.AbstractPort.Delete(HILPort);

                    // After the port is deleted, if the frame has no remaining port of the same
                    // direction, raw-data generation for that direction is set to true.
                    if (frameDirection == EFrameDirection.RX)
                    {
                        if (!busCfgFrameRelations.IsChildOfBusCfgInPort.Children(hilFrame).Any())
                        {
                            busCfgFrameData.RXRawDataSLGeneration.SetValue(hilFrame, true);
                        }
                    }
                    else
                    {
                        if (!busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(hilFrame).Any())
                        {
                            busCfgFrameData.TXRawDataSLGeneration.SetValue(hilFrame, true);
                        }
                    }
                }
            }

            // The signal instance is deleted only when no in-port or out-port still owns it and it
            // has not already been removed. Its second-channel link is dropped first.
            if (!busCfgSignalInstanceRelations.IsChildOfBusCfgInPort.Children(signalInstance).Any()
                && !busCfgSignalInstanceRelations.IsChildOfBusCfgOutPort.Children(signalInstance).Any()
                && busCfgData.Entities.SignalInstance.ContainsEntity(IdAccessor.GetValue(signalInstance)))
            {
                RemoveRelatedElementOnTheSecondChannel(signalInstance, busCfgSignalInstanceRelations.RelatedHILSignalInstanceOnTheSecondChannel);
                busCfgData.Entities.SignalInstance.Delete(signalInstance);
            }

            if (busCfgData.Entities.OutPort.CanHandleEntity(HILPort))
            {
                // First() throws if the HIL frame has no ECU frame reference. The default switch
                // code is reset only while the frame still has an out-port.
                var ecuFrameRef = busCfgFrameRelations.ECUFrameRef.Children(hilFrame).First();
                if (busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(hilFrame).Any())
                {
                    SetDefaultSwitchCode(busCfgData.Entities.Frame.GetEntity(IdAccessor.GetValue(hilFrame)), ecuFrameRef, this.kMatrixData);
                }

                // For a K-matrix frame with multiplexers, the initial transmission-mode parameters
                // of the HIL frame are reset.
                if (kMatrixFrameRelations.IsParentOfKMatrixFrameMultiplexer.Children(ecuFrameRef).Any())
                {
                    SetInitialTransmissionModeParameters(hilFrame, false, null, this.kMatrixData);
                }
            }

            // remove the hil Frame, only if it is empty
            if (!busCfgFrameRelations.IsParentOfBusCfgSignalInstance.Children(hilFrame).Any() && !keepEmptyFrames)
            {
                // The existence check guards against a frame that is already gone. Task directions
                // and WCET are updated before the frame is deleted, while the task relation can
                // still be read.
                if (this.busCfgData.Entities.Frame.ContainsEntity(this.IdAccessor.GetValue(hilFrame)))
                {
                    RemoveRelatedElementOnTheSecondChannel(hilFrame, busCfgFrameRelations.RelatedHILFrameOnTheSecondChannel);
                    // update HIL frame connections
                    foreach (var lp in busCfgFrameRelations.IsChildOfBusCfgCommunicationTask.Children(hilFrame))
                    {
                        UpdateHILFrameDirection(lp, hilFrame);
                        RecalculateWCET(IdAccessor.GetValue(lp));
                    }

                    // remove the Hil Frame if the frame has no more signals
                    bool additionalCrcDefinitionRemoved = busCfgFrameData.RXCRCAlgorithmId.GetValue(hilFrame) != null || busCfgFrameData.TXCRCAlgorithmId.GetValue(hilFrame) != null;
                    // The CRC flag is read before Delete, since the frame's values are gone
                    // afterwards. The CRC algorithm list is rebuilt only if the frame had an RX or
                    // TX algorithm.
                    busCfg_Frame.Delete(hilFrame);
                    if (additionalCrcDefinitionRemoved)
                    {
                        CRCHelper.RebuildCRCAlgorithmList((FlexRayConfigurationManager)m_ConfigurationManager);
                    }
                }
                // Each LPDU from the snapshot is checked. One left with no frames loses its
                // cross-channel link, its partner's common TX buffer mode is reset, the WCET of
                // its tasks is recalculated, and then it is deleted. One that still has frames
                // only gets its tasks' WCET recalculated.
                foreach (var hilLPDU in hilLPDUsCopy)
                {


                    var hilFrameOfHilLPDU = busCfgLPDURelations.IsParentOfBusCfgFrame.Children(hilLPDU);
                    if (!hilFrameOfHilLPDU.Any())
                    {
                        // clean up LPDU Bufferwidth
                        var relatedLPDU = RemoveRelatedElementOnTheSecondChannel(hilLPDU,
                                busCfgLPDURelations.RelatedHILLPDUOnTheSecondChannel);
                        if (relatedLPDU != null)
                        {
                            ResetLPDUCommonTXBufferMode(relatedLPDU);
                        }
                        foreach (var task in busCfgLPDURelations.IsChildOfBusCfgCommunicationTask.Children(hilLPDU))
                        {
                            RecalculateWCET(IdAccessor.GetValue(task));
                        }
                        busCfgData.Entities.LPDU.Delete(hilLPDU);
                    }
                    else
                    {
                        foreach (var task in busCfgLPDURelations.IsChildOfBusCfgCommunicationTask.Children(hilLPDU))
                        {
                            RecalculateWCET(IdAccessor.GetValue(task));
                        }
                    }

                }
            }
            else
            {
                // The frame is kept because it still has signals or keepEmptyFrames is set, so
                // only the WCET of its tasks needs recalculating.
                foreach (var task in busCfgFrameRelations.IsChildOfBusCfgCommunicationTask.Children(hilFrame))
                {
                    RecalculateWCET(IdAccessor.GetValue(task));
                }
            }


            // With a soft cast, a configuration manager of another type skips the obsolete-LPDU
            // cleanup without an error.
            var configManager = m_ConfigurationManager as FlexRayConfigurationManager;
            if (configManager != null)
            {
                configManager.RemoveObsoleteHilLPdus(hilLPDUsCopy);
            }


            // The HIL signal is deleted once no signal instance refers to it any more, and its
            // second-channel link is removed first.
            if (!busCfgSignalRelations.IsParentOfBusCfgSignalInstance.Children(hilSignal).Any() && busCfgData.Entities.Signal.ContainsEntity(IdAccessor.GetValue(hilSignal)))
            {
                RemoveRelatedElementOnTheSecondChannel(hilSignal, busCfgSignalRelations.RelatedHILSignalOnTheSecondChannel);
                busCfgData.Entities.Signal.Delete(hilSignal);
            }

            foreach (var lpdu in hilLPDUsCopy)
            {
                // Only LPDUs that survived the cleanup above are checked.
                if (busCfgLPDUEntity.ContainsEntity(IdAccessor.GetValue(lpdu)))
                {
                    var lpduType = busCfgLPDUData.FlexRayKeyFrameType.GetValue(lpdu);
                    // This passes when the key frame type is null or any value other than e_Null
                    // and the LPDU has no out-port.
                    if ((lpduType != EFlexRayKeySlotType.e_Null || !lpduType.HasValue) && !busCfgLPDURelations.IsChildOfBusCfgOutPort.Children(lpdu).Any())
                    {
                        foreach (var hilFrameOfHilLPDU in busCfgLPDURelations.IsParentOfBusCfgFrame.Children(lpdu))
                        {
                            if (busCfg_Frame.ContainsEntity(IdAccessor.GetValue(hilFrameOfHilLPDU)))
                            {
                                var ecuFrameRef = busCfgFrameRelations.ECUFrameRef.Children(hilFrameOfHilLPDU).First();
                                var isSyncFrame = kMatrixFrameData.IsSyncFrame.GetValue(ecuFrameRef);
                                // Only a frame whose ECU frame is explicitly marked neither sync
                                // nor startup qualifies; a null flag skips the frame. The key
                                // frame type is set to e_Null through the parameter access for at
                                // most one frame per LPDU, because of the break.
                                if (isSyncFrame.HasValue && isSyncFrame.Value == false)
                                {
                                    var isStartupFrame = kMatrixFrameData.IsStartUpFrame.GetValue(ecuFrameRef);
                                    if (isStartupFrame.HasValue && isStartupFrame.Value == false)
                                    {
                                        ((FlexRayConfigurationManager)m_ConfigurationManager).GetParameterAccess().SetParameter<EFlexRayKeySlotType?>(hilFrameOfHilLPDU, busCfgFrameData.FlexRayKeyFrameType, EFlexRayKeySlotType.e_Null);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }


        }


        /// <summary>
        /// Only the first partner is used. Removal is keyed on (partner, element), and the partner
        /// is returned, or null if there was none. Callers such as the LPDU cleanup use the
        /// returned partner to reset its buffer mode.
        /// </summary>
        internal IObjectBase RemoveRelatedElementOnTheSecondChannel(IObjectBase HILElement, IRelationAccessor relatedRelation)
        {
            var relatedHILElement = relatedRelation.Children(HILElement).FirstOrDefault();
            if (relatedHILElement != null)
            {
                relatedRelation.Remove(relatedHILElement, HILElement);
            }
            return relatedHILElement;
        }
    }
}
