/*
 * Assigns a frame to a communication task chosen by the port's direction, then re-estimates WCET
 * and, when a timing check fails, removes the frame again and restores the stored WCET and offset.
 * A consistency check runs first and throws on a mismatch, before anything is changed. The
 * assignment path runs only when the frame has no signal instances. After a kept assignment, it
 * checks the frame's payload length and recalculates the WCET of receiving tasks that hold the
 * frame. The result is false when the assignment was rolled back, or when a manual call finds no
 * target task.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    using TorneTec.Hbc.Data;
    using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
    using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
    using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
    using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
    using torneTec.FlexRayMM.MessageManager.Interfaces;
    using System;
    using System.Linq;

    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
    {
        #region Methods
        

        /// <summary>
        /// It assignes a frame to a task.
        /// </summary>
        internal bool AssignFrameToTask(string taskId, string frameId, string portId, bool automaticCall, bool assignAfterRemove, bool silentMode)
        {
            var toReturn = true;
            // The task is fetched by id. Its ECU comes from the first child of the
            // IsChildOfBusCfgECU relation, so LINQ First throws InvalidOperationException when the
            // task has no ECU.
            var task = busCfgData.Entities.AbstractTask.GetEntity(taskId);
            #region caching of some RAM based accessors
            IObjectBase ecu_of_task;
            IObjectBase frame;
            IObjectBase task_for_signal;
            bool already_assigned = false;
            var dataAccessorElementShortName = busCfgData.Entities.Element.Data.ShortName;
            var taskRelations = busCfgData.Entities.AbstractTask.Relations;
            var taskFrameRelations = busCfgData.Entities.CommunicationTask.Relations;
            var taskData = busCfgData.Entities.CommunicationTask.Data;
            var frameRelations = busCfgData.Entities.Frame.Relations;
            var ecuData = busCfgData.Entities.ECU.Data;
            var taskAttributes = busCfgData.Entities.AbstractTask.Data;
            #endregion

            #region Initiate Timing estimation data structures
            ecu_of_task = taskRelations.IsChildOfBusCfgECU.Children(task).First();
            // Board, IO board and CC types of the task's ECU are read once and passed to every
            // TimingAnalyzer.EstimateTaskWCET call below.
            var boardType = (ESupportedBoardType)ecuData.BoardType.GetValue(ecu_of_task);
            var ioBoardType = (ESupportedIOBoardType)ecuData.IOBoardType.GetValue(ecu_of_task);
            var ccType = (ESupportedCCType)ecuData.CCType.GetValue(ecu_of_task);
            #endregion
            #region Frame can potentially be placed into this task.
            try
            {
                // An incompatible frame raises ArgumentException, and the catch rethrows it
                // unchanged, so the configuration is left untouched.
                if (!(m_torneTecNodeConsistencyChecker.IsFrameWithTaskCompatible(frameId, taskId, portId, silentMode)))
                {
                    throw new System.ArgumentException("Incompatible frame");
                }
            }
            catch
            {
                throw;
            }
            #endregion

            frame = busCfgData.Entities.Frame.GetEntity(frameId);

            // A frame that already has signal instances skips the whole block, and the method
            // returns true without changing anything.
            if (!frameRelations.IsParentOfBusCfgSignalInstance.Children(frame).Any())
            {
                // A missing port throws EntityDoesNotExistException before any relation is added.
                if (!(busCfgData.Entities.AbstractPort.ContainsEntity(portId)))
                {
                    throw new EntityDoesNotExistException(portId);
                }
                var port = busCfgData.Entities.AbstractPort.GetEntity(portId);

                // For an OutPort, the frame goes as Tx to the task GetCorrectTask returns for
                // "ExitCode". Any other port assigns it as Rx to the "EntryCode" task.
                // already_assigned records whether that task held the frame beforehand, and the
                // recalculation at the end uses it.
                if (busCfgData.Entities.OutPort.CanHandleEntity(port))
                {
                    task_for_signal = GetCorrectTask("ExitCode", task);
                    if (task_for_signal != null)
                    {
                        already_assigned = taskFrameRelations.IsParentOfBusCfgFrame.Children(task_for_signal).Contains(frame);
                        AssignTxFrameToTask(task_for_signal, frame);
                    }
                }
                else
                {
                    task_for_signal = GetCorrectTask("EntryCode", task);
                    if (task_for_signal != null)
                    {
                        already_assigned = taskFrameRelations.IsParentOfBusCfgFrame.Children(task_for_signal).Contains(frame);
                        AssignRxFrameToTask(task_for_signal, frame);
                    }
                }
                if (task_for_signal != null)
                {
                    #region Get task information for the corner cases
                    // These values are captured before the port link and the WCET update, so a
                    // rollback can put them back.
                    uint stored_task_wcet = (uint)taskAttributes.WCET.GetValue(task);
                    uint stored_task_offset = (uint)taskAttributes.Offset.GetValue(task);
                    #endregion

                    taskFrameRelations.IsParentOfBusCfgAbstractPort.Add(port, task_for_signal);
                    
                    #region Update the WCET fields using Timing Analyzer
                    // The original task's WCET is always re-estimated. When a different task
                    // received the frame, that task's WCET is re-estimated as well.
                    taskAttributes.WCET.SetValue(task, TimingAnalyzer.EstimateTaskWCET(busCfgData, kMatrixData, task, boardType, ioBoardType, ccType, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave() , m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()));
                    if (task_for_signal != task)
                    {
                        taskAttributes.WCET.SetValue(task_for_signal, TimingAnalyzer.EstimateTaskWCET(busCfgData, kMatrixData, task_for_signal, boardType, ioBoardType, ccType, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave(), m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()));
                    }
                    else
                    {
                        // For a deliver task that took the frame itself, the offset shifts so that
                        // offset plus WCET stays fixed. Example: offset 100, old WCET 20, new WCET
                        // 30 gives 100 > 10, so the offset becomes 100 - 30 + 20 = 90, and the end
                        // stays at 120. When the growth is not below the offset, the offset is
                        // left unchanged.
                        if ((taskData.TaskType.GetValue(task) == ECommunciationTaskType.StaticDeliverTask) || (taskData.TaskType.GetValue(task) == ECommunciationTaskType.DynamicDeliverTask))
                        {
                            if (stored_task_offset > ((Convert.ToInt32(taskData.WCET.GetValue(task), formatProvider)) - (Convert.ToInt32(stored_task_wcet, formatProvider))))
                            {
                                taskData.Offset.SetValue(task, stored_task_offset - ((uint)taskData.WCET.GetValue(task)) + stored_task_wcet);
                            }
                        }
                    }
                    #endregion

                 // Automatic calls are validated with IsWizardTaskValid, and manual calls with
                 // IsTaskTimingValid. In both cases, assignAfterRemove set to true suppresses the
                 // rollback.
                 if(automaticCall)
                 {
                   #region InvalidTaskSituation -> manual: Signal is removed again, automatic: is only checked by timing which is disabled in unit test already checked in module txrx
                   // On rollback, RemoveFrameFromTask is called with its fifth argument true, and
                   // then the stored WCET and offset of the original task are written back.
                   if ((!m_torneTecNodeConsistencyChecker.IsWizardTaskValid(task, true, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave()))&&(!assignAfterRemove))
                   {
                     toReturn = false;                                    
                     RemoveFrameFromTask(taskId, frameId, portId, automaticCall, true, silentMode);
                     taskAttributes.WCET.SetValue(task, stored_task_wcet);
                     taskAttributes.Offset.SetValue(task, stored_task_offset);
                   }
                   #endregion
                 }
                 else
                 {
                   #region InvalidTaskSituation -> manual: Signal is removed again, automatic: is only checked by timing which is disabled in unit test already checked in module txrx
                   // Manual path: on a timing failure, the frame is removed and the stored timing
                   // is restored. A message is also sent unless silentMode is set.
                   if ((!m_torneTecNodeConsistencyChecker.IsTaskTimingValid(IdAccessor.GetValue(task), false, true))&&(!assignAfterRemove))
                   {
                     toReturn = false;                                    
                     RemoveFrameFromTask(taskId, frameId, portId, automaticCall, true, silentMode);
                     taskAttributes.WCET.SetValue(task, stored_task_wcet);
                     taskAttributes.Offset.SetValue(task, stored_task_offset);
                     if (!silentMode)
                     {
                       // The message carries the short names of the frame and the task.
                       m_SendMessage((MessageIDList)949, MessagePriority.Information, this, dataAccessorElementShortName.GetValue(frame), dataAccessorElementShortName.GetValue(task));
                     }
                     // The other task's WCET was never stored, so after the removal it is
                     // re-estimated instead of restored.
                     if (task_for_signal != task)
                     {
                       taskAttributes.WCET.SetValue(task_for_signal, TimingAnalyzer.EstimateTaskWCET(busCfgData, kMatrixData, task_for_signal, boardType, ioBoardType, ccType, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave(), m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()));
                     }
                   }
                   #endregion
                 }
                }
                else
                {
                    // No target task was found. A manual call returns false and may report it. An
                    // automatic call keeps true and continues to the payload check with nothing
                    // assigned.
                    if (!automaticCall)
                    {
                        toReturn = false;
                        if (!silentMode)
                        {
                            m_SendMessage((MessageIDList)949, MessagePriority.Information, this, dataAccessorElementShortName.GetValue(frame), dataAccessorElementShortName.GetValue(task));
                        }
                    }
                }

                 if (toReturn)
                 {
                   #region Check for need to fragment Frame Payload
                   // A payload that is too long is reported per signal when the call is automatic
                   // or not silent. It does not change the return value.
                   if (!(m_torneTecNodeConsistencyChecker.CheckCompatibilityOfFramePayloadLength(frame)))
                   {
                     if (!silentMode || automaticCall)
                     {
                       m_torneTecNodeConsistencyChecker.ReportSignalsOfTooBigPayloadFrame(frame);                                                                                
                     }
                   }
                   #endregion
                                    
                   #region Recalculate task timings of concerned tasks if the Frame does not allow Bit streaming
                   // Recalculation runs only on a first assignment of an input frame connected
                   // with a task. It visits every top-level communication task that holds the
                   // frame in a direction other than Tx.
                   if ((!already_assigned) && IsFrameAnInputAndConnectedWithTask(frame))
                   {
                     foreach (var entity in busCfgData.Entities.CommunicationTask.TopNodes)
                     {
                       if (TaskFrameDirectionContainsFrame(entity, frame))
                       {
                         if (GetTaskFrameDirection(entity, frame) != EFrameDirection.Tx)
                         {
                           IObjectBase childWrapper = null;
                           // When the communication task has an application task parent, only the
                           // first one is recalculated. Otherwise the communication task itself is
                           // recalculated.
                           if (taskFrameRelations.IsChildOfBusCfgApplicationTask.Children(entity).Any())
                           {
                             childWrapper = taskFrameRelations.IsChildOfBusCfgApplicationTask.Children(entity).First();
                           }
                           if (childWrapper != null)
                           {
                             RecalculateWCET(IdAccessor.GetValue(childWrapper));
                           }
                           else
                           {
                             RecalculateWCET(IdAccessor.GetValue(entity));
                           }
                         }
                       }
                     }
                   }
                   #endregion                
                 }
                
            }

            // true means the frame stays assigned or no change was needed. false means a rollback
            // happened, or a manual call found no target task.
            return toReturn;
        }

        #endregion
    }
}
