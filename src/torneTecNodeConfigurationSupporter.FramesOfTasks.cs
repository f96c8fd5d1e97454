/*
 * Keeps the links between HIL frames, ports, LPDUs and communication tasks consistent in the bus
 * configuration data (busCfgData), with K-matrix frame data (kMatrixData) consulted for sync and
 * startup flags. RemoveFrameFromConfiguration drives the teardown path. It detaches the frame from
 * its task through RemoveFrameFromTask, deletes the HIL port and then the frame once no port holds
 * it. It then deletes LPDUs left without frames, or repairs their key frame type, and recalculates
 * WCET of the affected tasks. AssignTxFrameToTask and AssignRxFrameToTask add frame and LPDU
 * relations to a task and record a per-task frame direction. CheckAndRemoveFrameFromTask undoes
 * those relations and then calls UpdateHILFrameDirection, which rebuilds the direction from the
 * task's ports. GetCorrectTask resolves an application task to a named communication task, and
 * GetFTComTaskCCode builds a task function name from task timing values.
 */
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Internal.Handler;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using TorneTec.Hbc.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// Cluster configuration supporter wich implements the IdSPACENodeConfigurationSupporter interface.
    /// </summary>
    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended, IdSPACENodeConfigurationSupporter
    {
        #region Public interface methods

        /// <summary>
        /// removes a specific oder defined frame from a configuration.
        /// </summary>
        /// <param name="frame">frame that needs to be removed.</param>
        /// <param name="HILPort">HIL Port where the frame belongs to (that port has to be owned by this configuration).</param>
        private void RemoveFrameFromConfiguration(IObjectBase frame, IObjectBase HILPort)
        {
            // Local shortcuts to entity tables and relations; every query goes to the live data,
            // so later checks see the deletions made earlier in this method.
            var BusCfgFrameRelations = busCfgData.Entities.Frame.Relations;
            var BusCfgFrameData = busCfgData.Entities.Frame.Data;
            var BusCfgFrame = busCfgData.Entities.Frame;
            var KMatrixFrameData = kMatrixData.Entities.Frame.Data;
            var BusCfgAbstractPortRelations = busCfgData.Entities.AbstractPort.Relations;
            var BusCfgInPortRelations = busCfgData.Entities.InPort.Relations;
            var BusCfgOutPortRelations = busCfgData.Entities.OutPort.Relations;
            var BusCfgOutPortData = busCfgData.Entities.OutPort.Data;
            var BusCfgLPDURelations = busCfgData.Entities.LPDU.Relations;
            var BusCfgLPDUData = busCfgData.Entities.LPDU.Data;
            var BusCfgLPDU = busCfgData.Entities.LPDU;

            // The LPDUs are collected before any deletion so they are still known after the frame
            // itself has been deleted further down.
            var LPDUs = new List<IObjectBase>();
            foreach (var lPDU in BusCfgFrameRelations.IsChildOfBusCfgLPDU.Children(frame))
                LPDUs.Add(lPDU);

            // While the frame still carries signal instances nothing is removed at all and the
            // method ends without changes.
            if (!BusCfgFrameRelations.IsParentOfBusCfgSignalInstance.Children(frame).Any())
            {
                IObjectBase CommunicationTask;
                // Only the first communication task the port belongs to is used; without one, the
                // task step is skipped and removal continues with the port.
                if (BusCfgAbstractPortRelations.IsChildOfBusCfgCommunicationTask.Children(HILPort).Any())
                    CommunicationTask = BusCfgAbstractPortRelations.IsChildOfBusCfgCommunicationTask.Children(HILPort).First();
                else
                    CommunicationTask = null;

                if (CommunicationTask != null)
                {
                    RemoveFrameFromTask(IdAccessor.GetValue(CommunicationTask), IdAccessor.GetValue(frame), IdAccessor.GetValue(HILPort));
                    // If the port is still a child of the task after RemoveFrameFromTask, the
                    // method returns here and leaves the port, frame and LPDUs in place.
                    if (BusCfgAbstractPortRelations.IsChildOfBusCfgCommunicationTask.Children(HILPort).Contains(CommunicationTask))
                        return;
                }

                //Remove HIL Port
                if (busCfgData.Entities.AbstractPort.ContainsEntity(IdAccessor.GetValue(HILPort)))
                {
                    // The second-channel counterpart is removed through the relation matching the
                    // port kind, in-port relation for in-ports and out-port relation otherwise.
                    if (busCfgData.Entities.InPort.CanHandleEntity(HILPort))
                        RemoveRelatedElementOnTheSecondChannel(HILPort, BusCfgInPortRelations.RelatedHILInPortOnTheSecondChannel);
                    else
                        RemoveRelatedElementOnTheSecondChannel(HILPort, BusCfgOutPortRelations.RelatedHILOutPortOnTheSecondChannel);

                    // For out-ports, an existing separate membership of the port's ECU is
                    // undefined before the port is deleted, while ECUId can still be read from it.
                    if (busCfgData.Entities.OutPort.CanHandleEntity(HILPort))
                    {
                        String ecuId = BusCfgOutPortData.ECUId.GetValue(HILPort);
                        IObjectBase oldMembership = ((MembershipHandler)((FlexRayConfigurationManager)m_ConfigurationManager).GetCCMembershipHandler()).GetMembership(ecuId);
                        if (oldMembership != null)
                            ((FlexRayConfigurationManager)m_ConfigurationManager).GetCCMembershipHandler().UndefineSeparateHilPortMembership(HILPort, oldMembership);
                    }

                    busCfgData.Entities.AbstractPort.Delete(HILPort);
                }



                // The frame is deleted only when neither an in-port nor an out-port still holds it
                // and it has not already been removed from the frame table.
                if (!BusCfgFrameRelations.IsChildOfBusCfgInPort.Children(frame).Any()
                     && !BusCfgFrameRelations.IsChildOfBusCfgOutPort.Children(frame).Any()
                     && busCfgData.Entities.Frame.ContainsEntity(IdAccessor.GetValue(frame)))
                {
                    RemoveRelatedElementOnTheSecondChannel(frame, BusCfgFrameRelations.RelatedHILFrameOnTheSecondChannel);
                    // Both CRC algorithm ids are read before Delete; the CRC algorithm list is
                    // rebuilt only when at least one of them was set, avoiding a rebuild for
                    // frames without CRC.
                    bool frameHasCrcAlgoSet = (BusCfgFrameData.RXCRCAlgorithmId.GetValue(frame) != null || BusCfgFrameData.TXCRCAlgorithmId.GetValue(frame) != null);
                    busCfgData.Entities.Frame.Delete(frame);

                    if (frameHasCrcAlgoSet)
                        CRCHelper.RebuildCRCAlgorithmList((m_ConfigurationManager as FlexRayConfigurationManager));
                }

                // Each LPDU collected at the start is handled by whether any HIL frame is still
                // its child after the deletions above.
                foreach (var LPDU in LPDUs)
                {
                    if (!BusCfgLPDURelations.IsParentOfBusCfgFrame.Children(LPDU).Any())
                    {
                        // The returned second-channel LPDU, when there is one, has its common TX
                        // buffer mode reset because its partner is being removed.
                        var relatedLPDU = RemoveRelatedElementOnTheSecondChannel(LPDU, BusCfgLPDURelations.RelatedHILLPDUOnTheSecondChannel);

                        if (relatedLPDU != null)
                        {
                            ResetLPDUCommonTXBufferMode(relatedLPDU);
                        }
                        // WCET of every task holding the LPDU is recalculated while the LPDU still
                        // exists and its task relation can be enumerated, before the Delete below.
                        foreach (var HILTask in BusCfgLPDURelations.IsChildOfBusCfgCommunicationTask.Children(LPDU))
                        {
                            RecalculateWCET(IdAccessor.GetValue(HILTask));
                        }

                        busCfgData.Entities.LPDU.Delete(LPDU);
                    }
                    else//there are still HIL Frames connected to the LPDU
                    {
                        // The LPDU may already be gone from the table even though frames were
                        // found for it, so the key frame type repair is skipped then.
                        if (BusCfgLPDU.ContainsEntity(IdAccessor.GetValue(LPDU)))//LPDU still exists
                        {
                            // Repair only applies when the LPDU's key frame type is not already
                            // Startup and no out-port owns the LPDU.
                            if (!(BusCfgLPDUData.FlexRayKeyFrameType.GetValue(LPDU) == EFlexRayKeySlotType.Startup))//LPDU was not a startupframe
                            {
                                if (!BusCfgLPDURelations.IsChildOfBusCfgOutPort.Children(LPDU).Any())
                                {
                                    foreach (var HILFrame in BusCfgLPDURelations.IsParentOfBusCfgFrame.Children(LPDU))
                                    {
                                        if (BusCfgFrame.ContainsEntity(IdAccessor.GetValue(HILFrame))) //HIL Frame still exists
                                        {
                                            //since we are currently updating the LPDU, the HIL frame might already have been deleted (in a previous step of this loop), but the LPDU still might be in the loop, if another HIL frame is in the same LPDU.
                                            IObjectBase KMatrixFrame = BusCfgFrameRelations.ECUFrameRef.Children(HILFrame).First();
                                            // The first existing frame whose K-matrix frame is
                                            // neither sync nor startup gets key frame type Startup
                                            // through parameter access; the break limits this to
                                            // one frame per LPDU. ECUFrameRef must yield a
                                            // K-matrix frame here, since First() throws on an
                                            // empty sequence.
                                            if (KMatrixFrameData.IsSyncFrame.GetValue(KMatrixFrame) == false && KMatrixFrameData.IsStartUpFrame.GetValue(KMatrixFrame) == false)
                                            {
                                                ((FlexRayConfigurationManager)m_ConfigurationManager).GetParameterAccess().SetParameter(HILFrame, BusCfgFrameData.FlexRayKeyFrameType, (EFlexRayKeySlotType?)EFlexRayKeySlotType.Startup);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Tasks holding a remaining LPDU get their WCET recalculated as well, as
                        // the LPDU lost one of its frames.
                        foreach (var HILTask in BusCfgLPDURelations.IsChildOfBusCfgCommunicationTask.Children(LPDU))
                        {
                            RecalculateWCET(IdAccessor.GetValue(HILTask));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// returns the correct task for a given task
        /// </summary>
        /// <param name="taskName">task name of the correct task</param>
        /// <param name="task">task in which the correct task is contained</param>
        /// <returns>correct task</returns>
        private IObjectBase GetCorrectTask(String taskName, IObjectBase task)
        {
            // For an application task, the child communication tasks are scanned for ShortName
            // equal to taskName; the loop has no break, so with several matches the last one is
            // returned. Any other task is returned unchanged.
            var BusCfgApplicationTaskRelations = busCfgData.Entities.ApplicationTask.Relations;
            var BusCfgApplicationTaskData = busCfgData.Entities.ApplicationTask.Data;
            var BusCfgCommunicationTaskData = busCfgData.Entities.CommunicationTask.Data;
            IObjectBase correctTask = null;

            if (busCfgData.Entities.ApplicationTask.CanHandleEntity(task))
            {
                foreach (IObjectBase commTask in BusCfgApplicationTaskRelations.IsParentOfBusCfgCommunicationTask.Children(task))
                {
                    if (BusCfgCommunicationTaskData.ShortName.GetValue(commTask) == taskName)
                    {
                        correctTask = commTask;
                    }
                }

                if (correctTask == null)
                {
                    // The new task is placed on the ECU that is the application task's first ECU
                    // parent (First() requires one) and inherits the application task's offset.
                    String ECUId = IdAccessor.GetValue(BusCfgApplicationTaskRelations.IsChildOfBusCfgECU.Children(task).First());
                    uint offset = Convert.ToUInt32(BusCfgApplicationTaskData.Offset.GetValue(task));
                    // CreateTask may return null; then no relation is added and null is returned
                    // to the caller.
                    correctTask = CreateTask(ECUId, ETaskType.E2ECommunication, ECommunciationTaskType.FT, taskName, false, offset, false, true);
                    if (correctTask != null)
                        BusCfgApplicationTaskRelations.IsParentOfBusCfgCommunicationTask.Add(correctTask, task);
                }
            }
            else
            {
                correctTask = task;
            }
            return correctTask;
        }


        /// <summary>
        /// Assigns a frame to a task as Tx frame
        /// </summary>
        /// <param name="task">task to which the frame should be assigned.</param>
        /// <param name="HILFrame">frame which should be assigned.</param>
        private void AssignTxFrameToTask(IObjectBase task, IObjectBase HILFrame)
        {
            // A null task is ignored. A frame new to the task is recorded as Tx and linked, and
            // each of its LPDUs is linked to the task if missing, so the task's LPDUs cover all
            // its frames.
            var BusCfgCommunicationTaskRelations = busCfgData.Entities.CommunicationTask.Relations;
            var BusCfgFrameRelations = busCfgData.Entities.Frame.Relations;
            if (task != null)
            {
                if (!BusCfgCommunicationTaskRelations.IsParentOfBusCfgFrame.Children(task).Contains(HILFrame))
                {
                    SetTaskFrameDirection(task, HILFrame, EFrameDirection.Tx);
                    BusCfgCommunicationTaskRelations.IsParentOfBusCfgFrame.Add(HILFrame, task);

                    foreach (IObjectBase LPDU in BusCfgFrameRelations.IsChildOfBusCfgLPDU.Children(HILFrame))
                    {
                        if (!BusCfgCommunicationTaskRelations.IsParentOfBusCfgLPDU.Children(task).Contains(LPDU))
                            BusCfgCommunicationTaskRelations.IsParentOfBusCfgLPDU.Add(LPDU, task);
                    }
                }
                else
                {
                    // For a frame already in the task, Rx is upgraded to TxRx; Tx or TxRx stays as
                    // it is, so calling this twice changes nothing.
                    if (GetTaskFrameDirection(task, HILFrame) == EFrameDirection.Rx)
                    {
                        // The old entry is removed before TxRx is set so the frame is kept under a
                        // single direction only.
                        RemoveFrameFromTaskFrameDirection(task, HILFrame);
                        SetTaskFrameDirection(task, HILFrame, EFrameDirection.TxRx);
                    }
                }
            }
        }

        /// <summary>
        /// Assigns a frame to a task as Rx frame
        /// </summary>
        /// <param name="task">task to which the frame should be assigned.</param>
        /// <param name="HILFrame">frame which should be assigned.</param>
        private void AssignRxFrameToTask(IObjectBase task, IObjectBase HILFrame)
        {
            // Mirrors the Tx case: a new frame is recorded as Rx and its LPDUs are linked to the
            // task when not yet present.
            var BusCfgCommunicationTaskRelations = busCfgData.Entities.CommunicationTask.Relations;
            var BusCfgFrameRelations = busCfgData.Entities.Frame.Relations;
            if (task != null)
            {
                if (!BusCfgCommunicationTaskRelations.IsParentOfBusCfgFrame.Children(task).Contains(HILFrame))
                {
                    SetTaskFrameDirection(task, HILFrame, EFrameDirection.Rx);
                    BusCfgCommunicationTaskRelations.IsParentOfBusCfgFrame.Add(HILFrame, task);

                    foreach (IObjectBase LPDU in BusCfgFrameRelations.IsChildOfBusCfgLPDU.Children(HILFrame))
                    {
                        if (!BusCfgCommunicationTaskRelations.IsParentOfBusCfgLPDU.Children(task).Contains(LPDU))
                            BusCfgCommunicationTaskRelations.IsParentOfBusCfgLPDU.Add(LPDU, task);
                    }
                }
                else
                {
                    // An existing Tx frame is upgraded to TxRx; Rx or TxRx is left unchanged.
                    if (GetTaskFrameDirection(task, HILFrame) == EFrameDirection.Tx)
                    {
                        RemoveFrameFromTaskFrameDirection(task, HILFrame);
                        SetTaskFrameDirection(task, HILFrame, EFrameDirection.TxRx);
                    }
                }
            }
        }

        /// <summary>
        /// updates the frame direction in a task so that it is TxRx when a port is Rx and Tx is set and vice versa.
        /// </summary>
        /// <param name="task">task in which the local frame is contained.</param>
        /// <param name="HILFrame">HIL frame which needs to be checked for the direction.</param>
        private void UpdateHILFrameDirection(IObjectBase task, IObjectBase HILFrame)
        {
            // Direction comes from the task's ports: Rx if any in-port of the task holds the
            // frame, Tx if any out-port does.
            var BusCfgCommunicationTaskRelations = busCfgData.Entities.CommunicationTask.Relations;
            var BusCfgInPortRelations = busCfgData.Entities.InPort.Relations;
            var BusCfgOutPortRelations = busCfgData.Entities.OutPort.Relations;
            bool isTx = false;
            bool isRx = false;

            foreach (IObjectBase port in BusCfgCommunicationTaskRelations.IsParentOfBusCfgInPort.Children(task))
            {
                if (BusCfgInPortRelations.IsParentOfBusCfgFrame.Children(port).Contains(HILFrame))
                {
                    isRx = true;
                }
            }

            foreach (IObjectBase port in BusCfgCommunicationTaskRelations.IsParentOfBusCfgOutPort.Children(task))
            {
                if (BusCfgOutPortRelations.IsParentOfBusCfgFrame.Children(port).Contains(HILFrame))
                {
                    isTx = true;
                }
            }

            //remove frame from frame direction list, so that it can be added in the correct list afterwards
            if (TaskFrameDirectionContainsFrame(task, HILFrame))
            {
                RemoveFrameFromTaskFrameDirection(task, HILFrame);
            }

            //move frame to correct frame direction list
            if (isRx && isTx)
            {
                SetTaskFrameDirection(task, HILFrame, EFrameDirection.TxRx);
            }
            else
            {
                if (isRx)
                {
                    SetTaskFrameDirection(task, HILFrame, EFrameDirection.Rx);
                }
                else
                {
                    // With neither flag set the frame ends with no direction entry at all, since
                    // any old entry was removed above.
                    if (isTx)
                    {
                        SetTaskFrameDirection(task, HILFrame, EFrameDirection.Tx);
                    }
                }
            }
        }



        /// <summary>
        /// checks if a frame can actually be removed from a task.
        /// </summary>
        /// <param name="task">task where the frame is to be removed from.</param>
        /// <param name="HILFrame">HIL frame that is to be removed from the task.</param>
        private void CheckAndRemoveFrameFromTask(IObjectBase task, IObjectBase HILFrame)
        {
            var BusCfgFrameRelations = busCfgData.Entities.Frame.Relations;
            var BusCfgCommunicationTaskRelations = busCfgData.Entities.CommunicationTask.Relations;
            var BusCfgInPortRelations = busCfgData.Entities.InPort.Relations;


            var BusCfgOutPortRelations = busCfgData.Entities.OutPort.Relations;



            //check if frame is connected to any ports under task
            int connected = 0;
            // The counter sums matching in-ports and out-ports, but only whether it is zero is
            // used.
            foreach (IObjectBase port in BusCfgCommunicationTaskRelations.IsParentOfBusCfgInPort.Children(task))
            {
                if (BusCfgInPortRelations.IsParentOfBusCfgFrame.Children(port).Contains(HILFrame))
                {
                    connected = connected + 1;
                }
            }
            foreach (IObjectBase port in BusCfgCommunicationTaskRelations.IsParentOfBusCfgOutPort.Children(task))
            {
                if (BusCfgOutPortRelations.IsParentOfBusCfgFrame.Children(port).Contains(HILFrame))
                {
                    connected = connected + 1;
                }
            }

            if (connected == 0)//no connection to ports under task
            {
                // The frame relation is removed first so the LPDU scan below only sees the task's
                // remaining frames.
                BusCfgCommunicationTaskRelations.IsParentOfBusCfgFrame.Remove(HILFrame, task);

                foreach (IObjectBase LPDU in BusCfgFrameRelations.IsChildOfBusCfgLPDU.Children(HILFrame))
                {
                    bool isConnected = false;
                    // An LPDU stays linked to the task as long as another frame of the task still
                    // belongs to it; for example, two frames sharing one LPDU keep it linked after
                    // one is removed.
                    foreach (IObjectBase frame in BusCfgCommunicationTaskRelations.IsParentOfBusCfgFrame.Children(task))
                    {
                        if (BusCfgFrameRelations.IsChildOfBusCfgLPDU.Children(frame).Contains(LPDU))
                        {
                            isConnected = true;
                            break;
                        }
                    }

                    if (!isConnected)//not connected
                        BusCfgCommunicationTaskRelations.IsParentOfBusCfgLPDU.Remove(LPDU, task);
                }
            }

            // Runs in both cases; after a full detach no port holds the frame, so its direction
            // entry is simply dropped.
            UpdateHILFrameDirection(task, HILFrame);
        }


        /// <summary>
        /// returns the C code for a given FT COM task.
        /// </summary>
        /// <param name="FTComTask">FT COM Task.</param>
        /// <returns>C code for the FT COM task.</returns>
        private string GetFTComTaskCCode(IObjectBase FTComTask)
        {
            // i.e. dsftcom_task_at_<offset>_<base cycle>_<cycle repetition>

            var BusCfgCommunicationTaskData = busCfgData.Entities.CommunicationTask.Data;
            string code;
            string baseCycle;
            string cycleRepetition;
            string offset;

            // Nullable values format as an empty string when null, leaving an empty segment in the
            // resulting name.
            int? baseCycleValue = BusCfgCommunicationTaskData.BaseCycle.GetValue(FTComTask);
            baseCycle = baseCycleValue.ToString();

            int? cycleRepetitionValue = BusCfgCommunicationTaskData.CycleRepetition.GetValue(FTComTask);
            cycleRepetition = cycleRepetitionValue.ToString();

            uint? offsetValue = BusCfgCommunicationTaskData.Offset.GetValue(FTComTask);
            offset = offsetValue.ToString();

            // Offset comes first despite being read last; for offset 5, base cycle 0 and cycle
            // repetition 4 the result is dsftcom_task_at_5_0_4.
            code = string.Format("dsftcom_task_at_{0}_{1}_{2}", offset, baseCycle, cycleRepetition);

            return code;
        }




        #endregion



    }
}
