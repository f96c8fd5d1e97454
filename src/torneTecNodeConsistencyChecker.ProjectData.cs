/*
 * Compares a bus configuration with the loaded k-matrix and returns whether they agree, reporting
 * mismatches through m_SendMessage. When the k-matrix root has no cluster, the comparison is
 * skipped and only the frame payload check at the end runs. Otherwise the network data is
 * refreshed and the XCP master node is verified. Only if that node exists does the method compare
 * cluster parameters, monitored frame contents, signal and frame references, port mappings and
 * port ownership, in that order. Along the way it also writes into the bus configuration: it
 * derives key slot frame types and their settability, resets unrepresentable coded values to 0 and
 * toggles validity port settability. Matches between the two models are found with == on
 * interface-typed entity objects, which is reference identity.
 */
using System;
using System.Linq;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.KMatrixImporter.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    internal partial class torneTecNodeConsistencyChecker : IdSPACENodeConsistencyChecker
    {
        /// <summary>
        /// Returns false when any check fails. A failure does not stop the later independent
        /// checks, so one run can report several problems. silentMode suppresses most messages and
        /// the per-port breaks that follow them. The missing-signal-instance messages in the
        /// monitored frame check are sent regardless of silentMode.
        /// </summary>
        internal bool CheckProjectDataConsistency(bool silentMode)
        {
            // The relation and data accessors for both models are fetched once here and reused by
            // every check. The SetValue and SetSettable calls further down go through these same
            // bus configuration accessors.
            IBusCfgRootRelations busCfgRootRelations = busCfgData.Entities.Root.Relations;
            IBusCfgCommunicationTaskRelations busCfgCommunicationTaskRelations = busCfgData.Entities.CommunicationTask.Relations;
            IBusCfgSignalInstanceRelations busCfgSignalInstanceRelations = busCfgData.Entities.SignalInstance.Relations;
            IBusCfgSignalInstanceData busCfgSignalInstanceData = busCfgData.Entities.SignalInstance.Data;
            IBusCfgSignalData busCfgSignalData = busCfgData.Entities.Signal.Data;
            IBusCfgClusterData busCfgClusterData = busCfgData.Entities.Cluster.Data;
            IBusCfgFrameRelations busCfgFrameRelations = busCfgData.Entities.Frame.Relations;
            IBusCfgAbstractPortRelations busCfgAbstractPortRelations = busCfgData.Entities.AbstractPort.Relations;
            IBusCfgInPortData busCfgInPortData = busCfgData.Entities.InPort.Data;
            IBusCfgOutPortRelations busCfgOutPortRelations = busCfgData.Entities.OutPort.Relations;
            IBusCfgOutPortData busCfgOutPortData = busCfgData.Entities.OutPort.Data;
            IKMatrixFrameRelations kMatrixFrameRelations = kMatrixData.Entities.Frame.Relations;
            IKMatrixSignalInstanceRelations kMatrixSignalInstanceRelations = kMatrixData.Entities.SignalInstance.Relations;
            IBusCfgFrameData busCfgFrameData = busCfgData.Entities.Frame.Data;
            IKMatrixFrameMultiplexerRelations kMatrixFrameMultiplexerRelations = kMatrixData.Entities.FrameMultiplexer.Relations;
            IKMatrixSubFrameRelations kMatrixSubFrameRelations = kMatrixData.Entities.SubFrame.Relations;
            IBusCfgSignalRelations busCfgSignalRelations = busCfgData.Entities.Signal.Relations;
            IKMatrixECUData kMatrixECUData = kMatrixData.Entities.ECU.Data;
            IKMatrixOutPortRelations kMatrixOutPortRelations = kMatrixData.Entities.OutPort.Relations;
            IBusCfgECUData busCfgECUData = busCfgData.Entities.ECU.Data;
            IKMatrixFrameData kMatrixFrameData = kMatrixData.Entities.Frame.Data;
            IKMatrixSignalRelations kMatrixSignalRelations = kMatrixData.Entities.Signal.Relations;
            IKMatrixCodingData kMatrixCodingData = kMatrixData.Entities.Coding.Data;
            IKMatrixSignalData kMatrixSignalData = kMatrixData.Entities.Signal.Data;
            IKMatrixRootRelations kMatrixRootRelations = kMatrixData.Entities.Root.Relations;

            // consistent is the running result returned at the end. monitorECUIsConsistent only
            // records the XCP master node check, which gates every comparison after it.
            bool consistent = true;
            bool monitorECUIsConsistent = true;

            // The k-matrix must have a root node, because First throws on an empty sequence. A
            // root without cluster children means no k-matrix is loaded; the result then stays
            // true and only the payload check at the end can run.
            if (!kMatrixRootRelations.IsParentOfKMatrixCluster.Children(kMatrixData.Entities.Root.TopNodes.First()).Any())
            {
                //k-matrix has not been loaded. There is no k-matrix valid node cluster working area cluster
                consistent = true;
            }
            else
            {
                // ECU Network must read after CC kmatrix is being read
                RefreshAfterECUNetworkRead();

                // The first bus cluster top node serves as the working cluster. It supplies the
                // XCP master node id here and is compared with the first k-matrix cluster further
                // down.
                IObjectBase clusterWorkingConfig = busCfgData.Entities.Cluster.TopNodes.First();
                bool xcpMasterNodeDoesNotExistError = false;
                // A null XCP master node id means none is configured, and the check passes. A
                // non-null id must name an ECU entity of the k-matrix; otherwise the id itself is
                // reported.
                if (busCfgClusterData.XCPMasterNodeId.GetValue(clusterWorkingConfig) != null)
                {
                    if (!kMatrixData.Entities.ECU.ContainsEntity(busCfgClusterData.XCPMasterNodeId.GetValue(clusterWorkingConfig)))
                        xcpMasterNodeDoesNotExistError = true;
                    if (xcpMasterNodeDoesNotExistError)
                    {
                        monitorECUIsConsistent = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.CheckErrorMonitorECUIdNotExistent, MessagePriority.Critical, this, busCfgClusterData.XCPMasterNodeId.GetValue(clusterWorkingConfig));
                    }
                }

                if (!monitorECUIsConsistent)
                    consistent = false;

                // Every remaining comparison runs only if the XCP master node check passed.
                // Otherwise the method returns false right away, and the payload check at the end
                // is skipped as well.
                if (consistent)
                {
                    IObjectBase kMatrixClusterWorkingConfig = kMatrixData.Entities.Cluster.TopNodes.First();
                    // consistent is true when this line is reached, so it simply takes the cluster
                    // comparison result.
                    consistent = CompareClusterParameters(clusterWorkingConfig, kMatrixClusterWorkingConfig, silentMode);
                    // For each configured frame, the streaming side comes from its first out-port
                    // whose IsSimulated is true. That port's ECU id and the id of its first
                    // channel become the keys that decide which k-matrix signal instances belong
                    // to the frame. Frames without such a port are not checked in this loop.
                    foreach (IObjectBase busCfgFrame in busCfgData.Entities.Frame.TopNodes)
                    {
                        // find the ecu from which the frame gets streamed by searching for the first ecu found feeding the channel streaming a monitored signal
                        bool simulatingECUFound = false;
                        string streamEcuKey = null;
                        string streamChannelKey = null;
                        foreach (IObjectBase busCfgOutPort in busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(busCfgFrame))
                        {
                            // IsSimulated is read through .Value, so it must hold a value on every
                            // out-port visited. The first simulated port wins, and later ones are
                            // never looked at.
                            if (busCfgOutPortData.IsSimulated.GetValue(busCfgOutPort).Value == true)
                            // stops once the first found (arbitraryly chosen) connected ecu shall be simulated
                            {
                                streamEcuKey = busCfgOutPortData.ECUId.GetValue(busCfgOutPort);
                                IObjectBase busCfgOutChannel = busCfgOutPortRelations.IsChildOfBusCfgChannel.Children(busCfgOutPort).FirstOrDefault<IObjectBase>();
                                // When the port has no channel, streamChannelKey stays null and is
                                // passed on as null.
                                if (busCfgOutChannel != null)
                                    streamChannelKey = IdAccessor.GetValue(busCfgOutChannel);
                                simulatingECUFound = true;
                                break;
                            }
                        }

                        // The configured frame must reference a k-matrix frame through
                        // ECUFrameRef, since First throws if that relation is empty.
                        if (simulatingECUFound)
                        {
                            // withdraw ecureferenced frame from busCfgFrame (searched for its signalinstances)
                            IObjectBase kMatrixFrame = busCfgFrameRelations.ECUFrameRef.Children(busCfgFrame).First<IObjectBase>();

                            // Each relevant k-matrix signal instance that is not under a sub-frame
                            // must be referenced by one of the configured frame's signal
                            // instances. The first one that is not referenced fails the frame with
                            // CheckErrorMonitorSignalInstanceMissing. Instances under sub-frames
                            // are left to the multiplexer check below.
                            foreach (IObjectBase kMatrixSignalInstance in kMatrixFrameRelations.IsParentOfKMatrixSignalInstance.Children(kMatrixFrame))
                            {
                                if (IsSignalInstanceOfConfiguredFrame(kMatrixSignalInstance, streamEcuKey, streamChannelKey))
                                {
                                    // find out whether kMatrixSignalInstance is related to a multiplexer signal instance -> ignored checking here
                                    bool signalInstanceIsMultipleMapped = kMatrixSignalInstanceRelations.IsChildOfKMatrixSubFrame.Children(kMatrixSignalInstance).Any();
                                    if (!signalInstanceIsMultipleMapped)
                                    {
                                        // find out if a signalinstance related to KMatrixSignalInstance under busCfgFrame exists
                                        bool searchForSignalInstance = false;
                                        // Linear search over the configured frame's signal
                                        // instances. A match is the one whose ECUSignalInstanceRef
                                        // is the very same k-matrix object. Every configured
                                        // instance must carry that reference, because First throws
                                        // on an empty relation.
                                        foreach (IObjectBase busCfgSignalInstance in busCfgFrameRelations.IsParentOfBusCfgSignalInstance.Children(busCfgFrame))
                                        {
                                            if (busCfgSignalInstanceRelations.ECUSignalInstanceRef.Children(busCfgSignalInstance).First() == kMatrixSignalInstance)
                                            {
                                                searchForSignalInstance = true;
                                                break;
                                            }
                                        }

                                        if (!searchForSignalInstance)
                                        {
                                            consistent = false;
                                            // This message goes out even in silent mode.
                                            m_SendMessage(MessageIDList.CheckErrorMonitorSignalInstanceMissing, MessagePriority.Critical,
                                                this, busCfgFrameData.ShortName.GetValue(busCfgFrame));
                                            break;
                                        }
                                    }
                                }
                                // This tests the shared result, so a false value left by the
                                // cluster comparison or by an earlier frame also ends the scan
                                // after its first instance. The multiplexer check below is then
                                // skipped too.
                                if (!consistent)
                                    break;
                            }
                            if (consistent)
                            {
                                // A multiplexer whose sub-frames hold relevant instances needs at
                                // least one of them configured under the frame; otherwise it is
                                // reported as missing. The flags declared inside the sub-frame
                                // loop restart for each sub-frame. The two flags declared here
                                // span all sub-frames of one multiplexer.
                                foreach (IObjectBase kMatrixFrameMultiplexer in kMatrixFrameRelations.IsParentOfKMatrixFrameMultiplexer.Children(kMatrixFrame))
                                {
                                    // insertBusCfgFrameMultiplexer stays true until any relevant
                                    // sub-frame instance is found configured.
                                    // busCfgSignalInstanceMultiplexerExists turns true as soon as
                                    // any relevant instance is seen.
                                    bool insertBusCfgFrameMultiplexer = true;
                                    bool busCfgSignalInstanceMultiplexerExists = false;
                                    foreach (IObjectBase kMatrixSubFrame in kMatrixFrameMultiplexerRelations.IsParentOfKMatrixSubFrame.Children(kMatrixFrameMultiplexer))
                                    {
                                        // searchForSignalInstance marks that the sub-frame's first
                                        // relevant instance is still pending.
                                        // searchForSignalInstanceUsed turns false when that first
                                        // relevant instance was not configured.
                                        bool busCfgSubFrameExists = false;
                                        bool searchForSignalInstance = true;
                                        bool signalInstanceSearched = false;
                                        bool searchForSignalInstanceUsed = true;
                                        foreach (IObjectBase kMatrixSignalInstance in kMatrixSubFrameRelations.IsParentOfKMatrixSignalInstance.Children(kMatrixSubFrame))
                                        {
                                            // Only instances accepted by
                                            // IsSignalInstanceOfConfiguredFrame for the streaming
                                            // ECU and channel count. All others leave every flag
                                            // untouched.
                                            bool busCfgSignalInstanceExists = IsSignalInstanceOfConfiguredFrame(kMatrixSignalInstance, streamEcuKey, streamChannelKey);
                                            if (busCfgSignalInstanceExists)
                                            {
                                                busCfgSignalInstanceMultiplexerExists = true;

                                                // find out whether that kMatrix signal instance exists for busCfgFrame

                                                foreach (IObjectBase busCfgSignalInstance in busCfgFrameRelations.IsParentOfBusCfgSignalInstance.Children(busCfgFrame))
                                                {
                                                    // This uses the same reference match as the
                                                    // non-multiplexed check. A hit clears
                                                    // insertBusCfgFrameMultiplexer for the whole
                                                    // multiplexer.
                                                    if (busCfgSignalInstanceRelations.ECUSignalInstanceRef.Children(busCfgSignalInstance).First() == kMatrixSignalInstance)
                                                    {
                                                        insertBusCfgFrameMultiplexer = false;
                                                        signalInstanceSearched = true;
                                                        busCfgSubFrameExists = true;
                                                        break;
                                                    }
                                                }

                                                // signalInstanceSearched and busCfgSubFrameExists
                                                // are always set together, so only the second
                                                // alternative can hold. It fires when a later
                                                // instance is configured after the first relevant
                                                // one was missing. Example: with relevant instances
                                                // A then B, A unconfigured and B configured, A
                                                // clears searchForSignalInstanceUsed, B sets both
                                                // flags, and the error fires. With A configured and
                                                // B missing, nothing is raised here. The break
                                                // leaves only this sub-frame's instance loop.
                                                if (signalInstanceSearched && !busCfgSubFrameExists || signalInstanceSearched && busCfgSubFrameExists && !searchForSignalInstanceUsed)
                                                {
                                                    consistent = false;
                                                    m_SendMessage(MessageIDList.CheckErrorMonitorSignalInstanceMissing, MessagePriority.Critical,
                                                        this, busCfgFrameData.ShortName.GetValue(busCfgFrame));
                                                    break;
                                                }

                                                // This runs only for the first relevant instance of
                                                // the sub-frame and records whether it was
                                                // configured.
                                                if (searchForSignalInstance)
                                                {
                                                    searchForSignalInstance = false;
                                                    if (!busCfgSubFrameExists)
                                                        searchForSignalInstanceUsed = false;
                                                }
                                            }
                                        }
                                    }
                                    // Relevant instances exist under this multiplexer, but none of
                                    // them is configured. The message is sent, even in silent
                                    // mode, unless consistent is already false, and the break ends
                                    // the multiplexer loop.
                                    if (insertBusCfgFrameMultiplexer)
                                    {
                                        if (busCfgSignalInstanceMultiplexerExists)
                                        {
                                            if (consistent)
                                            {
                                                consistent = false;
                                                m_SendMessage(MessageIDList.CheckErrorMonitorSignalInstanceMissing, MessagePriority.Critical,
                                                this, busCfgFrameData.ShortName.GetValue(busCfgFrame));
                                                break;
                                            }
                                        }
                                    }
                                    // Any failure, including one raised inside the sub-frame loop,
                                    // ends this frame's multiplexer loop.
                                    if (!consistent)
                                        break;
                                }

                            }
                        }
                    }

                    // check signal referenced at configured signal instances
                    foreach (IObjectBase busCfgSignalInstance in busCfgData.Entities.SignalInstance.TopNodes)
                    {
                        // Each configured signal instance must reference a k-matrix instance and
                        // belong to a configured signal. That signal's ECUSignalRef must be the
                        // same k-matrix signal that owns the referenced instance. This loop does
                        // not break, so every mismatch is counted and, outside silent mode,
                        // reported.
                        IObjectBase kMatrixSignalInstance = busCfgSignalInstanceRelations.ECUSignalInstanceRef.Children(busCfgSignalInstance).First();
                        IObjectBase busCfgSignal = busCfgSignalInstanceRelations.IsChildOfBusCfgSignal.Children(busCfgSignalInstance).First();
                        IObjectBase kMatrixSignal = kMatrixSignalInstanceRelations.IsChildOfKMatrixSignal.Children(kMatrixSignalInstance).First();
                        if (busCfgSignalRelations.ECUSignalRef.Children(busCfgSignal).First() !=
                            kMatrixSignal)
                        {
                            consistent = false;
                            if (!silentMode)
                                m_SendMessage(MessageIDList.CheckErrorSignalInstanceNotPresent, MessagePriority.Critical,
                                    this, busCfgSignalInstanceData.Id.GetValue(busCfgSignalInstance), busCfgSignalData.ShortName.GetValue(busCfgSignal));

                        }
                    }
                    // check frame referenced at configured signal instances
                    foreach (IObjectBase busCfgSignalInstance in busCfgData.Entities.SignalInstance.TopNodes)
                    {
                        // kMatrixFrameReferenced holds the k-matrix signal instance referenced by
                        // the configured one. Its parent k-matrix frame must be the frame that the
                        // containing configured frame references.
                        IObjectBase kMatrixFrameReferenced = busCfgSignalInstanceRelations.ECUSignalInstanceRef.Children(busCfgSignalInstance).First();
                        IObjectBase busCfgFrameReferencesSignalInstance = busCfgSignalInstanceRelations.IsChildOfBusCfgFrame.Children(busCfgSignalInstance).First();
                        IObjectBase kMatrixFrameOfSignalInstance = kMatrixSignalInstanceRelations.IsChildOfKMatrixFrame.Children(kMatrixFrameReferenced).First();
                        // if frame referenced is not related to a frame of the kmatrix, differ
                        if (busCfgFrameRelations.ECUFrameRef.Children(busCfgFrameReferencesSignalInstance).First() != kMatrixFrameOfSignalInstance)
                        {
                            consistent = false;
                            if (!silentMode)
                                m_SendMessage(MessageIDList.CheckErrorFrameContainingSignalInstanceNotPresent, MessagePriority.Critical,
                                        this, busCfgSignalData.ShortName.GetValue(busCfgSignalInstanceRelations.IsChildOfBusCfgSignal.Children(busCfgSignalInstance).First()),
                                        busCfgFrameData.ShortName.GetValue(busCfgFrameReferencesSignalInstance));
                        }
                    }
                    // check port related to signalinstance
                    foreach (IObjectBase busCfgSignalInstance in busCfgData.Entities.SignalInstance.TopNodes)
                    {
                        // Each in-port of a configured signal instance must map to a port of the
                        // referenced k-matrix instance. A monitored in-port must map to one of its
                        // k-matrix out-ports, a simulated one to one of its k-matrix in-ports.
                        // IsMonitored is tested first, so a port with both flags is checked as
                        // monitored. A port with neither flag always fails.
                        IObjectBase kMatrixSignalInstance = busCfgSignalInstanceRelations.ECUSignalInstanceRef.Children(busCfgSignalInstance).First();
                        foreach (IObjectBase busCfgInPort in busCfgSignalInstanceRelations.IsChildOfBusCfgInPort.Children(busCfgSignalInstance))
                        {
                            bool inPortExisted;
                            // if isMonitored is set to TRUE
                            if (busCfgInPortData.IsMonitored.GetValue(busCfgInPort).Value == true)
                            {
                                inPortExisted = false;
                                // All candidates are scanned without stopping, and one match is
                                // enough. The in-port's own k-matrix reference is read with First
                                // on every pass, so each in-port needs one.
                                foreach (IObjectBase kMatrixOutPort in kMatrixSignalInstanceRelations.IsChildOfKMatrixOutPort.Children(kMatrixSignalInstance))
                                {
                                    // if ECUPortId has been found
                                    if (busCfgAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(busCfgInPort).First() == kMatrixOutPort)
                                        inPortExisted = true;
                                }
                            }
                            // else if isSimulated is true
                            else if (busCfgInPortData.IsSimulated.GetValue(busCfgInPort).Value == true)
                            {
                                inPortExisted = false;
                                foreach (IObjectBase kMatrixInPort in kMatrixSignalInstanceRelations.IsChildOfKMatrixInPort.Children(kMatrixSignalInstance))
                                {
                                    // if ECUPortId has been found
                                    if (busCfgAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(busCfgInPort).First() == kMatrixInPort)
                                        inPortExisted = true;
                                }
                            }
                            else
                                inPortExisted = false;

                            // The break is reached only outside silent mode. It stops after the
                            // first failing port of this signal instance, while the outer loop
                            // goes on with the next instance.
                            if (!inPortExisted)
                            {
                                consistent = false;
                                if (!silentMode)
                                {
                                    m_SendMessage(MessageIDList.CheckErrorECUPortIdNotExistent, MessagePriority.Critical,
                                    this, busCfgSignalData.ShortName.GetValue(busCfgSignalInstanceRelations.IsChildOfBusCfgSignal.Children(busCfgSignalInstance).First()),
                                    busCfgInPortData.ECUPortId.GetValue(busCfgInPort));
                                    break;
                                }
                            }
                        }
                    }
                    // check port related to signalinstance
                    foreach (IObjectBase busCfgSignalInstance in busCfgData.Entities.SignalInstance.TopNodes)
                    {
                        // Out-ports of a configured signal instance follow one rule, whatever
                        // their flags: their k-matrix port must be among the k-matrix out-ports of
                        // the referenced instance.
                        IObjectBase kMatrixSignalInstance = busCfgSignalInstanceRelations.ECUSignalInstanceRef.Children(busCfgSignalInstance).First();
                        foreach (IObjectBase busCfgOutPort in busCfgSignalInstanceRelations.IsChildOfBusCfgOutPort.Children(busCfgSignalInstance))
                        {
                            bool outPortExisted;
                            outPortExisted = false;
                            foreach (IObjectBase kMatrixOutPort in kMatrixSignalInstanceRelations.IsChildOfKMatrixOutPort.Children(kMatrixSignalInstance))
                            {
                                // if ECUPortId has been found
                                if (busCfgAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(busCfgOutPort).First() == kMatrixOutPort)
                                    outPortExisted = true;
                            }

                            if (!outPortExisted)
                            {
                                consistent = false;
                                if (!silentMode)
                                {
                                    m_SendMessage(MessageIDList.CheckErrorECUOutPortIdNotExistent, MessagePriority.Critical,
                                    this, busCfgSignalData.ShortName.GetValue(busCfgSignalInstanceRelations.IsChildOfBusCfgSignal.Children(busCfgSignalInstance).First()),
                                    busCfgOutPortData.ECUPortId.GetValue(busCfgOutPort));
                                    break;
                                }
                            }
                        }
                    }
                    // check port related to frame
                    foreach (IObjectBase busCfgFrame in busCfgData.Entities.Frame.TopNodes)
                    {
                        // The same monitored and simulated rules as above apply here, to the
                        // in-ports of each configured frame. They are checked against the k-matrix
                        // frame that the configured frame references.
                        IObjectBase kMatrixFrame = busCfgFrameRelations.ECUFrameRef.Children(busCfgFrame).First();
                        foreach (IObjectBase busCfgInPort in busCfgFrameRelations.IsChildOfBusCfgInPort.Children(busCfgFrame))
                        {
                            bool inPortExisted;
                            // if isMonitored is set to TRUE
                            if (busCfgInPortData.IsMonitored.GetValue(busCfgInPort).Value == true)
                            {
                                inPortExisted = false;
                                foreach (IObjectBase kMatrixOutPort in kMatrixFrameRelations.IsChildOfKMatrixOutPort.Children(kMatrixFrame))
                                {
                                    // if ECUPortId has been found
                                    if (busCfgAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(busCfgInPort).First() == kMatrixOutPort)
                                        inPortExisted = true;
                                }
                            }
                            // else if isSimulated is true
                            else if (busCfgInPortData.IsSimulated.GetValue(busCfgInPort).Value == true)
                            {
                                inPortExisted = false;
                                foreach (IObjectBase kMatrixInPort in kMatrixFrameRelations.IsChildOfKMatrixInPort.Children(kMatrixFrame))
                                {
                                    // if ECUPortId has been found
                                    if (busCfgAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(busCfgInPort).First() == kMatrixInPort)
                                        inPortExisted = true;
                                }
                            }
                            else
                                inPortExisted = false;

                            if (!inPortExisted)
                            {
                                consistent = false;
                                if (!silentMode)
                                {
                                    m_SendMessage(MessageIDList.CheckErrorECUPortIdNotExistentInFrame, MessagePriority.Critical,
                                    this, busCfgFrameData.ShortName.GetValue(busCfgFrame),
                                    busCfgInPortData.ECUPortId.GetValue(busCfgInPort));
                                    break;
                                }
                            }
                        }
                    }
                    // check port related to frame
                    foreach (IObjectBase busCfgFrame in busCfgData.Entities.Frame.TopNodes)
                    {
                        // Out-ports of each configured frame must map to one of the k-matrix
                        // out-ports of the referenced frame.
                        IObjectBase kMatrixFrame = busCfgFrameRelations.ECUFrameRef.Children(busCfgFrame).First();
                        foreach (IObjectBase busCfgOutPort in busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(busCfgFrame))
                        {
                            bool outPortExisted;
                            outPortExisted = false;
                            foreach (IObjectBase kMatrixOutPort in kMatrixFrameRelations.IsChildOfKMatrixOutPort.Children(kMatrixFrame))
                            {
                                // if ECUPortId has been found
                                if (busCfgAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(busCfgOutPort).First() == kMatrixOutPort)
                                    outPortExisted = true;
                            }

                            if (!outPortExisted)
                            {
                                consistent = false;
                                if (!silentMode)
                                {
                                    m_SendMessage(MessageIDList.CheckErrorECUOutPortIdNotExistentInFrame, MessagePriority.Critical,
                                    this, busCfgFrameData.ShortName.GetValue(busCfgFrame),
                                    busCfgOutPortData.ECUPortId.GetValue(busCfgOutPort));
                                    break;
                                }
                            }
                        }
                    }
                    // Each in-port gets an ownership check. A simulated port must map to an entity
                    // the k-matrix InPort collection can handle, and a monitored port to one the
                    // OutPort collection can handle. With both flags set, both conditions apply.
                    // In every case, the k-matrix port's parent ECU must be the ECU the configured
                    // port references.
                    foreach (IObjectBase inPort in busCfgData.Entities.InPort.TopNodes)
                    {
                        IObjectBase kMatrixAbstractPort = busCfgAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(inPort).First();
                        IObjectBase kMatrixECU = busCfgAbstractPortRelations.ECURef.Children(inPort).First();
                        bool inPortExisted = true;
                        if (busCfgInPortData.IsSimulated.GetValue(inPort).Value &&
                            !kMatrixData.Entities.InPort.CanHandleEntity(kMatrixAbstractPort))
                        {
                            inPortExisted = false;
                        }
                        if (busCfgInPortData.IsMonitored.GetValue(inPort).Value &&
                            !kMatrixData.Entities.OutPort.CanHandleEntity(kMatrixAbstractPort))
                        {
                            inPortExisted = false;
                        }
                        IKMatrixAbstractPortRelations kMatrixAbstractPortRelations = kMatrixData.Entities.AbstractPort.Relations;
                        // The owning ECU is read here through the generic abstract-port relation,
                        // whereas the out-port loop below uses the out-port relation.
                        if (kMatrixAbstractPortRelations.IsChildOfKMatrixECU.Children(kMatrixAbstractPort).First() !=
                            kMatrixECU)
                        {
                            inPortExisted = false;
                        }
                        // Outside silent mode, the break ends the whole in-port loop, so only the
                        // first mismatching in-port is reported. In silent mode every port is
                        // still evaluated.
                        if (!inPortExisted)
                        {
                            consistent = false;
                            if (!silentMode)
                            {
                                m_SendMessage(MessageIDList.CheckErrorECUPortIdECUIdMismatch, MessagePriority.Critical,
                                    this, kMatrixECUData.ShortName.GetValue(kMatrixECU),
                                    busCfgOutPortData.ECUPortId.GetValue(inPort));
                                break;
                            }
                        }
                    }
                    // Out-ports get the same ownership rule. The mapped k-matrix entity must be
                    // one the OutPort collection can handle, regardless of the port flags.
                    foreach (IObjectBase outPort in busCfgData.Entities.OutPort.TopNodes)
                    {
                        IObjectBase kMatrixAbstractPort = busCfgAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(outPort).First();
                        IObjectBase kMatrixECU = busCfgAbstractPortRelations.ECURef.Children(outPort).First();
                        bool outPortExisted = true;
                        if (!kMatrixData.Entities.OutPort.CanHandleEntity(kMatrixAbstractPort))
                        {
                            outPortExisted = false;
                        }
                        if (kMatrixOutPortRelations.IsChildOfKMatrixECU.Children(kMatrixAbstractPort).First() !=
                            kMatrixECU)
                        {
                            outPortExisted = false;
                        }
                        // As with in-ports, only the first mismatch is reported outside silent
                        // mode, because the break leaves the out-port loop.
                        if (!outPortExisted)
                        {
                            consistent = false;
                            if (!silentMode)
                            {
                                m_SendMessage(MessageIDList.CheckErrorECUOutPortIdECUIdMismatch, MessagePriority.Critical,
                                    this, busCfgECUData.ShortName.GetValue(kMatrixECU),
                                    busCfgOutPortData.ECUPortId.GetValue(outPort));
                                break;
                            }
                        }
                    }
                    // check key slot settings of configured frames
                    foreach (IObjectBase busCfgFrame in busCfgData.Entities.Frame.TopNodes)
                    {
                        IObjectBase kMatrixFrame = busCfgFrameRelations.ECUFrameRef.Children(busCfgFrame).First();
                        // Key slot handling applies only where KeySlotWasUsed holds a value. If it
                        // is settable, a frame that is neither sync nor startup gets a warning.
                        // The type then follows the k-matrix flags: sync plus startup gives
                        // e_Startup, sync alone gives e_Sync, and anything else or an unused key
                        // slot gives e_Null. If it is not settable, a sync or startup frame gets a
                        // warning and the type is forced to e_Null.
                        if (busCfgFrameData.KeySlotWasUsed.GetValue(busCfgFrame).HasValue)
                        {
                            if (busCfgFrameData.KeySlotWasUsed.IsSettable(busCfgFrame))
                            {
                                if (!kMatrixFrameData.IsSyncFrame.GetValue(kMatrixFrame).Value &&
                                    !kMatrixFrameData.IsStartUpFrame.GetValue(kMatrixFrame).Value && !silentMode)
                                    m_SendMessage(MessageIDList.CheckWarningKeySlotFrameNotSyncOrStartUp, MessagePriority.Warning,
                                        this, kMatrixFrameData.ShortName.GetValue(kMatrixFrame));

                                if (busCfgFrameData.KeySlotWasUsed.GetValue(busCfgFrame).Value)
                                {
                                    if (kMatrixFrameData.IsSyncFrame.GetValue(kMatrixFrame).Value &&
                                        kMatrixFrameData.IsStartUpFrame.GetValue(kMatrixFrame).Value)
                                        busCfgFrameData.FlexRayKeyFrameType.SetValue(busCfgFrame, EFlexRayKeySlotType.e_Startup);
                                    else if (kMatrixFrameData.IsSyncFrame.GetValue(kMatrixFrame).Value)
                                        busCfgFrameData.FlexRayKeyFrameType.SetValue(busCfgFrame, EFlexRayKeySlotType.e_Sync);
                                    else
                                        busCfgFrameData.FlexRayKeyFrameType.SetValue(busCfgFrame, EFlexRayKeySlotType.e_Null);
                                }
                                else
                                    busCfgFrameData.FlexRayKeyFrameType.SetValue(busCfgFrame, EFlexRayKeySlotType.e_Null);
                            }
                            else
                            {
                                if ((kMatrixFrameData.IsSyncFrame.GetValue(kMatrixFrame).Value ||
                                    kMatrixFrameData.IsStartUpFrame.GetValue(kMatrixFrame).Value) && !silentMode)
                                    m_SendMessage(MessageIDList.CheckWarningSyncOrStartUpFrameNotKeySlot, MessagePriority.Warning,
                                        this, kMatrixFrameData.ShortName.GetValue(kMatrixFrame));
                                busCfgFrameData.FlexRayKeyFrameType.SetValue(busCfgFrame, EFlexRayKeySlotType.e_Null);
                            }
                        }

                        // The bus cluster is looked up again for every frame, as the first cluster
                        // child of the first root node.
                        IObjectBase busCfgRoot = busCfgData.Entities.Root.TopNodes.First();
                        IObjectBase busCfgCluster = busCfgRootRelations.IsParentOfBusCfgCluster.Children(busCfgRoot).First();
                        // Convert.ToUInt32 turns a null value into 0 and throws for values outside
                        // the uint range, so a missing slot id reads as 0.
                        uint numberOfStaticSlots = Convert.ToUInt32(busCfgClusterData.GNumberOfStaticSlots.GetValue(busCfgCluster), formatProvider);
                        uint slotId = Convert.ToUInt32(kMatrixFrameData.SlotId.GetValue(kMatrixFrame), formatProvider);
                        // Slot ids from 1 up to gNumberOfStaticSlots lie in the FlexRay static
                        // segment, and only such frames keep a settable key frame type. For
                        // example, with 60 static slots, slot 60 stays settable and slot 61 does
                        // not.
                        if (slotId <= numberOfStaticSlots)
                            busCfgFrameData.FlexRayKeyFrameType.SetSettable(busCfgFrame, true);
                        else
                            busCfgFrameData.FlexRayKeyFrameType.SetSettable(busCfgFrame, false);

                        // Settability was updated after the type was written above, so this
                        // compares the new state. If the key slot can still be chosen but the type
                        // can no longer be set, a type other than e_Null only produces a warning
                        // and is left unchanged.
                        if (busCfgFrameData.KeySlotWasUsed.IsSettable(busCfgFrame) && !busCfgFrameData.FlexRayKeyFrameType.IsSettable(busCfgFrame))
                        {
                            if (busCfgFrameData.FlexRayKeyFrameType.GetValue(busCfgFrame).Value != EFlexRayKeySlotType.e_Null && !silentMode)
                                m_SendMessage(MessageIDList.CheckWarningKeySlotFrameNotSyncOrStartUp, MessagePriority.Warning,
                                    this, kMatrixFrameData.ShortName.GetValue(kMatrixFrame));
                        }
                    }
                    // check coded default and initial values of configured signals
                    foreach (IObjectBase busCfgSignal in busCfgData.Entities.Signal.TopNodes)
                    {
                        // Each configured signal must reference a k-matrix signal that has a
                        // coding. The coded data type and bit length of that coding are the bounds
                        // for the default and initial values.
                        IObjectBase kMatrixSignal = busCfgSignalRelations.ECUSignalRef.Children(busCfgSignal).First();
                        IObjectBase kMatrixCoding = kMatrixSignalRelations.IsParentOfKMatrixCoding.Children(kMatrixSignal).First();
                        EDataTypes codedDataType = kMatrixCodingData.CodedDataType.GetValue(kMatrixCoding).Value;
                        uint codedBitLength = Convert.ToUInt32(kMatrixCodingData.CodedBitLength.GetValue(kMatrixCoding), formatProvider);
                        // A null result from CheckValueCorrectness marks the value as not
                        // representable; it is then reset to 0 with a warning. Default and initial
                        // values are checked independently, so either one or both can be reset.
                        if (CheckValueCorrectness(busCfgSignalData.CodedDefaultValue.GetValue(busCfgSignal).ToString(), codedDataType, codedBitLength) == null)
                        {
                            busCfgSignalData.CodedDefaultValue.SetValue(busCfgSignal, 0);
                            if (!silentMode)
                                m_SendMessage(MessageIDList.CheckWarningCodedDefaultValueReset, MessagePriority.Warning,
                                    this, kMatrixSignalData.ShortName.GetValue(kMatrixSignal));
                        }
                        if (CheckValueCorrectness(busCfgSignalData.CodedInitialValue.GetValue(busCfgSignal).ToString(), codedDataType, codedBitLength) == null)
                        {
                            busCfgSignalData.CodedInitialValue.SetValue(busCfgSignal, 0);
                            if (!silentMode)
                                m_SendMessage(MessageIDList.CheckWarningCodedInitialValueReset, MessagePriority.Warning,
                                    this, kMatrixSignalData.ShortName.GetValue(kMatrixSignal));
                        }
                    }
                    // check validity ports of configured signals
                    foreach (IObjectBase busCfgSignal in busCfgData.Entities.Signal.TopNodes)
                    {
                        IObjectBase kMatrixSignal = busCfgSignalRelations.ECUSignalRef.Children(busCfgSignal).First();
                        IObjectBase kMatrixCoding = kMatrixSignalRelations.IsParentOfKMatrixCoding.Children(kMatrixSignal).First();
                        // The validity port follows the coding's InvalidValueCorrectness flag.
                        // When the flag is false, a settable validity port is switched off and
                        // locked. When it is true, a locked port is unlocked without changing its
                        // value. Each change comes with a warning, and nothing changes when the
                        // settability already matches the flag.
                        bool invalidValueCorrect = kMatrixCodingData.InvalidValueCorrectness.GetValue(kMatrixCoding).Value;
                        if (busCfgSignalData.ValidityPort.IsSettable(busCfgSignal))
                        {
                            if (!invalidValueCorrect)
                            {
                                busCfgSignalData.ValidityPort.SetValue(busCfgSignal, false);
                                busCfgSignalData.ValidityPort.SetSettable(busCfgSignal, false);
                                if (!silentMode)
                                    m_SendMessage(MessageIDList.CheckWarningValidityPortDisabled, MessagePriority.Warning,
                                        this, kMatrixSignalData.ShortName.GetValue(kMatrixSignal));
                            }
                        }
                        else if (invalidValueCorrect)
                        {
                            busCfgSignalData.ValidityPort.SetSettable(busCfgSignal, true);
                            if (!silentMode)
                                m_SendMessage(MessageIDList.CheckWarningValidityPortEnabled, MessagePriority.Warning,
                                    this, kMatrixSignalData.ShortName.GetValue(kMatrixSignal));
                        }
                    }

                }
            }

            // Payload lengths are checked only while everything above has passed, or when no
            // k-matrix is loaded. A failing frame has its signals reported but does not alter the
            // returned result.
            if (consistent)
            {
                // to align with the order here, consistency of communication tasks expected at last
                foreach (IObjectBase busCfgCommunicationTask in busCfgData.Entities.CommunicationTask.TopNodes)
                {
                    foreach (IObjectBase busCfgFrame in busCfgCommunicationTaskRelations.IsParentOfBusCfgFrame.Children(busCfgCommunicationTask))
                    {
                        // CheckCompatibilityOfFramePayloadLength is evaluated first, so it runs
                        // even in silent mode; only the report is suppressed.
                        if (!CheckCompatibilityOfFramePayloadLength(busCfgFrame) && !silentMode)
                            ReportSignalsOfTooBigPayloadFrame(busCfgFrame);
                    }
                }
            }

            return consistent;
        }
    }
}
