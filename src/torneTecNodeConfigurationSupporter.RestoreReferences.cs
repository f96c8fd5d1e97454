/*
 * Links bus configuration entities to their counterparts in the K-matrix data by matching the ids
 * stored on each bus configuration object. Frames and their default transmission mode timings are
 * linked first, then signal instances, signals, input and output ports with their owning ECUs, and
 * finally LPDUs. UpdateHILLPDUsAfterOldProjectLoad runs between the port and LPDU passes. The
 * first reference that cannot be resolved stops the whole restore: unless silent mode is on, an
 * error message goes through m_SendMessage, and then an EntityDoesNotExistException carrying the
 * missing id is thrown. Helper methods pair an LPDU or signal on one FlexRay channel with its twin
 * on the other channel, adding the relation in both directions.
 */
using System;
using System.Linq;
using System.Text;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using TorneTec.Hbc.Data;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended, IdSPACENodeConfigurationSupporter
    {

        #region Extended Interface

        #region IdSPACENodeConfigurationSupporterExtended Members

        /// <summary>
        /// Runs the passes in a fixed order and adds a relation for each resolved entity. Relations
        /// added before a failure are not removed, so a thrown exception can leave the data partly
        /// linked. silentMode only suppresses the message; the exception is thrown either way.
        /// ignoreShortNameDifferences skips the short-name comparison for frames, signals and
        /// LPDUs. ignoreTranmissionMode skips the default transmission mode timing pass.
        /// </summary>
        public void RestoreReferencesBetweenDataStructures(bool silentMode, bool ignoreShortNameDifferences, bool ignoreTranmissionMode)
        {
            // Set when an id is missing or a short name differs. Every check that sees it set
            // throws at once, so it never carries over into a later iteration.
            bool FoundAllReferences = false;
            IBusCfgFrameData bcfrD = busCfgData.Entities.Frame.Data;
            IBusCfgFrameRelations bcfr = busCfgData.Entities.Frame.Relations;
            IKMatrixFrameData kmfrD = kMatrixData.Entities.Frame.Data;
            
            // Restore the FrameRef relations
            foreach (IObjectBase busCfgFrame in busCfgData.Entities.Frame.TopNodes)
            {
                // The ECU frame id stored on the bus configuration frame is the key used to look
                // up the K-matrix frame.
                string id = bcfrD.ECUFrameId.GetValue(busCfgFrame);
                string name = bcfrD.ShortName.GetValue(busCfgFrame);
                IObjectBase kmFrame;
                if (!kMatrixData.Entities.Frame.ContainsEntity(id))
                {
                    FoundAllReferences = true; // This will result later in a exception
                }
                else
                {
                    kmFrame = kMatrixData.Entities.Frame.GetEntity(id);
                    string KMatrixName = kmfrD.ShortName.GetValue(kmFrame);
                    // Example: the bus configuration name is "FrA", the K-matrix name is "FrA_1",
                    // and differences are not ignored. The flag is set and no FrameRef is added.
                    // The comparison is ordinal and case-sensitive.
                    if (!name.Equals(KMatrixName) && !ignoreShortNameDifferences) // we have to check names for Frames
                    {
                        FoundAllReferences = true; // This will result later in a exception
                    }
                    else
                    {
                        // Records the K-matrix frame as the frame this bus configuration frame
                        // refers to.
                        bcfr.ECUFrameRef.Add(kmFrame, busCfgFrame);
                    }
                }
                if (FoundAllReferences) // not found, we have to show an error message
                {
                    if (!silentMode)
                    {
                        // Separates an id that exists in the K-matrix under another element type
                        // from one that does not exist at all. On a name mismatch the frame does
                        // exist, so the second message is chosen.
                        if (kMatrixData.Entities.Element.ContainsEntity(id) && !kMatrixData.Entities.Frame.ContainsEntity(id))
                        {
                            m_SendMessage(MessageIDList.CMID905FrameExistsAsKMatrixElementButNotFrame, MessagePriority.Error, this, name);
                        }
                        else
                        {
                            m_SendMessage(MessageIDList.CMID900CoudNotFindFrame, MessagePriority.Error, this, name);
                        }
                    }
                    // The exception carries the id, while the message carries the short name.
                    throw new EntityDoesNotExistException(id);
                }
                if (!ignoreTranmissionMode)
                {
                    string tmId = bcfrD.DefaultTransmissionModeTimingId.GetValue(busCfgFrame);
                    // A null timing id means the frame has no default transmission mode timing,
                    // and nothing is linked.
                    if (tmId != null)
                    {
                        if (!kMatrixData.Entities.TransmissionModeTiming.ContainsEntity(tmId))
                        {
                            if (!silentMode)
                            {
                                // The same diagnosis as for frames: the message depends on whether
                                // the timing id exists as some other K-matrix element.
                                if (kMatrixData.Entities.Element.ContainsEntity(tmId) && !kMatrixData.Entities.TransmissionModeTiming.ContainsEntity(tmId))
                                {
                                    m_SendMessage(MessageIDList.CMID955DefaultTransmissionModeTimingExistsAsKMatrixElementButNot, MessagePriority.Error, this, name);
                                }
                                else
                                {
                                    m_SendMessage(MessageIDList.CMID956CoudNotFindDefaultTransmissionModeTiming, MessagePriority.Error, this, name);
                                }
                            }
                            throw new EntityDoesNotExistException(tmId);
                        }
                        IObjectBase freTiming = kMatrixData.Entities.TransmissionModeTiming.GetEntity(tmId);
                        // This link is added only after the timing id is confirmed to exist, so
                        // GetEntity is never called with an unknown id.
                        bcfr.DefaultTransmissionModeTiming.Add(freTiming, busCfgFrame);
                    }
                }

            }
            // Restore the SignalInstanceRef relations
            IBusCfgSignalInstanceData bcsiD = busCfgData.Entities.SignalInstance.Data;
            IBusCfgSignalInstanceRelations bcsir = busCfgData.Entities.SignalInstance.Relations;
            IBusCfgSignalData bcsD = busCfgData.Entities.Signal.Data;
            foreach (IObjectBase busCfgSignalInstance in busCfgData.Entities.SignalInstance.TopNodes)
            {
                // Signal instances are matched by id only. No short-name check is made here, so
                // ignoreShortNameDifferences does not affect this pass.
                string id = bcsiD.ECUSignalInstanceId.GetValue(busCfgSignalInstance);
                if (!kMatrixData.Entities.SignalInstance.ContainsEntity(id))
                {
                    if(!silentMode)
                    {
                        // The message names the owning bus configuration signal, not the instance.
                        // This relies on the instance having at least one parent signal, because
                        // First throws on an empty sequence. The lookup happens only when messages
                        // are shown.
                        IObjectBase sig = bcsir.IsChildOfBusCfgSignal.Children(busCfgSignalInstance).First();
                        if (kMatrixData.Entities.Element.ContainsEntity(id))
                        {
                            m_SendMessage(MessageIDList.CMID907SignalExistsAsKMatrixElementButNotSignal, MessagePriority.Error, this, bcsD.ShortName.GetValue(sig));
                        }
                        else
                        {
                            m_SendMessage(MessageIDList.CMID902SignalInstanceCoudNotFindSignal, MessagePriority.Error, this, bcsD.ShortName.GetValue(sig));
                        }
                    }
                    throw new EntityDoesNotExistException(id);
                }
                IObjectBase kmSignalInstance = kMatrixData.Entities.SignalInstance.GetEntity(id);
                // Reached only when the id exists in the K-matrix signal instances.
                bcsir.ECUSignalInstanceRef.Add(kmSignalInstance, busCfgSignalInstance);
            }

            // Restore the ECUSignalRef relations
            IBusCfgSignalRelations bcsr = busCfgData.Entities.Signal.Relations;
            IKMatrixSignalData kmsD = kMatrixData.Entities.Signal.Data;
            IKMatrixSignalRelations kmsr = kMatrixData.Entities.Signal.Relations;
            foreach (IObjectBase busCfgSignal in busCfgData.Entities.Signal.TopNodes)
            {
                // This mirrors the frame pass: a lookup by id, an optional short-name check, and a
                // diagnosis that uses the element lookup.
                string id = bcsD.ECUSignalId.GetValue(busCfgSignal);
                string name = bcsD.ShortName.GetValue(busCfgSignal);
                IObjectBase kmSignal;
                if (!kMatrixData.Entities.Signal.ContainsEntity(id))
                {
                    FoundAllReferences = true; // This will result later in a exception
                }
                else
                {
                    kmSignal = kMatrixData.Entities.Signal.GetEntity(id);
                    string KMatrixName = kmsD.ShortName.GetValue(kmSignal);
                    if (!name.Equals(KMatrixName) && !ignoreShortNameDifferences) // we have to check names for Signals
                    {
                        FoundAllReferences = true; // This will result later in a exception
                    }
                    else
                    {
                        // The link is added only when the names match or differences are ignored.
                        bcsr.ECUSignalRef.Add(kmSignal, busCfgSignal);
                    }
                }
                if (FoundAllReferences) // not found, we have to show an error message
                {
                    if (!silentMode)
                    {
                        if (kMatrixData.Entities.Element.ContainsEntity(id) && !kMatrixData.Entities.Signal.ContainsEntity(id))
                        {
                            m_SendMessage(MessageIDList.CMID906SignalExistsAsKMatrixElementButNotSignal, MessagePriority.Error, this, name);
                        }
                        else
                        {
                            m_SendMessage(MessageIDList.CMID901CoudNotFindSignal, MessagePriority.Error, this, name);
                        }
                    }
                    throw new EntityDoesNotExistException(id);
                }
            }
            // Restore the ECURef relations
            IBusCfgAbstractPortData bcpD = busCfgData.Entities.AbstractPort.Data;
            IBusCfgAbstractPortRelations bcpr = busCfgData.Entities.AbstractPort.Relations;
            IBusCfgAbstractPortRelations bcpr2 = busCfgData.Entities.AbstractPort.Relations;
            // An input port is accepted when its id is known as either a K-matrix input port or
            // output port. The entity is then fetched through the abstract port collection.
            foreach (IObjectBase busCfgPort in busCfgData.Entities.InPort.TopNodes)
            {
                string id = bcpD.ECUPortId.GetValue(busCfgPort);
                if (!kMatrixData.Entities.InPort.ContainsEntity(id) && !kMatrixData.Entities.OutPort.ContainsEntity(id))
                {
                    if (!silentMode)
                    {
                        if (kMatrixData.Entities.Element.ContainsEntity(id))
                        {
                            m_SendMessage(MessageIDList.CMID910PortExistsAsKMatrixElementButNotPort, MessagePriority.Error, this, null);
                        }
                        else
                        {
                            m_SendMessage(MessageIDList.CMID904CoudNotFindPort, MessagePriority.Error, this, id);
                        }
                    }
                    throw new EntityDoesNotExistException(id);
                }
                IObjectBase kmport = kMatrixData.Entities.AbstractPort.GetEntity(id);
                // Links the K-matrix port before the ECU check. An unknown ECU therefore still
                // throws after this port relation has been added.
                bcpr2.IsParentOfKMatrixAbstractPort.Add(kmport, busCfgPort);
                // The port's ECU id must name a K-matrix ECU. Otherwise this pass fails with that
                // ECU id.
                string ecuId = bcpD.ECUId.GetValue(busCfgPort);
                if (!kMatrixData.Entities.ECU.ContainsEntity(ecuId))
                {
                    if (!silentMode)
                    {
                        if (kMatrixData.Entities.Element.ContainsEntity(ecuId))
                        {
                            m_SendMessage(MessageIDList.CMID908ECUExistsAsKMatrixElementButNotECU, MessagePriority.Error, this, null);
                        }
                        else
                        {
                            m_SendMessage(MessageIDList.CMID903CoudNotFindECU, MessagePriority.Error, this, ecuId);
                        }
                    }
                    throw new EntityDoesNotExistException(ecuId);
                }
                IObjectBase ecu = kMatrixData.Entities.ECU.GetEntity(ecuId);
                bcpr.ECURef.Add(ecu, busCfgPort);
            }
            
            // Output ports are stricter than input ports: the id must be a K-matrix output port.
            foreach (IObjectBase busCfgPort in busCfgData.Entities.OutPort.TopNodes)
            {
                string id = bcpD.ECUPortId.GetValue(busCfgPort);
                if (!kMatrixData.Entities.OutPort.ContainsEntity(id))
                {
                    if (!silentMode)
                    {
                        if (kMatrixData.Entities.Element.ContainsEntity(id))
                        {
                            m_SendMessage(MessageIDList.CMID910PortExistsAsKMatrixElementButNotPort, MessagePriority.Error, this, null);
                        }
                        else
                        {
                            m_SendMessage(MessageIDList.CMID904CoudNotFindPort, MessagePriority.Error, this, id);
                        }
                    }
                    throw new EntityDoesNotExistException(id);
                }
                IObjectBase kmport = kMatrixData.Entities.OutPort.GetEntity(id);
                bcpr2.IsParentOfKMatrixAbstractPort.Add(kmport, busCfgPort);
                string ecuId = bcpD.ECUId.GetValue(busCfgPort);
                if (!kMatrixData.Entities.ECU.ContainsEntity(ecuId))
                {
                    if (!silentMode)
                    {
                        if (kMatrixData.Entities.Element.ContainsEntity(ecuId))
                        {
                            m_SendMessage(MessageIDList.CMID908ECUExistsAsKMatrixElementButNotECU, MessagePriority.Error, this, null);
                        }
                        else
                        {
                            m_SendMessage(MessageIDList.CMID903CoudNotFindECU, MessagePriority.Error, this, ecuId);
                        }
                    }
                    throw new EntityDoesNotExistException(ecuId);
                }
                IObjectBase ecu = kMatrixData.Entities.ECU.GetEntity(ecuId);
                bcpr.ECURef.Add(ecu, busCfgPort);
            }
            // Runs after all port relations are restored and before LPDU references are resolved.
            UpdateHILLPDUsAfterOldProjectLoad();
            // Restore the ECULPDURef relations
            IBusCfgLPDUData bclpD = busCfgData.Entities.LPDU.Data;
            IBusCfgLPDURelations bclpr = busCfgData.Entities.LPDU.Relations;
            IKMatrixLPDUData kmlpD = kMatrixData.Entities.LPDU.Data;
            // LPDUs follow the frame pattern: an id lookup, then an optional short-name check.
            foreach (IObjectBase lpdu in busCfgData.Entities.LPDU.TopNodes)
            {
                string name = bclpD.ShortName.GetValue(lpdu);
                string id = bclpD.ECULPDUId.GetValue(lpdu);
                if (!kMatrixData.Entities.LPDU.ContainsEntity(id))
                {
                    FoundAllReferences = true; // This will result later in a exception
                }
                else
                {
                    IObjectBase kmLPDU = kMatrixData.Entities.LPDU.GetEntity(id);
                    // The K-matrix short name is read through the frame data accessor.
                    string KMatrixName = kmfrD.ShortName.GetValue(kmLPDU);
                    if (!name.Equals(KMatrixName) && !ignoreShortNameDifferences) // we have to check names for LPDUs
                    {
                        FoundAllReferences = true; // This will result later in a exception
                    }
                    else
                    {
                        bclpr.ECULPDURef.Add(kmLPDU, lpdu);
                    }
                }
                if (FoundAllReferences) // not found, we have to show an error message
                {
                    if (!silentMode)
                    {
                        // LPDU failures send the frame-not-found message, with no element-type
                        // diagnosis.
                        m_SendMessage(MessageIDList.CMID900CoudNotFindFrame, MessagePriority.Error, this, name);
                    }
                    throw new EntityDoesNotExistException(id);
                }

            }

        }

        /// <summary>
        /// Pairs a bus configuration LPDU with its counterpart on the other FlexRay channel.
        /// Example: ChannelPostfix "A" gives neededPostfix "B", and that postfix is applied to
        /// ECULPDUId through AppendChannelPrefix using StringBld. If the resulting id exists, the
        /// relation is stored in both directions. If no such LPDU exists, nothing is added.
        /// </summary>
        public void SetRelatedLPDUOnTheSecondChannel(string ECULPDUId, StringBuilder StringBld, string ChannelPostfix, IObjectBase HILLPDU)
        {
            IBusCfgLPDURelations bclpr = busCfgData.Entities.LPDU.Relations;
            string ID = ECULPDUId;
            string neededPostfix = "B";
            // Any postfix other than "B", including "A", selects "B". The comparison is
            // case-sensitive.
            if (ChannelPostfix.Equals("B"))
                neededPostfix = "A";
            ID = AppendChannelPrefix(StringBld,neededPostfix, ID);
            if(busCfgData.Entities.LPDU.ContainsEntity(ID))
            {
                IObjectBase ecuLPDUOnTheSecondChannel = busCfgData.Entities.LPDU.GetEntity(ID);
                // Two Add calls make the relation navigable from either LPDU.
                bclpr.RelatedHILLPDUOnTheSecondChannel.Add(ecuLPDUOnTheSecondChannel, HILLPDU);
                bclpr.RelatedHILLPDUOnTheSecondChannel.Add(HILLPDU, ecuLPDUOnTheSecondChannel);
            }
        }

        /// <summary>
        /// Reads the id of the K-matrix LPDU and delegates to the overload that takes a string id.
        /// </summary>
        private void SetRelatedLPDUOnTheSecondChannel(IObjectBase ECULPDU, StringBuilder StringBld, string ChannelPostfix, IObjectBase HILLPDU)
        {
            IKMatrixLPDUData kmlpD = kMatrixData.Entities.LPDU.Data;
            string ID = kmlpD.Id.GetValue(ECULPDU);

            SetRelatedLPDUOnTheSecondChannel(ID, StringBld, ChannelPostfix, HILLPDU);
        }

        /// <summary>
        /// The signal version of the channel pairing. It takes the K-matrix signal id, switches the
        /// postfix ("B" becomes "A", anything else becomes "B"), and looks up the resulting id
        /// among the bus configuration signals. If the id exists, it links that signal and
        /// HILSignal to each other.
        /// </summary>
        private void SetRelatedSignalOnTheSecondChannel(IObjectBase ECUSignal, StringBuilder StringBld, string ChannelPostfix, IObjectBase HILSignal)
        {
            IKMatrixSignalData kmsD = kMatrixData.Entities.Signal.Data;
            IBusCfgSignalRelations bcsr = busCfgData.Entities.Signal.Relations;
            IBusCfgSignalData bcsD = busCfgData.Entities.Signal.Data;
            string ID = kmsD.Id.GetValue(ECUSignal);

            string neededPostfix = "B";
            if (ChannelPostfix.Equals("B"))
                neededPostfix = "A";
            ID = AppendChannelPrefix(StringBld, neededPostfix, ID);
            if(busCfgData.Entities.Signal.ContainsEntity(ID))
            {
                IObjectBase ecuSignalOnTheSecondChannel = busCfgData.Entities.Signal.GetEntity(ID);
                // Adds the relation in both directions, so either signal can find its twin.
                bcsr.RelatedHILSignalOnTheSecondChannel.Add(HILSignal, ecuSignalOnTheSecondChannel);
                bcsr.RelatedHILSignalOnTheSecondChannel.Add(ecuSignalOnTheSecondChannel, HILSignal);
            }
        }

        /// <summary>
        /// Configures the PDU type with null passed as the third argument of the overload that
        /// takes three parameters.
        /// </summary>
        public void ConfigureFlexRayPDUType(IObjectBase ECUFrame, IObjectBase HILPDU)
        {
            ConfigureFlexRayPDUType(ECUFrame, HILPDU, null);
        }
        #endregion
        #endregion
    }
}
