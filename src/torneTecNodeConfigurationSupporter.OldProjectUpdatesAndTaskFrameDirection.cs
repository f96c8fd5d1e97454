using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// Contains logic to configure a torneTec HIL or HIL FPGA node in the bus configuration.
    /// </summary>
    partial class torneTecNodeConfigurationSupporter : torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces.IdSPACENodeConfigurationSupporterExtended
    {
        #region methods

        /// <summary>
        /// Searches for not existing hil lpdus.
        /// Creates these if necessary
        /// </summary>
        /// <remarks>
        /// This method is only necessary for projects created in an old version of the plugin.
        /// And should now only be called once - to sort this problem. 
        /// </remarks>
        internal void UpdateHILLPDUsAfterOldProjectLoad()
        {
            IBusCfgFrameRelations busCfgFrameRelations = this.busCfgData.Entities.Frame.Relations;
            IKMatrixFrameRelations kMatrixFrameRelations = this.kMatrixData.Entities.Frame.Relations;
            IBusCfgLPDUData busCfgLPDUData = this.busCfgData.Entities.LPDU.Data;
            IKMatrixLPDUData kMatrixLPDUData = this.kMatrixData.Entities.LPDU.Data;
            IBusCfgLPDURelations busCfgLPDURelations = this.busCfgData.Entities.LPDU.Relations;
            IBusCfgFrameData busCfgFrameData = this.busCfgData.Entities.Frame.Data;
            IBusCfgAbstractPortRelations busCfgAbstractPortRelations = this.busCfgData.Entities.AbstractPort.Relations;
            IBusCfgCommunicationTaskRelations busCfgCommTaskRelations = this.busCfgData.Entities.CommunicationTask.Relations;


            // First throws InvalidOperationException when either model has no root node.
            IObjectBase topEcuNode = this.kMatrixData.Entities.Root.TopNodes.First();
            IObjectBase topBusCfgEcuNode = this.busCfgData.Entities.Root.TopNodes.First();
            IBusCfgRootData busCfgRootData = this.busCfgData.Entities.Root.Data;
            IKMatrixRootData kMatrixRootData = this.kMatrixData.Entities.Root.Data;

            // check if somebody calls this stupid stuff with a new project
            if (kMatrixRootData.ECUNetworkFileFormat.GetValue(topEcuNode).Equals("FIBEX+") &&
                busCfgRootData.FlexRayConfigurationManagerAssemblyVersion.GetValue(topBusCfgEcuNode) == null)
            {
                // The IDs are collected first and deleted in a second loop so that LPDU.TopNodes
                // is not changed while it is being enumerated.
                IList<string> ids = new List<string>();

                // remove hil lpdus
                foreach (IObjectBase busCfgLpduNode in this.busCfgData.Entities.LPDU.TopNodes)
                {
                    ids.Add(IdAccessor.GetValue(busCfgLpduNode));
                }

                foreach (string id in ids)
                {
                    this.busCfgData.Entities.LPDU.Delete(id);
                }

                IObjectBase ecuFrameRef;

                IList<IObjectBase> ids2;

                IObjectBase generateobj;

                // add hil lpdus
                foreach (IObjectBase busCfgFrameNode in this.busCfgData.Entities.Frame.TopNodes)
                {
                    // Every bus configuration frame must reference an ECU frame, because First
                    // throws when it does not.
                    ecuFrameRef = busCfgFrameRelations.ECUFrameRef.Children(busCfgFrameNode).First();

                    // The list is recreated for each frame, so only that frame's LPDUs are linked
                    // to it below.
                    ids2 = new List<IObjectBase>();

                    foreach (IObjectBase lpduNode in kMatrixFrameRelations.IsChildOfKMatrixLPDU.Children(ecuFrameRef))
                    {
                        // Every bus configuration LPDU was deleted above, so an existing entity
                        // here was generated earlier in this loop for another frame that shares
                        // the same KMatrix LPDU. It is reused, so a shared LPDU becomes one entity
                        // linked to each of its frames.
                        if (!this.busCfgData.Entities.LPDU.ContainsEntity(IdAccessor.GetValue(lpduNode)))
                        {
                            // create lpdu
                            generateobj = this.busCfgData.Entities.LPDU.Generate(this.IdAccessor.GetValue(lpduNode));

                            // take over some attributes
                            (busCfgLPDUData.ShortName).SetValue(generateobj, kMatrixLPDUData.ShortName.GetValue(lpduNode));
                            (busCfgLPDUData.ECULPDUId).SetValue(generateobj, IdAccessor.GetValue(lpduNode));                            
                            // adjust lpdu/private pdu relation
                            busCfgLPDURelations.ECULPDURef.Add(lpduNode, generateobj);

                            // mark lpdu for connection
                            ids2.Add(this.busCfgData.Entities.LPDU.GetEntity(IdAccessor.GetValue(generateobj)));
                        }
                        else
                        {
                            // mark lpdu for connection
                            ids2.Add(this.busCfgData.Entities.LPDU.GetEntity(IdAccessor.GetValue(lpduNode)));
                        }
                    }

                    // adjust frame / hil lpdu relation
                    foreach (IObjectBase busCfgLpduNode2 in ids2)
                    {
                        // The key frame type is copied together with its settable flag, so the
                        // LPDU stays exactly as editable as its frame.
                        busCfgLPDURelations.IsParentOfBusCfgFrame.Add(busCfgFrameNode, busCfgLpduNode2);

                        // additionaly configure HIL lpdus...
                        busCfgLPDUData.FlexRayKeyFrameType.SetValue(busCfgLpduNode2, busCfgFrameData.FlexRayKeyFrameType.GetValue(busCfgFrameNode));
                        busCfgLPDUData.FlexRayKeyFrameType.SetSettable(busCfgLpduNode2, busCfgFrameData.FlexRayKeyFrameType.IsSettable(busCfgFrameNode));

                        foreach (IObjectBase outPortNodeFrame in busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(busCfgFrameNode))
                        {
                            if (!busCfgLPDURelations.IsChildOfBusCfgInPort.Children(busCfgLpduNode2).Contains(outPortNodeFrame))
                            {
                                busCfgAbstractPortRelations.IsParentOfBusCfgLPDU.Add(busCfgLpduNode2, outPortNodeFrame);
                            }
                        }

                        // Links are added only when they are missing, so an LPDU reused for
                        // several frames does not get duplicate port links.
                        foreach (IObjectBase inPortNodeHIL in busCfgFrameRelations.IsChildOfBusCfgInPort.Children(busCfgFrameNode))
                        {
                            if (!busCfgLPDURelations.IsChildOfBusCfgInPort.Children(busCfgLpduNode2).Contains(inPortNodeHIL))
                            {
                                busCfgAbstractPortRelations.IsParentOfBusCfgLPDU.Add(busCfgLpduNode2, inPortNodeHIL);
                            }
                        }

                        // Task links are also added only when missing, for the same reason.
                        foreach (IObjectBase taskNodeFrame in busCfgFrameRelations.IsChildOfBusCfgCommunicationTask.Children(busCfgFrameNode))
                        {
                            if (!busCfgLPDURelations.IsChildOfBusCfgCommunicationTask.Children(busCfgLpduNode2).Contains(taskNodeFrame))
                            {
                                busCfgCommTaskRelations.IsParentOfBusCfgLPDU.Add(busCfgLpduNode2, taskNodeFrame);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks if the content type of the frames in the data model is configured in a way that
        /// the needed payload data is available.
        /// </summary>
        internal void CheckRawDataAccessConsistency()
        {
                IBusCfgFrameData busCfgFrameData = this.busCfgData.Entities.Frame.Data;
                IBusCfgFrameRelations busCfgFrameRelations = this.busCfgData.Entities.Frame.Relations;
                IBusCfgLPDUData busCfgLpduData = this.busCfgData.Entities.LPDU.Data;

                foreach (IObjectBase busCfgFrameNode in this.busCfgData.Entities.Frame.TopNodes)
                {
                    if ( /* might be a valid configuration */(busCfgFrameData.TXRawDataSLGeneration.GetValue(busCfgFrameNode).Value == true) ||
                         /* might be a valid configuration */(busCfgFrameData.RXRawDataSLGeneration.GetValue(busCfgFrameNode).Value == true 
                        )
                       )
                    {
                        // check payloadlength of kmatrix
                        if (GetPayloadLength(this.busCfgData, this.kMatrixData, busCfgFrameNode) == 0)
                        {
                            // raw data is not a valid option here
                            busCfgFrameData.TXRawDataSLGeneration.SetValue(busCfgFrameNode, false);
                            busCfgFrameData.RXRawDataSLGeneration.SetValue(busCfgFrameNode, false);
                            busCfgFrameData.TXRawDataSLGeneration.SetSettable(busCfgFrameNode, false);
                            busCfgFrameData.RXRawDataSLGeneration.SetSettable(busCfgFrameNode, false);

                            // fix "is" flags becaus eof the new values...
                            busCfgFrameData.IsRXPayloadLengthManipulable.SetValue(busCfgFrameNode, false);
                            busCfgFrameData.IsRXPayloadLengthManipulable.SetSettable(busCfgFrameNode, false);
                            foreach (IObjectBase lpduNode in busCfgFrameRelations.IsChildOfBusCfgLPDU.Children(busCfgFrameNode))
                            {
                                busCfgLpduData.IsRXPayloadLengthManipulable.SetValue(lpduNode, false);
                                busCfgLpduData.IsRXPayloadLengthManipulable.SetSettable(lpduNode, false);
                            }

                            // fix "is" flags becaus eof the new values...
                            busCfgFrameData.IsTXPayloadLengthManipulable.SetValue(busCfgFrameNode, false);
                            busCfgFrameData.IsTXPayloadLengthManipulable.SetSettable(busCfgFrameNode, false);
                            foreach (IObjectBase lpduNode in busCfgFrameRelations.IsChildOfBusCfgLPDU.Children(busCfgFrameNode))
                            {
                                busCfgLpduData.IsTXPayloadLengthManipulable.SetValue(lpduNode, false);
                                busCfgLpduData.IsTXPayloadLengthManipulable.SetSettable(lpduNode, false);
                            }

                            // The informational message names the frame whose settings were
                            // changed.
                            this.m_SendMessage(MessageIDList.Internal_InternalError_Informational_Message_1303, MessagePriority.MessagePriority_5, this, busCfgFrameData.ShortName.GetValue(busCfgFrameNode));
                        }
                    }
                }
        }

        /// <summary>
        /// Corrects the channel id of all ecu to the assigned id.
        /// </summary>
        internal void CorrectHILChannelId()
        {
            IObjectBase networkNode = this.busCfgData.Entities.Channel.TopNodes.First();
            IObjectBase temp = this.kMatrixData.Entities.Channel.TopNodes.First();

            // The clone takes the KMatrix channel's ID, and the relations are copied before the
            // original is deleted, while they can still be read from it. Only the first channel of
            // each model is handled.
            IObjectBase clone = this.busCfgData.Entities.Channel.CloneEntity(networkNode, this.IdAccessor.GetValue(temp));
            this.busCfgData.Entities.Channel.CloneRelations(networkNode, clone);

            this.busCfgData.Entities.Channel.Delete(this.IdAccessor.GetValue(networkNode));
        }

        /// <summary>
        /// Connects every ecus hil port with the hil network channel.
        /// </summary>
        /// <remarks>
        /// This method is only to solve a compatibility issue with the multi channel editions of the plugin 
        /// (because the are not using a hil network channel - previous versions do!)
        /// </remarks>
        internal void ConnectChannelsWithPortsAfterSingleChannelOldProjectLoad()
        {
            IBusCfgChannelRelations busCfgChanRelations = this.busCfgData.Entities.Channel.Relations;
            // Only the first channel is used, and First throws when there are no channels.
            IObjectBase busCfgNetworkNode = this.busCfgData.Entities.Channel.TopNodes.First();

            // dont multiply links in that method if someobody calls this, because it seems to be
            // configured incorrect!
            foreach (IObjectBase busCfgInPortNode in this.busCfgData.Entities.InPort.TopNodes)
            {
                // The containment checks make repeated calls add no further links between ports
                // and the channel.
                if (!busCfgChanRelations.IsParentOfBusCfgInPort.Children(busCfgNetworkNode).Contains(busCfgInPortNode))
                {
                    busCfgChanRelations.IsParentOfBusCfgInPort.Add(busCfgInPortNode, busCfgNetworkNode);
                }
            }

            foreach (IObjectBase busCfgOutPortNode in this.busCfgData.Entities.OutPort.TopNodes)
            {
                if (!busCfgChanRelations.IsParentOfBusCfgOutPort.Children(busCfgNetworkNode).Contains(busCfgOutPortNode))
                {
                    busCfgChanRelations.IsParentOfBusCfgOutPort.Add(busCfgOutPortNode, busCfgNetworkNode);
                }
            }
        }

        /// <summary>
        /// Sets the common tx buffer mode parameters of each lpdu to the default values.
        /// </summary>
        internal void ResetAllLPDUCommonBufferModeParameters()
        {
            foreach (IObjectBase hilLpdu in this.busCfgData.Entities.LPDU.TopNodes)
            {
                // Each LPDU is reset on its own, and an empty LPDU list changes nothing.
                this.ResetLPDUCommonTXBufferMode(hilLpdu);
            }
        }

        /// <summary>
        /// Gets all transmission timings of the given HIL PDU
        /// </summary>
        private IEnumerable<IObjectBase> GetTransmissionModeTimingsOfHilPDU(IObjectBase PDU, IKMatrixData kMatrixData)
        {
            // the KMatrix frame of the HIL PDU (or the KMatrix sub PDU itself)
            var kmFrame = busCfgData.Entities.Frame.Relations.ECUFrameRef.Children(PDU).FirstOrDefault() ?? PDU;
            // get all transmission mode timings of the pdu in the transmit direction 
            foreach (var kmPdu in kMatrixData.Entities.Frame.Relations.IsChildOfKMatrixLPDU.Children(kmFrame))
            {
                // The cluster comes from the frame, not from kmPdu. If the frame has no cluster,
                // nothing is yielded for any of its PDUs.
                var kmPduFrameCluster = kMatrixData.Entities.Frame.Relations.IsParentOfKMatrixCluster.Ancestors(kmFrame).FirstOrDefault();
                // get the cycle repetition of the lpdu and look if it is a transmit frame
                if (kmPduFrameCluster != null)
                {
                    var cycleRepetition = kMatrixData.Entities.LPDU.Data.CycleRepetition.GetValue(kmPdu).Value;
                    // A timing is returned only if it matches the cycle repetition and the frame
                    // is among its parents. A timing that matches several PDUs of the same frame
                    // is yielded once for each of them.
                    foreach (var transmissionModeTiming in this.GetTransmissionModeTimingsOfCycleRepetition(cycleRepetition, kmPduFrameCluster))
                        if (kMatrixData.Entities.LPDU.Relations.IsParentOfKMatrixFrame.Ancestors(transmissionModeTiming).Contains(kmFrame))
                            yield return transmissionModeTiming;
                }
            }
        }

        /// <summary>
        /// Gets the transmission mode timings of the given KMatrix cluster whose cyclic timing repeats every
        /// <paramref name="cycleRepetition"/> communication cycles (repeating time in seconds, gdCycle in microseconds).
        /// </summary>
        private IEnumerable<IObjectBase> GetTransmissionModeTimingsOfCycleRepetition(int cycleRepetition, IObjectBase kmCluster)
        {
            double repetitionTime = cycleRepetition * Convert.ToDouble(kMatrixData.Entities.Cluster.Data.GdCycle.GetValue(kmCluster)) / 1e6;
            var cyclicTimingData = kMatrixData.Entities.CyclicControlledTiming.Data;
            // Repeating times are compared with an absolute tolerance of 1e-9 s because the
            // computed value comes from a floating-point division. A missing maximum value counts
            // as 0. ToList evaluates the query once, when the method is called.
            return kMatrixData.Entities.TransmissionModeTiming.TopNodes.Where(timing =>
                kMatrixData.Entities.Frame.Relations.IsParentOfKMatrixCluster.Ancestors(timing).Contains(kmCluster) &&
                kMatrixData.Entities.TransmissionModeTiming.Relations.IsParentOfKMatrixCyclicControlledTiming.Children(timing).Any(cyclic =>
                    Math.Abs(cyclicTimingData.RepeatingTimeRangeMaxValue.GetValue(cyclic).GetValueOrDefault() - repetitionTime) < 1e-9)).ToList();
        }

        /// <summary>
        /// Gets the frame direction stored in the cache (for optimization reasons).
        /// </summary>
        /// <returns><c>EFrameDirection.FrameError</c> if the frame is not cached; otherwise TX/RX.</returns>
        private EFrameDirection GetTaskFrameDirection(IObjectBase task, IObjectBase frame)
        {
            EFrameDirection result = EFrameDirection.FrameError;
            IDictionary<IObjectBase, EFrameDirection> taskDirections;
            // TryGetValue leaves the out value at the enum's default when the frame is missing,
            // and that default need not be FrameError, so the sentinel is set again explicitly. A
            // missing task and a missing frame both give FrameError.
            if (this.TaskFrameDirectionCache.TryGetValue(task, out taskDirections))
                if (!taskDirections.TryGetValue(frame, out result))
                    result = EFrameDirection.FrameError;
            return result;
        }

        /// <summary>
        /// Removes the frame assigned to a task from the directions.
        /// </summary>
        private void RemoveFrameFromTaskFrameDirection(IObjectBase task, IObjectBase frame)
        {
            IDictionary<IObjectBase, EFrameDirection> taskDirections;
            // Removing the last frame of a task leaves an empty inner dictionary in the cache. The
            // task entry itself is only removed by RemoveTaskFromTaskFrameDirection.
            if (this.TaskFrameDirectionCache.TryGetValue(task, out taskDirections))
                if (taskDirections.ContainsKey(frame))
                    taskDirections.Remove(frame);
        }

        /// <summary>
        /// Removes the given task from the task-frame association cache.
        /// </summary>
        private void RemoveTaskFromTaskFrameDirection(IObjectBase task)
        {
            // only remove the task from the cache when the cache 
            // contains a valid value
            if (this.TaskFrameDirectionCache.ContainsKey(task))
                this.TaskFrameDirectionCache.Remove(task);
        }

        /// <summary>
        /// Sets the direction of a frame in the task-frame cache.
        /// </summary>
        private void SetTaskFrameDirection(IObjectBase task, IObjectBase frame, EFrameDirection frameDirection)
        {
            IDictionary<IObjectBase, EFrameDirection> taskDirections;
            if (!this.TaskFrameDirectionCache.TryGetValue(task, out taskDirections))
            {
                taskDirections = new Dictionary<IObjectBase, EFrameDirection>();
                this.TaskFrameDirectionCache.Add(task, taskDirections);
            }

            // The first direction stored for a task/frame pair wins and a later call does not
            // overwrite it. To change a direction, remove the frame first.
            if (!taskDirections.ContainsKey(frame))
                taskDirections.Add(frame, frameDirection);
        }

        /// <summary>
        /// Checks whether the provided frame is cached in the given task.
        /// </summary>
        private bool TaskFrameDirectionContainsFrame(IObjectBase task, IObjectBase frame)
        {
            bool result = false;
            IDictionary<IObjectBase, EFrameDirection> taskDirections;

            if (this.TaskFrameDirectionCache.TryGetValue(task, out taskDirections))
                if (taskDirections.ContainsKey(frame))
                    result = true;

            return result;
        }

        /// <summary>
        /// Gets a TorneTec Node from the busConfiguration
        /// </summary>
        /// <returns>Returns the Node if exist, else return null</returns>
        private IObjectBase TORNETECNode
        {
            get
            {
                // Returns null when the bus configuration contains no ECU.
                var ecuNode = busCfgData.Entities.ECU.TopNodes.FirstOrDefault();
                return ecuNode;
            }
        }

        /// <summary>
        /// Checks whether the ground state task of the HIL node has the correct timings of its associations.
        /// </summary>
        /// <param name="HILNode">HIL Node</param>
        private bool RecalculateAndCheckTimingGSTWCET(IObjectBase HILNode)
        {
            var busCfgRelation = busCfgData.Entities.ECU.Relations;
            bool taskTimingOk = false;
           
            if (busCfgRelation.IsParentOfBusCfgGroundStateTask.Children(HILNode).Any())
            {
                var gstTask = busCfgRelation.IsParentOfBusCfgGroundStateTask.Children(HILNode).First();

                // WCET is recalculated before the check so that the validity test reads the
                // updated timing. Only the first ground state task is used, and a node without one
                // yields false.
                RecalculateWCET(IdAccessor.GetValue(gstTask), true);

                taskTimingOk = m_torneTecNodeConsistencyChecker.IsTaskTimingValid(IdAccessor.GetValue(gstTask), false, true);
            }

            return taskTimingOk;
        }

        /// <summary>
        /// Checks, whether a hil frame is connected with a implemented task. 
        /// </summary>
        /// <param name="HILFrame">The hil frame.</param>
        /// <returns><c>true</c> if a HIL frame is  connected with a implemented task; otherwise, <c>false</c>.</returns>
        private bool IsFrameAnInputAndConnectedWithTask(IObjectBase HILFrame)
        {
            var result = false;
            var hilFrameRelations = busCfgData.Entities.Frame.Relations;
            var hilInPortRelations = busCfgData.Entities.InPort.Relations;

            // This overload is true if any task is connected to one of the frame's input ports.
            // The overload with a task checks one particular task.
            foreach (var port in hilFrameRelations.IsChildOfBusCfgInPort.Children(HILFrame))
            {
                if (hilInPortRelations.IsChildOfBusCfgCommunicationTask.Children(port).Any())
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks, whether a hil frame is connected with a implemented task. 
        /// </summary>
        /// <param name="HILFrame">The hil frame.</param>
        /// <returns><c>true</c> if a HIL frame is  connected with a implemented task; otherwise, <c>false</c>.</returns>
        private bool IsFrameAnOutputAndConnectedWithTask(IObjectBase HILFrame)
        {
            var result = false;
            var hilFrameRelations= busCfgData.Entities.Frame.Relations;
            var hilOutPortRelations = busCfgData.Entities.OutPort.Relations;

            // This overload is true if any task is connected to one of the frame's output ports.
            foreach (var port in hilFrameRelations.IsChildOfBusCfgOutPort.Children(HILFrame))
            {
                if (hilOutPortRelations.IsChildOfBusCfgCommunicationTask.Children(port).Any())
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks, whether a hil frame is connected with a implemented task. 
        /// </summary>
        /// <param name="HILFrame">The hil frame.</param>
        /// <param name="task">The task.</param>
        /// <returns><c>true</c> if a HIL frame is  connected with a implemented task; otherwise, <c>false</c>.</returns>
        private bool IsFrameAnInputAndConnectedWithTask(IObjectBase HILFrame, IObjectBase task)
        {
            var result = false;
            var hilFrameRelations = busCfgData.Entities.Frame.Relations;
            var hilCommTaskRelations = busCfgData.Entities.CommunicationTask.Relations;

            foreach (var port in hilFrameRelations.IsChildOfBusCfgInPort.Children(HILFrame))
            {
                // Only the given task's input ports are compared with the frame's ports.
                if (hilCommTaskRelations.IsParentOfBusCfgInPort.Children(task).Contains(port))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks, whether a hil frame is connected with a implemented task. 
        /// </summary>
        /// <param name="HILFrame">The hil frame.</param>
        /// <param name="task">The task.</param>
        /// <returns><c>true</c> if a HIL frame is  connected with a implemented task; otherwise, <c>false</c>.</returns>
        private bool IsFrameAnOutputAndConnectedWithTask(IObjectBase HILFrame, IObjectBase task)
        {
            var result = false;
            var hilFrameRelations = busCfgData.Entities.Frame.Relations;
            var hilCommTaskRelations = busCfgData.Entities.CommunicationTask.Relations;

            foreach (var port in hilFrameRelations.IsChildOfBusCfgOutPort.Children(HILFrame))
            {
                // Only the given task's output ports are compared with the frame's ports.
                if (hilCommTaskRelations.IsParentOfBusCfgOutPort.Children(task).Contains(port))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// To determine if a KM ECU is an XCP ECU
        /// </summary>
        private bool IsXcpEcu(IObjectBase ecu)
        {
            var kmFrameData = kMatrixData.Entities.Frame.Data;
            EFrameContentType contentType;

            // Returns on the first XCP frame found. An ECU without ports or frames is not treated
            // as XCP.
            foreach (var portOfKmEcu in kMatrixData.Entities.ECU.Relations.IsParentOfKMatrixAbstractPort.Children(ecu))
            {
                foreach (var frame in kMatrixData.Entities.AbstractPort.Relations.IsParentOfKMatrixFrame.Children(portOfKmEcu))
                {
                    contentType = kmFrameData.FrameContentType.GetValue(frame).Value;
                    if (
                        contentType == EFrameContentType.XCP ||
                        contentType == EFrameContentType.XCP_with_Padding
                       )
                        return true;
                }
            }

            return false;
        }

        #endregion
    }
}
