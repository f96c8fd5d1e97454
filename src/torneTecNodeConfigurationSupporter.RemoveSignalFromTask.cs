/*
 * Detaches a signal instance, reached through a given port, from a task in the bus configuration
 * and then repairs the timing data that depends on it. After checking that the signal instance,
 * task and port exist and are linked, it picks the communication task that actually holds the
 * port, unlinks the port, drops the frame if nothing else needs it, and removes the emptied task
 * or re-estimates the affected WCETs. When the frame is an input still tied to a task, the tasks
 * receiving it get their WCET recalculated. If the configuration then fails its consistency check,
 * the old timing values are restored and the signal is assigned back to the task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.FlexRayMM.FlexRayDataModel;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
using torneTec.FlexRayMM.MessageManager.Interfaces;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
    {
        /// <summary>
        /// Throws EntityDoesNotExistException for an unknown signal instance, task or port id, and
        /// ArgumentException when the port is not linked to both the signal instance and the
        /// resolved task. removeAfterAssignment disables the rollback at the end, and silentMode
        /// only suppresses the out-of-task-memory message. automaticCall is not read in this
        /// method.
        /// </summary>
        internal void RemoveSignalFromTask(string taskId, string signalInstanceId, string portId, bool automaticCall, bool removeAfterAssignment, bool silentMode)
        {
            if (!busCfgData.Entities.SignalInstance.ContainsEntity(signalInstanceId))
            {
                throw new EntityDoesNotExistException(signalInstanceId);
            }
            if (!busCfgData.Entities.AbstractTask.ContainsEntity(taskId))
            {
                throw new EntityDoesNotExistException(taskId);
            }

            // Short names are read through this accessor only for the message arguments at the
            // end.
            IDataAccessor<string> busCfgData1 = busCfgData.Entities.Element.Data.ShortName;
            IBusCfgSignalInstanceRelations busCfgSignalInstanceRelations1 = busCfgData.Entities.SignalInstance.Relations;
            IBusCfgECUData busCfgECUData1 = busCfgData.Entities.ECU.Data;
            IBusCfgAbstractPortRelations busCfgAbstractPortRelations1 = busCfgData.Entities.AbstractPort.Relations;
            IBusCfgAbstractTaskRelations busCfgAbstractTaskRelations1 = busCfgData.Entities.AbstractTask.Relations;
            IBusCfgAbstractTaskData busCfgAbstractTaskData1 = busCfgData.Entities.AbstractTask.Data;
            IBusCfgCommunicationTaskRelations busCfgCommunicationTaskRelations1 = busCfgData.Entities.CommunicationTask.Relations;
            IBusCfgCommunicationTaskData busCfgCommunicationTaskData1 = busCfgData.Entities.CommunicationTask.Data;

            IObjectBase signalInstance = busCfgData.Entities.SignalInstance.GetEntity(signalInstanceId);
            IObjectBase task = busCfgData.Entities.AbstractTask.GetEntity(taskId);
            // The frame and the ECU are each taken as the first parent in their relation. First()
            // throws if the signal instance has no frame or the task has no ECU, and this happens
            // before the port id is checked.
            IObjectBase frame = busCfgSignalInstanceRelations1.IsChildOfBusCfgFrame.Children(signalInstance).First();
            IObjectBase ecu = busCfgAbstractTaskRelations1.IsChildOfBusCfgECU.Children(task).First();
            // The board, IO board and controller types of the task's ECU are passed to every WCET
            // estimate below, so they are read once here.
            ESupportedBoardType board_type = busCfgECUData1.BoardType.GetValue(ecu).Value;
            ESupportedIOBoardType ioboard_type = busCfgECUData1.IOBoardType.GetValue(ecu).Value;
            ESupportedCCType cc_type = busCfgECUData1.CCType.GetValue(ecu).Value;
            if (!busCfgData.Entities.AbstractPort.ContainsEntity(portId))
            {
                throw new EntityDoesNotExistException(portId);
            }
            IObjectBase port = busCfgData.Entities.AbstractPort.GetEntity(portId);

            IObjectBase taskForFrame;
            // Out ports belong to the task's exit code and all other ports to its entry code.
            // GetCorrectTask resolves that part, which may be the task itself, and the later
            // branch on taskForFrame != task depends on which one it returns.
            if (busCfgData.Entities.OutPort.CanHandleEntity(port))
            {
                taskForFrame = GetCorrectTask("ExitCode", task);
            }
            else
            {
                taskForFrame = GetCorrectTask("EntryCode", task);
            }

            // Both links are validated before anything is changed, so a mismatch leaves the
            // configuration as it was.
            if (!busCfgAbstractPortRelations1.IsParentOfBusCfgSignalInstance.Children(port).Contains(signalInstance))
            {
                throw new ArgumentException("Port is not connected with signal instance");
            }
            if (!busCfgAbstractPortRelations1.IsChildOfBusCfgCommunicationTask.Children(port).Contains(taskForFrame))
            {
                throw new ArgumentException("Port is not connected with task");
            }
            // Backup task's parameters, in case the signal instance will be assigned to the same task again
            uint WCETBackup = busCfgAbstractTaskData1.WCET.GetValue(task).Value;
            uint OffsetBackup = busCfgAbstractTaskData1.Offset.GetValue(task).Value;

            // Disconnect the port from the task
            busCfgCommunicationTaskRelations1.IsParentOfBusCfgAbstractPort.Remove(port, taskForFrame);

            //Remove frame if no other instance has to be transmitted by this task            
            CheckAndRemoveFrameFromTask(taskForFrame, frame);

            // When a separate entry or exit task holds the port, that task is deleted once it has
            // no in or out ports left; otherwise its WCET is re-estimated. The given task is
            // re-estimated in both cases.
            if (taskForFrame != task)
            {
                // Remove task if no port (incl. CounterPorts) is connected
                if (!busCfgCommunicationTaskRelations1.IsParentOfBusCfgInPort.Children(taskForFrame).Any() && !busCfgCommunicationTaskRelations1.IsParentOfBusCfgOutPort.Children(taskForFrame).Any())
                {
                    RemoveTask(IdAccessor.GetValue(taskForFrame), true);
                }
                else
                {
                    // Re-estimate WCETs of existing tasks
                    busCfgAbstractTaskData1.WCET.SetValue(taskForFrame, TimingAnalyzer.EstimateTaskWCET(busCfgData, kMatrixData, taskForFrame, board_type, ioboard_type, cc_type, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave(), m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()));
                }
                // Re-estimate WCETs of existing tasks
                busCfgAbstractTaskData1.WCET.SetValue(task, TimingAnalyzer.EstimateTaskWCET(busCfgData, kMatrixData, task, board_type, ioboard_type, cc_type, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave(), m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()));
            }
            else
            {
                // Re-estimate WCETs of existing tasks
                busCfgAbstractTaskData1.WCET.SetValue(task, TimingAnalyzer.EstimateTaskWCET(busCfgData, kMatrixData, task, board_type, ioboard_type, cc_type, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave(), m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()));

                // Re-estimate Task Offset of communication tasks (after assignment this could destroy the timing concept)
                // communication tasks normally trigger the Commit at the beginning
                ECommunciationTaskType? commTaskType = busCfgCommunicationTaskData1.TaskType.GetValue(task);
                // For transmit and background transmit tasks the offset is shifted by the WCET
                // change so that Offset plus WCET stays the same. For example, with Offset 100 and
                // WCET 20 before and WCET 25 after, the new offset is 100 - (25 - 20) = 95, and
                // the task still ends at 120.
                if (commTaskType.Value == ECommunciationTaskType.TransmitFrames || busCfgCommunicationTaskData1.TaskType.GetValue(task).Value == ECommunciationTaskType.BackgroundTransmitFrames)
                {
                    busCfgAbstractTaskData1.Offset.SetValue(task, OffsetBackup - (busCfgAbstractTaskData1.WCET.GetValue(task).Value - WCETBackup));
                }
            }

            // This step runs only when the frame is not among taskForFrame's frames after the
            // cleanup above and is an input still connected with a task.
            if (!busCfgCommunicationTaskRelations1.IsParentOfBusCfgFrame.Children(taskForFrame).Contains(frame) && IsFrameAnInputAndConnectedWithTask(frame))
            {

                // Re-estimate WCETs of existing tasks
                foreach (var t in busCfgData.Entities.CommunicationTask.TopNodes)
                {
                    // Each top-level communication task whose frame directions include this frame
                    // in a direction other than Tx is treated as a receiver of it.
                    if (TaskFrameDirectionContainsFrame(t, frame) && GetTaskFrameDirection(t, frame) != EFrameDirection.Tx)
                    {
                        // Try to get appl task for Communication task
                        IObjectBase applTask = null;
                        // A receiving task nested in an application task is recalculated through
                        // that application task, so the backup and any later restore apply to the
                        // application task instead.
                        if (busCfgCommunicationTaskRelations1.IsChildOfBusCfgApplicationTask.Children(t).Any())
                        {
                            applTask = busCfgCommunicationTaskRelations1.IsChildOfBusCfgApplicationTask.Children(t).First();
                        }
                        if (applTask != null)
                        {
                            OffsetBackup = busCfgAbstractTaskData1.Offset.GetValue(applTask).Value;
                            WCETBackup = busCfgAbstractTaskData1.WCET.GetValue(applTask).Value;
                            // The backups are overwritten for each receiving task, so every
                            // restore below uses that task's own values from just before its
                            // recalculation.
                            RecalculateWCET(IdAccessor.GetValue(applTask));
                        }
                        else
                        {
                            OffsetBackup = busCfgAbstractTaskData1.Offset.GetValue(t).Value;
                            WCETBackup = busCfgAbstractTaskData1.WCET.GetValue(t).Value;
                            RecalculateWCET(IdAccessor.GetValue(t));
                        }
                        // The consistency check runs after every recalculation. On failure, unless
                        // removeAfterAssignment is set, the previous WCET and offset are written
                        // back and the signal is assigned to the task again with the same ids.
                        if (!m_torneTecNodeConsistencyChecker.CheckConfigurationConsistency(true, false) && !removeAfterAssignment)
                        {
                            // Restore wcet
                            if (applTask != null)
                            {
                                busCfgAbstractTaskData1.WCET.SetValue(applTask, WCETBackup);
                                busCfgAbstractTaskData1.Offset.SetValue(applTask, OffsetBackup);
                            }
                            else
                            {
                                busCfgAbstractTaskData1.WCET.SetValue(t, WCETBackup);
                                busCfgAbstractTaskData1.Offset.SetValue(t, OffsetBackup);
                            }
                            // Reassign signal instance to task
                            AssignSignalToTask(taskId, signalInstanceId, portId, false, true, false);

                            // The message names, by short name, the signal that the instance
                            // belongs to and the task.
                            if (!silentMode)
                            {
                                m_SendMessage(MessageIDList.IDS_MSG_C215_OUT_OF_TASK_MEMORY, MessagePriority.Information, this, busCfgData1.GetValue(busCfgSignalInstanceRelations1.IsChildOfBusCfgSignal.Children(signalInstance).First()), busCfgData1.GetValue(task));
                            }
                        }
                    }
                }
            }
        }
    }
}
