/*
 * Assigns a signal instance to a communication task through a port, then re-estimates task timing
 * and undoes the assignment if the timing no longer holds. The signal's frame is attached as a Tx
 * frame to the task GetCorrectTask picks with "ExitCode" for an out port, otherwise as an Rx frame
 * to the one it picks with "EntryCode". The port is then linked and WCET values are re-estimated
 * with TimingAnalyzer. Failed validation rolls back through RemoveSignalFromTask unless
 * assignAfterRemove is set. A kept assignment triggers a payload-length check and, for a newly
 * attached input frame, WCET recalculation of the tasks receiving it.
 */
using System;
using System.Linq;

using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using TorneTec.Hbc.Data;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended, IdSPACENodeConfigurationSupporter
    {
        #region Methods
        /// <summary>
        /// Returns true when the assignment is kept; false when timing validation rejected it or,
        /// for a non-automatic call, when no target task was found. Incompatible signals raise
        /// ArgumentException and an unknown port raises EntityDoesNotExistException, both before
        /// any data is changed.
        /// </summary>
        internal bool AssignSignalToTask(string taskId, string signalInstanceId, string portId, bool automaticCall, bool assignAfterRemove, bool silentMode)
        {
            bool boolReturn = true;
            // The task named by the caller; the frame may end up on a different task chosen from
            // it, but WCET and offset are always re-estimated here.
            IObjectBase currentCommunicationTask = busCfgData.Entities.AbstractTask.GetEntity(taskId);
            IObjectBase task;
            // Records whether the frame already belonged to the target task, so the recalculation
            // of receiving tasks at the end runs only for a newly attached frame.
            bool wasAssigned = false;

            // Cache some accessors inorder to improve performance
            IDataAccessor<string> nameAccessor = busCfgData.Entities.Element.Data.ShortName;
            IBusCfgAbstractTaskRelations abstractTaskRelations = busCfgData.Entities.AbstractTask.Relations;
            IBusCfgAbstractTaskData abstractTaskData = busCfgData.Entities.AbstractTask.Data;
            IBusCfgECUData eCUData = busCfgData.Entities.ECU.Data;
            IBusCfgSignalInstanceRelations signalInstanceRelations = busCfgData.Entities.SignalInstance.Relations;
            IBusCfgCommunicationTaskRelations communicationTaskRelations = busCfgData.Entities.CommunicationTask.Relations;
            IBusCfgCommunicationTaskData communincationTaskData = busCfgData.Entities.CommunicationTask.Data;

            // Get information about Board and Controller

            IObjectBase topNode = abstractTaskRelations.IsChildOfBusCfgECU.Children(currentCommunicationTask).First();
            ESupportedBoardType boardType = eCUData.BoardType.GetValue(topNode).Value;
            ESupportedIOBoardType ioBoardType = eCUData.IOBoardType.GetValue(topNode).Value;
            ESupportedCCType cCType = eCUData.CCType.GetValue(topNode).Value;

            // Check compatibility
            try
            {
                if (!this.m_torneTecNodeConsistencyChecker.IsSignalWithTaskCompatible(signalInstanceId, taskId, portId, silentMode))
                {         
                    // The consistency checker decides compatibility from signal, task and port;
                    // only a false result is turned into this exception.
                    throw new ArgumentException("Incompatible signal");                       
                }
            }
            catch (Exception )
            {
                throw;                
            }

            IObjectBase signalInstance;

            signalInstance = busCfgData.Entities.SignalInstance.GetEntity(signalInstanceId);

            IObjectBase port;
            if (!busCfgData.Entities.AbstractPort.ContainsEntity(portId))
            {
                throw new EntityDoesNotExistException(portId);
            }

            port = busCfgData.Entities.AbstractPort.GetEntity(portId);

            IObjectBase frame;

            // The signal instance's first parent frame is what is actually attached; the signal
            // itself is not linked to the task.
            frame = signalInstanceRelations.IsChildOfBusCfgFrame.Children(signalInstance).First();
            // Port direction picks both the task role and whether the frame is assigned as Tx or
            // Rx.
            if (busCfgData.Entities.OutPort.CanHandleEntity(port))
            {
                task = GetCorrectTask("ExitCode", currentCommunicationTask);
                if (task != null)
                {
                    wasAssigned = communicationTaskRelations.IsParentOfBusCfgFrame.Children(task).Contains(frame);
                    this.AssignTxFrameToTask(task, frame);

                }

            }
            else
            {
                task = GetCorrectTask("EntryCode", currentCommunicationTask);
                if (task != null)
                {
                    wasAssigned = communicationTaskRelations.IsParentOfBusCfgFrame.Children(task).Contains(frame);
                    this.AssignRxFrameToTask(task, frame);
                }
            }

            if (task != null)
            {
                // Timing values captured before any change, so a rejected assignment can restore
                // them exactly.
                uint oldWCET = abstractTaskData.WCET.GetValue(currentCommunicationTask).Value;
                uint oldOffset = abstractTaskData.Offset.GetValue(currentCommunicationTask).Value;

                // The port goes to the chosen task, which may differ from the requested one.
                communicationTaskRelations.IsParentOfBusCfgAbstractPort.Add(port, task);

                abstractTaskData.WCET.SetValue(currentCommunicationTask, TimingAnalyzer.EstimateTaskWCET(busCfgData, kMatrixData, currentCommunicationTask, boardType, ioBoardType, cCType, this.m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave(), this.m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()));

                // When the frame went to another task, that task's WCET must be re-estimated too.
                if (task != currentCommunicationTask)
                {
                    abstractTaskData.WCET.SetValue(task, TimingAnalyzer.EstimateTaskWCET(busCfgData, kMatrixData, task, boardType, ioBoardType, cCType, this.m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave(), this.m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()));
                }
                else
                {
                    ECommunciationTaskType taskType;
                    taskType = communincationTaskData.TaskType.GetValue(currentCommunicationTask).Value;
                    ECommunciationTaskType taskType2;
                    taskType2 = communincationTaskData.TaskType.GetValue(currentCommunicationTask).Value;

                    // For deliver tasks assigned directly, the offset is pulled back by as much as
                    // the WCET grew, keeping the task's end point fixed.
                    if ((taskType == ECommunciationTaskType.StaticDeliverTask) || (taskType2 == ECommunciationTaskType.DynamicDeliverTask))
                    {
                        // Example: oldOffset 10, oldWCET 5, new WCET 8; since 10 > 8 - 5 = 3, the
                        // new offset is (10 - 8) + 5 = 7. With oldOffset 2 and the same WCETs, 2 >
                        // 3 fails and the offset stays 2.
                        if ((oldOffset > (Convert.ToInt32(communincationTaskData.WCET.GetValue(currentCommunicationTask).Value, formatProvider) - Convert.ToInt32(oldWCET, formatProvider))))
                        {

                            communincationTaskData.Offset.SetValue(currentCommunicationTask, ((oldOffset - communincationTaskData.WCET.GetValue(currentCommunicationTask).Value) + oldWCET));
                        }
                    }
                }

                // Automatic calls are checked with the wizard task rule; manual calls with the
                // task timing check.
                if (automaticCall)
                {
                    if (!this.m_torneTecNodeConsistencyChecker.IsWizardTaskValid(currentCommunicationTask, true, this.m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave()))
                    {
                        // With assignAfterRemove set, an invalid result is accepted and nothing is
                        // rolled back.
                        if (!assignAfterRemove)
                        {
                            boolReturn = false;
                            // Rolls back the frame and port links first, then puts back the WCET
                            // and offset captured before the change.
                            this.RemoveSignalFromTask(taskId, signalInstanceId, portId, automaticCall, true, silentMode);
                            abstractTaskData.WCET.SetValue(currentCommunicationTask, oldWCET);
                            abstractTaskData.Offset.SetValue(currentCommunicationTask, oldOffset);
                        }
                    }
                }
                else
                {
                    if (!this.m_torneTecNodeConsistencyChecker.IsTaskTimingValid(IdAccessor.GetValue(currentCommunicationTask), false, true))
                    {
                        if (!assignAfterRemove)
                        {
                            boolReturn = false;
                            this.RemoveSignalFromTask(taskId, signalInstanceId, portId, automaticCall, true, silentMode);
                            abstractTaskData.WCET.SetValue(currentCommunicationTask, oldWCET);
                            abstractTaskData.Offset.SetValue(currentCommunicationTask, oldOffset);

                            // Only the manual path reports a capacity message on rejection, and
                            // only outside silent mode; it names the signal's parent and the task.
                            if (!silentMode)
                            {
                                this.m_SendMessage(MessageIDList.OVERALLCYCLECAPACITYEXCEEDED, MessagePriority.High, this, nameAccessor.GetValue(signalInstanceRelations.IsChildOfBusCfgSignal.Children(signalInstance).First()), nameAccessor.GetValue(currentCommunicationTask));
                            }
                            // The other task's WCET is re-estimated after the removal so it no
                            // longer counts the removed frame.
                            if (task != currentCommunicationTask)
                                abstractTaskData.WCET.SetValue(task, TimingAnalyzer.EstimateTaskWCET(busCfgData, kMatrixData, task, boardType, ioBoardType, cCType, this.m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave(), this.m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()));
                        }
                    }
                }

            }
            else
            {
                // No suitable task was found; an automatic call still returns true, a manual call
                // fails and may report it.
                if (!automaticCall)
                {
                    boolReturn = false;
                    if (!silentMode)
                    {
                        this.m_SendMessage(MessageIDList.OVERALLCYCLECAPACITYEXCEEDED, MessagePriority.High, this, nameAccessor.GetValue(signalInstanceRelations.IsChildOfBusCfgSignal.Children(signalInstance).First()), nameAccessor.GetValue(currentCommunicationTask));
                    }
                }

            }

            if (boolReturn)
            {
                // A payload length problem is reported but does not reject the assignment or
                // change the return value.
                if (!m_torneTecNodeConsistencyChecker.CheckCompatibilityOfFramePayloadLength(frame))
                {
                    // Automatic calls report even in silent mode.
                    if ((!silentMode) || (automaticCall))
                    {
                        m_torneTecNodeConsistencyChecker.ReportSignalInstanceOfTooBigPayloadFrame(signalInstance);
                    }
                }
            }
            if (boolReturn)
            {
                if (!wasAssigned)
                {
                    // Receiving tasks are only updated when the frame is an input already
                    // connected with a task.
                    if (IsFrameAnInputAndConnectedWithTask(frame))
                    {
                        IObjectBase firstSimulatedTask;
                        // Every top-level communication task holding the frame in a non-Tx
                        // direction gets its WCET recalculated.
                        foreach (IObjectBase communicationTask in busCfgData.Entities.CommunicationTask.TopNodes)
                        {
                            if (TaskFrameDirectionContainsFrame(communicationTask, frame))
                            {
                                if (GetTaskFrameDirection(communicationTask, frame) != EFrameDirection.Tx)
                                {
                                    firstSimulatedTask = null;
                                    // The recalculation targets the task's first application task
                                    // parent when one exists, otherwise the communication task
                                    // itself.
                                    if (communicationTaskRelations.IsChildOfBusCfgApplicationTask.Children(communicationTask).Any())
                                    {
                                        firstSimulatedTask = communicationTaskRelations.IsChildOfBusCfgApplicationTask.Children(communicationTask).First();
                                    }
                                    if (firstSimulatedTask != null)
                                    {
                                        this.RecalculateWCET(IdAccessor.GetValue(firstSimulatedTask));
                                    }
                                    else
                                    {
                                        this.RecalculateWCET(IdAccessor.GetValue(communicationTask));
                                    }
                                }
                            }
                        }
                    }
                }
            }


            // False only when a rollback happened or a manual call found no target task.
            return boolReturn;
        }

        #endregion
    }
}
