/*
 * Builds the bus configuration counterpart of a K-matrix frame that an ECU port sends or receives.
 * It creates an input or output port, ties it to its ECU and channel, and creates or reuses a bus
 * configuration frame and LPDUs linked to that port. Nothing is built when the K-matrix frame has
 * entries in its IsParentOfKMatrixSignalInstance relation. On dual-channel clusters the channel
 * name is appended to frame and LPDU ids through AppendChannelPrefix, which shares one
 * StringBuilder with the SetRelated helpers. After the wiring, monitored ports may update the ECU
 * membership, and a key-slot output frame may be reported and passed to RemoveFrameFromSimulation.
 * ResetLPDUCommonTXBufferMode separately writes an LPDU's common TX buffer mode as false and
 * clears its settable flag.
 */
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// This class provides all necessary methods and variables to access FlexRay HIL API Configuration
    /// Settings created from the DAS.
    /// This class is used when the FlexRay HIL API Configuration is created without an FRTabSheet
    /// Therefore this class implements all FlexRay HIL API Configuration specific settings that are
    /// related to the FRTabsheet as predefined values.
    /// </summary>
    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
    {
        /// <summary>
        /// This method assigns the given frame (identified by its Id and the id of the ECU port) to the configuration
        /// </summary>
        /// <param name="nodeId">The given abstract ECU Id</param>
        /// <param name="frameId">The given frame Id</param>
        /// <param name="ECUPortId">The given port Id</param>
        /// <param name="IsSimulated">true if the given frame is simulated; otherwise false</param>
        private void AssignFrameToConfiguration(string nodeId, string frameId, string ECUPortId, bool IsSimulated)
        {
            // Short aliases for the data and relation accessors of the source K-matrix model
            // (kMatrixData) and the target bus configuration model (busCfgData), used throughout
            // the method.
            var kMatPortRelations = kMatrixData.Entities.AbstractPort.Relations;
            var kMatPortData = kMatrixData.Entities.AbstractPort.Data;
            var kMatFrameRelations = kMatrixData.Entities.Frame.Relations;
            var busCfgPortData = busCfgData.Entities.AbstractPort.Data;
            var busCfgPortRelations = busCfgData.Entities.AbstractPort.Relations;
            var busCfgInPortRelations = busCfgData.Entities.InPort.Relations;
            var busCfgInPortData = busCfgData.Entities.InPort.Data;
            var busCfgOutPortRelations = busCfgData.Entities.OutPort.Relations;
            var busCfgOutPortData = busCfgData.Entities.OutPort.Data;
            var busCfgChannRelations = busCfgData.Entities.Channel.Relations;
            var busCfgChannData = busCfgData.Entities.Channel.Data;
            var busCfgECURelations = busCfgData.Entities.ECU.Relations;
            var busCfgFrameRelations = busCfgData.Entities.Frame.Relations;
            var busCfgFrameData = busCfgData.Entities.Frame.Data;
            var kMatFrameData = kMatrixData.Entities.Frame.Data;
            var kMatLPDURelations = kMatrixData.Entities.LPDU.Relations;
            var kMatLPDUData = kMatrixData.Entities.LPDU.Data;
            var busCfgLPDURelations = busCfgData.Entities.LPDU.Relations;
            var busCfgLPDUData = busCfgData.Entities.LPDU.Data;
            var busCfgECUMembershipData = busCfgData.Entities.ECUMembership.Data;
            var kMatrixChannelData = kMatrixData.Entities.Channel.Data;
            IObjectBase ECUPort;
            IObjectBase Frame;
            IObjectBase HILPort;
            IObjectBase HILFrame;
            IObjectBase HILLPDU;
            // Collects the bus configuration LPDUs for a newly created frame; after the first LPDU
            // loop they are attached to that frame, and the first entry goes to
            // ConfigureGenerateCommitAPIFunctionParameter.
            IList<IObjectBase> kMatrixLPDUCollection = new List<IObjectBase>();
            string Id;
            string LPDUId;
            // Filled only on dual-channel clusters; while it keeps this initial value,
            // AppendChannelPrefix returns ids unchanged, so the LPDU ids below can pass through it
            // unconditionally.
            string ChannelPostfix = "";
            // One builder reused for every id built in this call; AppendChannelPrefix clears it
            // before each use, so earlier ids never leak into later ones.
            StringBuilder StringBld = new StringBuilder();

            Frame = kMatrixData.Entities.Frame.GetEntity(frameId);
            ECUPort = kMatrixData.Entities.AbstractPort.GetEntity(ECUPortId);
            // The ECU port's channel is the first child of IsChildOfKMatrixChannel; First() throws
            // if the port has no channel, so every port handled here must belong to one.
            var channel = kMatPortRelations.IsChildOfKMatrixChannel.Children(ECUPort).First();
            // The bus configuration channel is looked up by the K-matrix channel's id, so it must
            // already exist in busCfgData under that same id.
            var HILChannel = busCfgData.Entities.Channel.GetEntity(kMatrixChannelData.Id.GetValue(channel));

            // All work below runs only when this relation yields no children for the frame;
            // otherwise the method returns without changes.
            if (!kMatFrameRelations.IsParentOfKMatrixSignalInstance.Children(Frame).Any())
            {
                // An input port results for a K-matrix input port or for any monitored frame; only
                // a simulated frame on a non-input ECU port becomes an output port. Example: an
                // output ECU port with IsSimulated false still gets an InPort.
                if (kMatrixData.Entities.InPort.CanHandleEntity(ECUPort) || !IsSimulated)
                {
                    // create Bus.Cfg Input Port
                    HILPort = busCfgData.Entities.InPort.Generate(Guid.NewGuid().ToString());
                    // Setting IO-Block-Generation property
                    busCfgInPortData.SLBlockGeneration.SetSettable(HILPort, true);
                    // Input ports make IO block generation settable but default it to false,
                    // unlike output ports below.
                    busCfgInPortData.SLBlockGeneration.SetValue(HILPort, false);

                    busCfgInPortData.ReadStatusPort.SetSettable(HILPort, true);
                    // The read status port option is likewise made settable and defaulted to
                    // false; only input ports get it.
                    busCfgInPortData.ReadStatusPort.SetValue(HILPort, false);

                    busCfgPortRelations.IsParentOfKMatrixAbstractPort.Add(ECUPort, HILPort);
                }
                else
                {
                    // create Bus.Cfg Output Port
                    HILPort = busCfgData.Entities.OutPort.Generate(Guid.NewGuid().ToString());
                    // Setting IO-Block-Generation property
                    busCfgOutPortData.SLBlockGeneration.SetSettable(HILPort, true);
                    // Output ports default IO block generation to true.
                    busCfgOutPortData.SLBlockGeneration.SetValue(HILPort, true);

                    busCfgPortRelations.IsParentOfKMatrixAbstractPort.Add(ECUPort, HILPort);
                }

                // The port records the K-matrix ECU port id and the id of the K-matrix ECU that
                // owns it.
                busCfgPortData.ECUPortId.SetValue(HILPort, kMatPortData.Id.GetValue(ECUPort));
                busCfgPortData.ECUId.SetValue(HILPort, IdAccessor.GetValue(kMatPortRelations.IsChildOfKMatrixECU.Children(ECUPort).First()));

                // ECURef links the owning K-matrix ECU to the new port; as with the channel,
                // First() requires the ECU port to have an ECU.
                busCfgPortRelations.ECURef.Add(kMatPortRelations.IsChildOfKMatrixECU.Children(ECUPort).First(), HILPort);

                // IsSimulated and IsMonitored are always written as opposites for the port.
                busCfgPortData.IsSimulated.SetValue(HILPort, IsSimulated);
                busCfgPortData.IsMonitored.SetValue(HILPort, !IsSimulated);

                // The port is placed under the bus configuration ECU named by nodeId and under
                // HILChannel.
                busCfgECURelations.IsParentOfBusCfgAbstractPort.Add(HILPort, busCfgData.Entities.ECU.GetEntity(nodeId));

                busCfgChannRelations.IsParentOfBusCfgAbstractPort.Add(HILPort, HILChannel);

                // The bus configuration frame id starts as the K-matrix frame id.
                Id = IdAccessor.GetValue(Frame);

                if (IsDualChannelCluster)
                {
                    // find related channel (A or B?)
                    ChannelPostfix = busCfgChannData.FlexRayChannelName.GetValue(HILChannel).ToString();

                    // Example: frame id Frm1 on a channel whose name text is ChA becomes Frm1ChA,
                    // so the two channel copies of one frame get distinct ids.
                    Id = AppendChannelPrefix(StringBld, ChannelPostfix, Id);
                }
                // Only the first port to reach this id creates the frame; later calls for the same
                // frame and channel reuse it further down.
                if (!busCfgData.Entities.Frame.ContainsEntity(Id))
                {
                    var FrameKeySlotType = EFlexRayKeySlotType.Unspecified;
                    bool IsKeyslotFrame = false;

                    // Key-slot detection: scans every frame on this ECU's bus configuration output
                    // ports and compares slot ids as strings with the current K-matrix frame.
                    foreach (var Port in busCfgECURelations.IsParentOfBusCfgOutPort.Children(busCfgData.Entities.ECU.GetEntity(nodeId)))
                    {
                        foreach (var PortFrames in busCfgOutPortRelations.IsParentOfBusCfgFrame.Children(Port))
                        {
                            // Takes the first K-matrix frame referenced by the bus configuration
                            // frame; First() throws if a frame on an output port lacks
                            // ECUFrameRef.
                            var ECUFRame = busCfgFrameRelations.ECUFrameRef.Children(PortFrames).First();

                            var SlotID = kMatFrameData.SlotId.GetValue(Frame);
                            if (SlotID.ToString().CompareTo(kMatFrameData.SlotId.GetValue(ECUFRame).ToString())==0)
                            {
                                IsKeyslotFrame = true;
                                FrameKeySlotType = busCfgFrameData.FlexRayKeyFrameType.GetValue(PortFrames).Value;
                                // break leaves only the inner loop, so the remaining ports are
                                // still scanned and a later match overwrites FrameKeySlotType.
                                break;
                            }
                        }
                    }
                    // create Bus.Cfg Frame
                    HILFrame = busCfgData.Entities.Frame.Generate(Id);
                    busCfgFrameData.ShortName.SetValue(HILFrame, kMatFrameData.ShortName.GetValue(Frame));
                    // The frame keeps the K-matrix frame id without the channel suffix, so both
                    // channel copies point back to the same source frame.
                    busCfgFrameData.ECUFrameId.SetValue(HILFrame, kMatFrameData.Id.GetValue(Frame));
                    // Bus.Cfg Frame can be associated with several KMatrix frames (1:n)
                    busCfgFrameRelations.ECUFrameRef.Add(Frame, HILFrame);

                    if (IsDualChannelCluster)
                    {
                        // Links this frame to its counterpart on the other channel, using the same
                        // builder and postfix.
                        SetRelatedFrameOnTheSecondChannel(Frame, StringBld, ChannelPostfix, HILFrame);
                    }


                    // A key-slot frame copies the key frame type found on the matching output
                    // frame; other frames get their PDU type from ConfigureFlexRayPDUType.
                    if (IsKeyslotFrame)
                    {
                        busCfgFrameData.FlexRayKeyFrameType.SetValue(HILFrame, FrameKeySlotType);
                    }
                    else
                    {
                        ConfigureFlexRayPDUType(Frame, HILFrame);
                    }

                    // find LPDU; add it to the Cfg-Frame
                    foreach (var Frame_LPdu in kMatFrameRelations.IsChildOfKMatrixLPDU.Children(Frame))
                    {
                        // Only LPDUs whose K-matrix input or output port is this ECU port are
                        // taken over.
                        if (kMatLPDURelations.IsChildOfKMatrixInPort.Children(Frame_LPdu).Contains(ECUPort) ||
                            kMatLPDURelations.IsChildOfKMatrixOutPort.Children(Frame_LPdu).Contains(ECUPort))
                        {
                            LPDUId = kMatLPDUData.Id.GetValue(Frame_LPdu);
                            LPDUId = AppendChannelPrefix(StringBld, ChannelPostfix, LPDUId);
                            // Existing LPDUs are reused rather than regenerated; both branches add
                            // the LPDU to the collection.
                            if (!busCfgData.Entities.LPDU.ContainsEntity(LPDUId))
                            {
                                // create Bus.Cfg LPDU
                                HILLPDU = busCfgData.Entities.LPDU.Generate(LPDUId);
                                busCfgLPDUData.ShortName.SetValue(HILLPDU, kMatLPDUData.ShortName.GetValue(Frame_LPdu));
                                busCfgLPDUData.ECULPDUId.SetValue(HILLPDU, kMatLPDUData.Id.GetValue(Frame_LPdu));
                                // Bus.Cfg LPDU can be associated with several KMatrix LPDUs (1:n)
                                busCfgLPDURelations.ECULPDURef.Add(Frame_LPdu, HILLPDU);

                                if (IsDualChannelCluster)
                                {
                                    SetRelatedLPDUOnTheSecondChannel(Frame_LPdu, StringBld, ChannelPostfix, HILLPDU);
                                }

                                ConfigureLPDUCommonBufferMode(Frame_LPdu, HILLPDU);

                                if (IsKeyslotFrame)
                                {
                                    // LPDUs of key-slot frames inherit the same key frame type as
                                    // their frame.
                                    busCfgLPDUData.FlexRayKeyFrameType.SetValue(HILLPDU, FrameKeySlotType);
                                }
                                else
                                {
                                    ConfigureFlexRayPDUType(Frame, HILLPDU);
                                }

                                kMatrixLPDUCollection.Add(busCfgData.Entities.LPDU.GetEntity(LPDUId));
                            }
                            else
                            {
                                kMatrixLPDUCollection.Add(busCfgData.Entities.LPDU.GetEntity(LPDUId));
                            }
                        }
                    }

                    // Attaches every collected LPDU to the new frame, after all of them exist.
                    foreach(IObjectBase Lpdu in kMatrixLPDUCollection)
                    {
                        busCfgLPDURelations.IsParentOfBusCfgFrame.Add(HILFrame, Lpdu);
                    }
                    SetInitialFrameParameters(HILFrame, HILPort, IsSimulated, 1u);
                    // First() throws if no LPDU of the frame matched this port, so a new frame
                    // needs at least one LPDU on the ECU port.
                    ConfigureGenerateCommitAPIFunctionParameter(HILFrame, kMatrixLPDUCollection.First());
                }
                else
                {
                    // The frame already exists from an earlier port or call; it is reused without
                    // reconfiguration.
                    HILFrame = busCfgData.Entities.Frame.GetEntity(Id);
                }

                // Only output ports, meaning simulated frames on non-input ECU ports, set initial
                // transmission mode, and they do so for new and reused frames alike.
                if (busCfgData.Entities.OutPort.CanHandleEntity(HILPort))
                {
                    SetInitialTransmissionModeParameters(busCfgData.Entities.Frame.GetEntity(Id), false, null, kMatrixData);
                }


                if (IsDualChannelCluster)
                {
                    // Relates this port to the frame's counterpart on the other channel via
                    // RelatedHILFrameOnTheSecondChannel.
                    SetRelatedPortOnTheSecondChannel(HILPort, HILFrame, busCfgFrameRelations.RelatedHILFrameOnTheSecondChannel);
                }

                // The frame is attached to the port on every path, new or reused.
                busCfgPortRelations.IsParentOfBusCfgFrame.Add(HILFrame, HILPort);

                // find LPDU; add it to the Cfg-Frame
                foreach (var Frame_LPdu in kMatFrameRelations.IsChildOfKMatrixLPDU.Children(Frame))
                {
                    // Same port filter as the first LPDU loop. For a new frame its LPDUs already
                    // exist here, so this loop only links them to the port; for a reused frame it
                    // can still create LPDUs.
                    if (kMatLPDURelations.IsChildOfKMatrixInPort.Children(Frame_LPdu).Contains(ECUPort) ||
                        kMatLPDURelations.IsChildOfKMatrixOutPort.Children(Frame_LPdu).Contains(ECUPort))
                    {
                        LPDUId = kMatLPDUData.Id.GetValue(Frame_LPdu);
                        LPDUId = AppendChannelPrefix(StringBld, ChannelPostfix, LPDUId);
                        if (!busCfgData.Entities.LPDU.ContainsEntity(LPDUId))
                        {
                            // create Bus.Cfg LPDU
                            HILLPDU = busCfgData.Entities.LPDU.Generate(LPDUId);
                            busCfgLPDUData.ShortName.SetValue(HILLPDU, kMatLPDUData.ShortName.GetValue(Frame_LPdu));
                            busCfgLPDUData.ECULPDUId.SetValue(HILLPDU, kMatLPDUData.Id.GetValue(Frame_LPdu));
                            // Bus.Cfg LPDU can be associated with several KMatrix LPDUs (1:n)
                            busCfgLPDURelations.ECULPDURef.Add(Frame_LPdu, HILLPDU);
                            // configure lpdu properties
                            if (IsDualChannelCluster)
                            {
                                SetRelatedLPDUOnTheSecondChannel(Frame_LPdu, StringBld, ChannelPostfix, HILLPDU);
                            }

                            ConfigureLPDUCommonBufferMode(Frame_LPdu, HILLPDU);

                            // LPDUs created in this loop always take their type from
                            // ConfigureFlexRayPDUType, even for key-slot frames.
                            ConfigureFlexRayPDUType(Frame, HILLPDU);

                            if (HILFrame == null)
                            {
                                HILFrame = busCfgData.Entities.Frame.GetEntity(Id);
                            }
                            // add LPDU to Frame
                            busCfgLPDURelations.IsParentOfBusCfgFrame.Add(HILFrame, HILLPDU);
                        }
                        else
                        {
                            // An existing LPDU is reused; it is not attached to the frame again
                            // here.
                            HILLPDU = busCfgData.Entities.LPDU.GetEntity(LPDUId);
                        }
                        // add LPDU to port
                        busCfgPortRelations.IsParentOfBusCfgLPDU.Add(HILLPDU, HILPort);
                    }
                }
                // Payload length manipulation is enabled for this frame on this port, addressed by
                // their bus configuration ids.
                SetPayloadLengthManipulationProperty(busCfgFrameData.Id.GetValue(HILFrame), busCfgPortData.Id.GetValue(HILPort), true);
                // parameter configuration for IXR
                ConfigureTRCVariablesProperty(HILPort, HILFrame, null);

                // For monitored ports, the ECU membership is read by the ECU id stored on the port
                // and may be updated.
                if (IsSimulated == false)
                {
                    var ECUId = busCfgPortData.ECUId.GetValue(HILPort);
                    var ECUMembershipData = ((FlexRayConfigurationManager)m_ConfigurationManager).GetCCMembershipHandler().GetMembership(ECUId);
                    if (ECUMembershipData != null)
                    {
                        // Comparing a bool? with false skips a null value, so the copy runs only
                        // when IsInMonitoring is explicitly false.
                        if (ParametersConfigurator.GetParameter<bool?>(ECUMembershipData, busCfgECUMembershipData.IsInMonitoring) == false)
                        {
                            var TxCCMembership = ParametersConfigurator.GetParameter<int?>(ECUMembershipData, busCfgECUMembershipData.TxCCMembership);
                            // The monitoring CC membership copies the TX CC membership; Value
                            // throws if TxCCMembership is null.
                            ParametersConfigurator.SetParameter<int?>(ECUMembershipData, busCfgECUMembershipData.MonitoringCCMembership, TxCCMembership.Value);
                        }
                    }
                }

                // The key frame type is read after all configuration, so it covers both the copied
                // key-slot type and the type set by ConfigureFlexRayPDUType.
                var FrameType = busCfgFrameData.FlexRayKeyFrameType.GetValue(HILFrame).Value;
                if (FrameType != EFlexRayKeySlotType.Unspecified)
                {
                    if (busCfgData.Entities.OutPort.CanHandleEntity(HILPort) == true)
                    {
                        var EcuId = busCfgPortData.ECUId.GetValue(HILPort);
                        var ECUMembershipData = ((FlexRayConfigurationManager)m_ConfigurationManager).GetCCMembershipHandler().GetMembership(EcuId);
                        if (ECUMembershipData != null)
                        {

                            // Only ECUs whose disable mode is to ignore the disabled state are
                            // checked further.
                            if (busCfgECUMembershipData.ECUDisableMode.GetValue(ECUMembershipData).Value == EECUDisableMode.ecuDisableModeIgnoreDisabledState)
                            {
                                var TXMember = busCfgECUMembershipData.TxCCMembership.GetValue(ECUMembershipData);
                                // A nonzero TX CC membership sends MsgCFGCheck3 with the frame's
                                // short name and calls RemoveFrameFromSimulation with the
                                // channel-suffixed frame id.
                                if (TXMember.Value != 0)
                                {
                                    m_SendMessage(MessageIDList.MsgCFGCheck3, MessagePriority.Important, this, busCfgFrameData.ShortName.GetValue(HILFrame));
                                    RemoveFrameFromSimulation(nodeId, Id, ECUPortId);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method ensures that the given LPDU will be configured using
        /// a transmit and receive buffers.
        /// </summary>
        /// <param name="HILLPDU">A LPDU object given by kMatrix transferred as an IObjectBase</param>
        internal void ResetLPDUCommonTXBufferMode(IObjectBase HILLPDU)
        {
            // Writes false first and then clears the settable flag, the reverse of the port setup,
            // which makes properties settable before writing their defaults.
            var busCfgLPDUData = busCfgData.Entities.LPDU.Data;
            busCfgLPDUData.CommonTXBufferMode.SetValue(HILLPDU, false);
            busCfgLPDUData.CommonTXBufferMode.SetSettable(HILLPDU, false);
        }

        /// <summary>
        /// This method changes the given HIL ID by appending the specified channel postfix.
        /// as a result, the modified HIL ID will be returned.
        /// </summary>
        private string AppendChannelPrefix(StringBuilder StringBld, string ChannelPostfix, string HILId)
        {
            // Clearing the shared builder first keeps text from an earlier call out of the result.
            // The postfix is appended after the id: Frm1 and ChA give Frm1ChA.
            StringBld.Length = 0;
            StringBld.Append(HILId);
            StringBld.Append(ChannelPostfix);
            HILId = StringBld.ToString();

            return HILId;
        }
    }
}
