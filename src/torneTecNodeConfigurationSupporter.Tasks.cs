/*
 * Creates, retimes and removes tasks on an ECU in the bus configuration held in busCfgData,
 * checking each placement with m_torneTecNodeConsistencyChecker and TimingAnalyzer. CreateTask
 * validates the ECU and the name, generates the typed entity, fills required defaults, links it to
 * the ECU, then calls RecalculateWCET. Unless in task chain mode, it checks or searches for a
 * valid offset, rolling the task back and returning null on any failed check. RecalculateWCET
 * re-estimates a task's WCET, shifting transmit task offsets and re-deriving the ground state task
 * offset. RemoveTask deletes an application task's communication children before the task itself,
 * then retimes the ground state task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
  /// <summary>
  /// Supporter for calculation and manipulation of the FlexRay configuration
  /// </summary>
  internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
  {
    /// <summary>
    /// Inits a new task with given parameters and adds the task to the end-ecu
    /// </summary>
    /// <param name="nodeId">ID of ECU</param>
    /// <param name="taskType">task type</param>
    /// <param name="comTaskType">communication task type</param>
    /// <param name="taskShortName">task name</param>
    /// <param name="offsetCorrection">initial offset correction and task chain mode switching of the task, if necessary</param>
    /// <param name="offset">initial offset of the task</param>
    /// <param name="silentMode">message printing switch</param>
    /// <param name="taskChainMode">task chain mode switching</param>
    /// <returns>new task</returns>
    internal IObjectBase CreateTask(string nodeId, ETaskType taskType, ECommunciationTaskType comTaskType, string taskShortName, bool offsetCorrection, uint offset, bool silentMode, bool taskChainMode)
    {
      // Holds first the result of the duplicate-name search and later the created task; null at
      // the end means the task was rejected and rolled back.
      IObjectBase awNewTask = null;
      string      newTaskId = Guid.NewGuid().ToString();
      
      IBusCfgAbstractTaskData abstractTaskData = this.busCfgData.Entities.AbstractTask.Data;
      IBusCfgGroundStateTaskData gstData = this.busCfgData.Entities.GroundStateTask.Data;
      
      IBusCfgECUData ecuData = this.busCfgData.Entities.ECU.Data;

      // The ECU must exist before any entity is generated, so a bad nodeId leaves the
      // configuration unchanged.
      if (!this.busCfgData.Entities.ECU.ContainsEntity(nodeId))
      {
        throw new EntityDoesNotExistException(nodeId);
      }
      IObjectBase ecuToAddTask = this.busCfgData.Entities.ECU.GetEntity(nodeId);

      // If the fresh GUID already names an abstract task, a second GUID is drawn.
      if (this.busCfgData.Entities.AbstractTask.ContainsEntity(newTaskId)) { newTaskId = Guid.NewGuid().ToString(); }

      {
        // Only application and ground state tasks are scanned for a clashing short name; the match
        // uses case-sensitive string equality.
        foreach (IObjectBase awTask in this.busCfgData.Entities.ApplicationTask.TopNodes)
        {
          if (abstractTaskData.ShortName.GetValue(awTask).Equals(taskShortName))
            awNewTask = this.busCfgData.Entities.AbstractTask.GetEntity(abstractTaskData.Id.GetValue(awTask));
        }
        foreach (IObjectBase awTask in this.busCfgData.Entities.GroundStateTask.TopNodes)
        {
          if (gstData.ShortName.GetValue(awTask).Equals(taskShortName))
            awNewTask = this.busCfgData.Entities.GroundStateTask.GetEntity(gstData.Id.GetValue(awTask));
        }
      }

      // A name clash throws before anything is generated, so nothing needs to be rolled back here.
      if (awNewTask != null)
      {
        throw new EntityAlreadyExistsException(taskShortName);
      }

      {
        IDataAccessor<ECommunciationTaskType?> commTaskData = this.busCfgData.Entities.CommunicationTask.Data.TaskType;
        // Communication and E2ECommunication both generate a communication task tagged with
        // comTaskType; for Application and GroundState, comTaskType is ignored.
        switch (taskType)
        {
          case ETaskType.Application:
            awNewTask = this.busCfgData.Entities.ApplicationTask.Generate(newTaskId);
            this.busCfgData.Entities.ApplicationTask.Data.FunctionWCET.SetValue(awNewTask, 0);
            this.busCfgData.Entities.ApplicationTask.Data.OffsetsVector.SetValue(awNewTask, new List<uint>());
            break;
          case ETaskType.Communication:
            awNewTask = this.busCfgData.Entities.CommunicationTask.Generate(newTaskId);
            commTaskData.SetValue(awNewTask, comTaskType);
            break;
          case ETaskType.E2ECommunication:
            awNewTask = this.busCfgData.Entities.CommunicationTask.Generate(newTaskId);
            commTaskData.SetValue(awNewTask, comTaskType);
            break;
          case ETaskType.GroundState:
            // Only one ground state task is allowed in the configuration, so a second one throws
            // ArgumentException.
            if (this.busCfgData.Entities.GroundStateTask.TopNodes.Any())
            { throw new ArgumentException(); }
            awNewTask = this.busCfgData.Entities.GroundStateTask.Generate(newTaskId);
            gstData.EntryCCode.SetValue(awNewTask, new List<string>());
            break;
          default:
            throw new ArgumentException();
        }
      }

      //all Values have to be set otherwise errors ocure
      abstractTaskData.BaseCycle.SetValue(awNewTask, 0);
      abstractTaskData.CycleRepetition.SetValue(awNewTask, 1);
      abstractTaskData.WCET.SetValue(awNewTask, 0);
      abstractTaskData.WCETAdjustmentFactor.SetValue(awNewTask, 1.0);
      // The short name is stored and explicitly marked as settable.
      abstractTaskData.ShortName.SetValue(awNewTask, taskShortName);
      abstractTaskData.ShortName.SetSettable(awNewTask, true);

      IBusCfgECURelations ecuRelations = this.busCfgData.Entities.ECU.Relations;
      // The ECU link must exist before RecalculateWCET, which finds the ECU through the task's
      // parent relation with First() and would throw on an unlinked task.
      ecuRelations.IsParentOfBusCfgAbstractTask.Add(awNewTask, ecuToAddTask);

      abstractTaskData.Offset.SetValue(awNewTask, offset);
      // Messages are always suppressed here, whatever silentMode the caller passed.
      RecalculateWCET(newTaskId, true);

      // In task chain mode no placement or timing checks run, and the task is returned with the
      // caller's offset.
      if(!taskChainMode)
      {
        if (offsetCorrection)
        {
          bool   repeatCalculation = true;
          // Counts the ECU's communication and application tasks plus one; for example 2
          // communication and 3 application tasks give 6.
          uint   tasksCount        = Convert.ToUInt32(ecuRelations.IsParentOfBusCfgCommunicationTask.Children(ecuToAddTask).Count() + ecuRelations.IsParentOfBusCfgApplicationTask.Children(ecuToAddTask).Count() + 1, formatProvider);
          ESupportedBoardType boardType = ecuData.BoardType.GetValue(ecuToAddTask).Value;
          
          // The caller's offset is replaced by the start of the free space after the static part
          // for that task count and board.
          abstractTaskData.Offset.SetValue(awNewTask, Convert.ToUInt32((TimingAnalyzer.FreeSpaceAfterStaticPartStart(tasksCount,boardType)), formatProvider));
          RecalculateAndCheckTimingGSTWCET(ecuToAddTask);
          // Shifts the offset by one tick per pass while preemption is found, for example 40 then
          // 41, until none remains; a wrong placement ends the loop after deleting the task.
          while (repeatCalculation)
          {
            repeatCalculation = false;
            if (this.m_torneTecNodeConsistencyChecker.IsPreemptionPresent(awNewTask))
            {
              abstractTaskData.Offset.SetValue(awNewTask, abstractTaskData.Offset.GetValue(awNewTask).Value + 1);
              repeatCalculation = true;
            }
            if (!this.m_torneTecNodeConsistencyChecker.IsTaskPlacementCorrect(awNewTask, silentMode))
            {
              // Deleting from both the ground state and abstract task collections removes the task
              // whatever type it was generated as; the ground state task timing of the ECU is then
              // recomputed.
              busCfgData.Entities.GroundStateTask.Delete(awNewTask);
              busCfgData.Entities.AbstractTask.Delete(awNewTask);
              awNewTask = null;
              RecalculateAndCheckTimingGSTWCET(ecuToAddTask);
              if (silentMode) { break; }
              this.m_SendMessage(MessageIDList.MessageID_E2E_Wrong_Task_Placement, MessagePriority.enLowPriority, this, taskShortName);
              break;
            }
          }
        }
        else
        {
          // Without offset correction the given offset must work as it is: any preemption or wrong
          // placement rejects the task.
          if (this.m_torneTecNodeConsistencyChecker.IsPreemptionPresent(awNewTask) || !this.m_torneTecNodeConsistencyChecker.IsTaskPlacementCorrect(awNewTask, silentMode))
          {
            busCfgData.Entities.GroundStateTask.Delete(awNewTask);
            busCfgData.Entities.AbstractTask.Delete(awNewTask);
            awNewTask = null;
            if (!silentMode)
            {
              this.m_SendMessage(MessageIDList.MessageID_E2E_Wrong_Task_Placement, MessagePriority.enLowPriority, this, taskShortName);
            }
            
          }

        }

        // After placement, the ground state task WCET must still fit; on failure the reported name
        // is the synchronization task, not the new one.
        if (awNewTask!=null && !RecalculateAndCheckTimingGSTWCET(ecuToAddTask))
        {
          busCfgData.Entities.GroundStateTask.Delete(awNewTask);
          busCfgData.Entities.AbstractTask.Delete(awNewTask);
          awNewTask = null;
          if (!silentMode) { this.m_SendMessage(MessageIDList.MessageID_E2E_Wrong_Task_Placement, MessagePriority.enLowPriority, this, "Synchronization task"); }
          RecalculateAndCheckTimingGSTWCET(ecuToAddTask);
        }

        // A full configuration consistency check is the last gate; failing it rolls back the task
        // and reports a consistency message instead of a placement one.
        if (awNewTask != null && !this.m_torneTecNodeConsistencyChecker.CheckConfigurationConsistency(false, false))
        {
          busCfgData.Entities.GroundStateTask.Delete(awNewTask);
          busCfgData.Entities.AbstractTask.Delete(awNewTask);
          awNewTask = null;
          if (!silentMode) { m_SendMessage(MessageIDList.MessageID_Task_Consistency_Check_Failed, MessagePriority.enLowPriority, this, taskShortName); }
          RecalculateAndCheckTimingGSTWCET(ecuToAddTask);//In some cases Task-Offsets are already changed. Re-Calculate original Timing
        }
      }
      // Returns null after any rollback; exceptions are thrown only for a missing ECU, a duplicate
      // name, a second ground state task or an unknown task type.
      return awNewTask;
    }

    /// <summary>
    /// Recalculates the timing of the given task
    /// </summary>
    /// <param name="taskId">ID of task</param>
    /// <param name="silentMode">message printing switch</param>
    internal void RecalculateWCET(string taskId, bool silentMode)
    {
      IBusCfgECURelations ecuRelations = this.busCfgData.Entities.ECU.Relations;

      // The task must exist and, as CreateTask ensures, already be linked to an ECU.
      if (!this.busCfgData.Entities.AbstractTask.ContainsEntity(taskId))
      {
        throw new EntityDoesNotExistException(taskId);
      }
      IObjectBase awTask = this.busCfgData.Entities.AbstractTask.GetEntity(taskId);

      IBusCfgECUData ecuData = this.busCfgData.Entities.ECU.Data;
      IBusCfgAbstractTaskData taskData = this.busCfgData.Entities.AbstractTask.Data;
      IBusCfgAbstractTaskRelations taskRelations = this.busCfgData.Entities.AbstractTask.Relations;
      IBusCfgClusterData clusterData = this.busCfgData.Entities.Cluster.Data;

      IObjectBase ecuToAddTask = taskRelations.IsChildOfBusCfgECU.Children(awTask).First();
    
      // These reads use Value, so an ECU without board, IO board or controller type set throws
      // InvalidOperationException.
      ESupportedBoardType boardType    = ecuData.BoardType.GetValue(ecuToAddTask).Value;
      ESupportedIOBoardType ioBoardType = ecuData.IOBoardType.GetValue(ecuToAddTask).Value;
      ESupportedCCType ccType        = ecuData.CCType.GetValue(ecuToAddTask).Value;

      // The old WCET is captured before being overwritten so a transmit task's offset can be
      // shifted by the change.
      uint currentEstimatedWCET = taskData.WCET.GetValue(awTask).Value;
      uint taskOffset = taskData.Offset.GetValue(awTask).Value;

      taskData.WCET.SetValue(awTask, TimingAnalyzer.EstimateTaskWCET(busCfgData, kMatrixData, awTask, boardType, ioBoardType, ccType, this.m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave(), m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()));
      IBusCfgCommunicationTaskData commTaskData = this.busCfgData.Entities.CommunicationTask.Data;

      // For Transmit and E2ETransmit tasks the end time is kept fixed: with offset 100, old WCET
      // 20 and a stored WCET of 30, 100 > 10 so the offset becomes 90 and the task still ends at
      // 120.
      if (this.busCfgData.Entities.CommunicationTask.CanHandleEntity(awTask) && (commTaskData.TaskType.GetValue(awTask).Value == ECommunciationTaskType.Transmit || commTaskData.TaskType.GetValue(awTask).Value == ECommunciationTaskType.E2ETransmit) && currentEstimatedWCET >= 0)
      {
        if ((Convert.ToInt32(taskOffset) > (Convert.ToInt32(commTaskData.WCET.GetValue(awTask).Value, formatProvider) - Convert.ToInt32(currentEstimatedWCET, formatProvider))))
        {
          commTaskData.Offset.SetValue(awTask, taskOffset - commTaskData.WCET.GetValue(awTask).Value + Convert.ToUInt32(currentEstimatedWCET));
        }
      }

      //Compensation of rounding errors for Task with lower period then Cycle
      {
        // Only the ground state task gets its offset re-derived from cluster timing.
        if (this.busCfgData.Entities.GroundStateTask.CanHandleEntity(awTask))
        {
          IObjectBase cluster = ecuRelations.IsChildOfBusCfgCluster.Children(ecuToAddTask).First();//Get Cluster
          IObjectBase projectSettingsData = this.busCfgData.Entities.ProjectSettings.TopNodes.First();//Get ProjectSettings
          bool withoutSGW = false;
          IBusCfgProjectSettingsData projectSetting = this.busCfgData.Entities.ProjectSettings.Data;
          if (projectSetting.ConfigurationId.IsSettable(projectSettingsData))
          {
            // A settable, non-zero configuration ID sets withoutSGW; an unsettable one leaves it
            // false.
            withoutSGW = (projectSetting.ConfigurationId.GetValue(projectSettingsData).Value != 0);//Check Configuration = Gateway?
          }
          // The target offset comes from the cluster's cycle length and macrotick, converted to
          // double, and the board type.
          uint calculatedOffset = TimingAnalyzer.GSTTaskInitialOffsetCalculation(Convert.ToDouble(clusterData.GdCycle.GetValue(cluster), formatProvider), Convert.ToDouble(clusterData.GdMacrotick.GetValue(cluster), formatProvider), boardType, withoutSGW);
          if (withoutSGW == false)
          {
            // The offset is set so the task ends at the calculated point, for example 500 minus
            // WCET 120 gives 380; a WCET above the target sets offset 0, and with withoutSGW the
            // offset is left unchanged.
            if (calculatedOffset >= taskData.WCET.GetValue(awTask).Value)
            {
              taskData.Offset.SetValue(awTask, calculatedOffset - taskData.WCET.GetValue(awTask).Value);
              return;
            }
            taskData.Offset.SetValue(awTask, 0);
          }
        }
      }
    }

    /// <summary>
    /// Removes the task with the given ID from the cluster
    /// </summary>
    /// <param name="taskId">ID of task</param>
    /// <param name="silentMode">message printing switch</param>
    internal void RemoveTask(string taskId, bool silentMode)
    {
      if (!this.busCfgData.Entities.AbstractTask.ContainsEntity(taskId))
      {
        throw new EntityDoesNotExistException(taskId);
      }
      IBusCfgAbstractTaskRelations taskRelations        = this.busCfgData.Entities.AbstractTask.Relations;
      IBusCfgApplicationTaskRelations applTaskRelations = this.busCfgData.Entities.ApplicationTask.Relations;
      IBusCfgCommunicationTaskData commTaskData         = this.busCfgData.Entities.CommunicationTask.Data;

           

      IObjectBase typedObjToRemove = this.busCfgData.Entities.AbstractTask.GetEntity(taskId);
      // The owning ECU is captured before deletion so its ground state task can be retimed
      // afterwards.
      IObjectBase ecuToRemove      = taskRelations.IsChildOfBusCfgECU.Children(typedObjToRemove).First();

      //E2E-Communication-Task are always children of Application-Task
      if (this.busCfgData.Entities.ApplicationTask.CanHandleEntity(typedObjToRemove))
      {
        // The children are copied into an array so the deletions below do not modify the sequence
        // being iterated.
        IObjectBase[] childrenE2E = new IObjectBase[applTaskRelations.IsParentOfBusCfgCommunicationTask.Children(typedObjToRemove).Count()];
        applTaskRelations.IsParentOfBusCfgCommunicationTask.Children(typedObjToRemove).ToArray().CopyTo(childrenE2E, 0);

        foreach (IObjectBase comTask in childrenE2E)
        {
          // Each communication child still present is detached from its task frame directions and
          // then deleted.
          if (this.busCfgData.Entities.CommunicationTask.ContainsEntity(commTaskData.Id.GetValue(comTask)))
          {
            RemoveTaskFromTaskFrameDirection(comTask);
            this.busCfgData.Entities.CommunicationTask.Delete(comTask);
          }
        }
      }

      // The ID is checked again after the child deletions; if still present, the task is detached
      // from frame directions, deleted by ID, and its former ECU's ground state timing
      // recalculated.
      if (this.busCfgData.Entities.AbstractTask.ContainsEntity(taskId))
      {
        RemoveTaskFromTaskFrameDirection(typedObjToRemove);
        this.busCfgData.Entities.AbstractTask.Delete(taskId);
        RecalculateAndCheckTimingGSTWCET(ecuToRemove);//Recalculation of GST-Task
      }
        
    }//...RemoveTask

  }
}
