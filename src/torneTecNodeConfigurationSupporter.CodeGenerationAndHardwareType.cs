/*
 * Edits a bus configuration held in busCfgData in three ways: detaching a frame from a node's task
 * through a port, copying application timing onto communication tasks before code generation, and
 * changing a node's processor board, I/O board and communication controller types. Each operation
 * checks that the given ids exist, changes entity relations and data, and then re-estimates
 * worst-case execution times, either through TimingAnalyzer with the node's hardware types or
 * through RecalculateWCET and RefreshAllTasksWCETs. They share busCfgData, kMatrixData, the
 * consistency checker m_torneTecNodeConsistencyChecker, and m_SendMessage for user messages. Task
 * removal always goes through RemoveTask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using TorneTec.Hbc.Data;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
  partial class torneTecNodeConfigurationSupporter
  {

    #region IdSPACENodeConfigurationSupporter Members

    /// <summary>
    /// Throws EntityDoesNotExistException for an unknown frame or task, and for an unknown port
    /// once a port is needed. Frames that carry signal instances are left untouched. When an input
    /// frame's removal makes the configuration inconsistent and removeAfterAssignment is true,
    /// saved timings are restored and the frame is assigned again.
    /// </summary>
    internal void RemoveFrameFromTask(string taskId, string frameId, string portId, bool automaticCall, bool removeAfterAssignment, bool silentMode)
    {
      if (!busCfgData.Entities.Frame.ContainsEntity(frameId))
      {
        throw new EntityDoesNotExistException(frameId);
      }

      if (!busCfgData.Entities.AbstractTask.ContainsEntity(taskId))
      {
        throw new EntityDoesNotExistException(taskId);
      }

      var frame = busCfgData.Entities.Frame.GetEntity(frameId);

      var task = busCfgData.Entities.AbstractTask.GetEntity(taskId);
      IObjectBase port;

      var shortName = busCfgData.Entities.Element.Data.ShortName;

      var abstractTaskRelations = busCfgData.Entities.AbstractTask.Relations;
      var abstractPortRelations = busCfgData.Entities.AbstractPort.Relations;
      var frameRelations = busCfgData.Entities.Frame.Relations;
      var communicationTaskRelations = busCfgData.Entities.CommunicationTask.Relations;
      var communicationTaskData = busCfgData.Entities.CommunicationTask.Data;
      var applicationTaskRelations = busCfgData.Entities.ApplicationTask.Relations;
      var applicationTaskData = busCfgData.Entities.ApplicationTask.Data;
      var ecuData = busCfgData.Entities.ECU.Data;
      var abstractTaskData = busCfgData.Entities.AbstractTask.Data;

      // The task's ECU is the first parent in the relation, and LINQ's First throws if the task
      // has none; its hardware types feed every WCET estimate below.
      var ECU = abstractTaskRelations.IsChildOfBusCfgECU.Children(task).First();

      var boardType = ecuData.BoardType.GetValue(ECU).Value;
      var IOBoardType = ecuData.IOBoardType.GetValue(ECU).Value;
      var CCType = ecuData.CCType.GetValue(ECU).Value;

      // Only a frame without signal instances is detached; for any other frame the method returns
      // after the lookups without changing anything.
      if (!frameRelations.IsParentOfBusCfgSignalInstance.Children(frame).Any())
      {
        if (!busCfgData.Entities.AbstractPort.ContainsEntity(portId))
        {
          throw new EntityDoesNotExistException(portId);
        }

        port = busCfgData.Entities.AbstractPort.GetEntity(portId);

        IObjectBase actualTaskForDeletion;
        // An out-port is served by the task GetCorrectTask finds for "ExitCode", and any other
        // port by the one for "EntryCode". This task may be a separate task from the one passed
        // in.
        if (busCfgData.Entities.OutPort.CanHandleEntity(port))
        {
          actualTaskForDeletion = GetCorrectTask("ExitCode", task); //task which we want to delete from
        }  
        else 
        {
          actualTaskForDeletion = GetCorrectTask("EntryCode", task);
        }

        // Both links are checked before anything is removed, so a mismatched port throws with the
        // configuration unchanged.
        if (!abstractPortRelations.IsParentOfBusCfgFrame.Children(port).Contains(frame)) //if port isn't on the frame 's list
        {
          throw new ArgumentException("Port is not connected with frame");
        }

        if (!abstractPortRelations.IsChildOfBusCfgCommunicationTask.Children(port).Contains(actualTaskForDeletion))
        {
          throw new ArgumentException("Port is not connected with task");
        }

        // These timings are captured before the port is removed, so the offset can be shifted
        // after the WCET is re-estimated.
        uint wcet = abstractTaskData.WCET.GetValue(task).Value;
        uint offset = abstractTaskData.Offset.GetValue(task).Value;

        // The port relation is removed before CheckAndRemoveFrameFromTask runs, so that helper
        // sees the task without this port.
        communicationTaskRelations.IsParentOfBusCfgAbstractPort.Remove(port, actualTaskForDeletion);

        CheckAndRemoveFrameFromTask(actualTaskForDeletion, frame);

        // If a separate entry/exit task was used and it now has no in-ports or out-ports, it is
        // removed. Otherwise its WCET is re-estimated, and the given task's WCET is re-estimated
        // in either case.
        if (actualTaskForDeletion != task)
        {
          if (!communicationTaskRelations.IsParentOfBusCfgInPort.Children(actualTaskForDeletion).Any() && 
               !communicationTaskRelations.IsParentOfBusCfgOutPort.Children(actualTaskForDeletion).Any()) //if task is empty
          {
            RemoveTask(IdAccessor.GetValue(actualTaskForDeletion), true); 
          }
          else
          {
            communicationTaskData.WCET.SetValue(actualTaskForDeletion, TimingAnalyzer.EstimateTaskWCET(busCfgData, kMatrixData, actualTaskForDeletion, boardType, IOBoardType, CCType, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave(), m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()));
          }
          communicationTaskData.WCET.SetValue(task, TimingAnalyzer.EstimateTaskWCET(busCfgData, kMatrixData, task, boardType, IOBoardType, CCType, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave(), m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()));
        }
        else
        {
          communicationTaskData.WCET.SetValue(task, TimingAnalyzer.EstimateTaskWCET(busCfgData, kMatrixData, task, boardType, IOBoardType, CCType, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave(), m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()));
          // Init and interrupt tasks keep their end time fixed, so the offset moves by the change
          // in WCET.
          if (communicationTaskData.TaskType.GetValue(task).Value == ECommunciationTaskType.InitTask ||
              communicationTaskData.TaskType.GetValue(task).Value == ECommunciationTaskType.OnInterruptTask)
          {
            // Offset 100 with old WCET 30 and new WCET 20 gives 100 - 20 + 30 = 110, so offset
            // plus WCET stays at 130.
            communicationTaskData.Offset.SetValue(task, offset - communicationTaskData.WCET.GetValue(task).Value + wcet);
          }
        }

        // For an input frame, every top-level communication task that uses the frame in a
        // direction other than Tx has its timing recalculated. The timing is taken from the
        // application task above it if there is one, otherwise from the communication task itself.
        if (IsFrameAnInputAndConnectedWithTask(frame))
        {
          foreach (var topTask in busCfgData.Entities.CommunicationTask.TopNodes)
          {
            if (TaskFrameDirectionContainsFrame(topTask, frame) && GetTaskFrameDirection(topTask, frame) != EFrameDirection.Tx)
            {
              IObjectBase signalReceiver = null;
              if (communicationTaskRelations.IsChildOfBusCfgApplicationTask.Children(topTask).Any())
              {
                signalReceiver = communicationTaskRelations.IsChildOfBusCfgApplicationTask.Children(topTask).First();
              }

              if (signalReceiver != null)
              {
                // wcet and offset are overwritten with this receiver's current values so they can
                // be restored if the recalculated timing fails the consistency check.
                offset = applicationTaskData.Offset.GetValue(signalReceiver).Value;
                wcet = applicationTaskData.WCET.GetValue(signalReceiver).Value;
                RecalculateWCET(IdAccessor.GetValue(signalReceiver));
              }
              else
              {
                offset = communicationTaskData.Offset.GetValue(topTask).Value;
                wcet = communicationTaskData.WCET.GetValue(topTask).Value;
                RecalculateWCET(IdAccessor.GetValue(topTask));
              }

              // On failure with removeAfterAssignment, the receiver's old timing is written back,
              // the frame is reassigned to the original task and port, and FSC00950 is reported
              // with the frame and task short names unless silentMode is set.
              if (!m_torneTecNodeConsistencyChecker.CheckConfigurationConsistency(true, false))
              {
                if (removeAfterAssignment)
                {
                  if (signalReceiver != null)
                  {
                    applicationTaskData.WCET.SetValue(signalReceiver, wcet);
                    applicationTaskData.Offset.SetValue(signalReceiver, offset);
                  }
                  else
                  {
                    communicationTaskData.WCET.SetValue(topTask, wcet);
                    communicationTaskData.Offset.SetValue(topTask, offset);
                  }
                  AssignFrameToTask(taskId, frameId, portId, false, true, false);
                  if (!silentMode)
                  {
                    m_SendMessage.Invoke(MessageIDList.FSC00950, MessagePriority.eERROR, this, new object[] { shortName.GetValue(frame), shortName.GetValue(task) });
                  }
                }
              }
            }
          }
        }
      }
    }


    /// <summary>
    /// Refreshes C code for the node first, then walks the node's application tasks. For each one
    /// it deletes its empty communication tasks, copies its cycle settings onto the rest, and
    /// refreshes its task chain counter.
    /// </summary>
    internal void PrepareForCodeGeneration(string nodeId, bool silentMode)
    {
      if (!busCfgData.Entities.ECU.ContainsEntity(nodeId))
      {
        throw new EntityDoesNotExistException(nodeId);
      }

      var node = busCfgData.Entities.ECU.GetEntity(nodeId);

      //Do correct CCodes
      RefreshCCodes(node, silentMode);

      //Refreh cycles from applications [to communication]
      var shortName = busCfgData.Entities.Element.Data.ShortName;
      var eCURelations = busCfgData.Entities.ECU.Relations;
      var applicationTaskRelations = busCfgData.Entities.ApplicationTask.Relations;
      var applicationTaskData = busCfgData.Entities.ApplicationTask.Data;
      var communicationTaskRelations = busCfgData.Entities.CommunicationTask.Relations;
      var communicationTaskData = busCfgData.Entities.CommunicationTask.Data;

      foreach (var applTask in eCURelations.IsParentOfBusCfgApplicationTask.Children(node))
      {
        // The children are copied into an array first because RemoveTask changes this relation
        // while the loop is still running.
        var communicationTasksToDelete = new IObjectBase[applicationTaskRelations.IsParentOfBusCfgCommunicationTask.Children(applTask).Count()];
        applicationTaskRelations.IsParentOfBusCfgCommunicationTask.Children(applTask).ToArray().CopyTo(communicationTasksToDelete, 0);

        foreach (var comTask in communicationTasksToDelete)
        {
          if (!communicationTaskRelations.IsParentOfBusCfgInPort.Children(comTask).Any() && 
            !communicationTaskRelations.IsParentOfBusCfgOutPort.Children(comTask).Any()) //If task is empty
          {
            RemoveTask(IdAccessor.GetValue(comTask), true); 
          }
          else
          {
            // A non-empty communication task takes BaseCycle and CycleRepetition from its parent
            // application task, so both run in the same cycle.
            communicationTaskData.BaseCycle.SetValue(comTask, applicationTaskData.BaseCycle.GetValue(applTask));
            communicationTaskData.CycleRepetition.SetValue(comTask, applicationTaskData.CycleRepetition.GetValue(applTask));
          }   
        }

        // Runs after the task's communication tasks have been removed or updated, so the counter
        // reflects the final set.
        RefreshTaskChainCounter(applTask, silentMode);
      }
    }


    /// <summary>
    /// Throws for an unknown id or a non-ECU entity. Returns early only when all three types are
    /// unchanged and ground state tasks already exist, so missing ground state tasks force a full
    /// rebuild even with identical hardware.
    /// </summary>
    internal void SetHardwareType(string nodeId, ESupportedBoardType boardType, ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, bool removeTaskConfiguration, bool silentMode)
    {
      if (!busCfgData.Entities.ECU.ContainsEntity(nodeId))
      {
        throw new EntityDoesNotExistException(nodeId);
      }

      var node = busCfgData.Entities.ECU.GetEntity(nodeId);

      if (!busCfgData.Entities.ECU.CanHandleEntity(node))
      {
        throw new IncorrectEntityTypeException(nodeId, busCfgData.Entities.ECU.GetType().ToString());
      }
      var eCUData = busCfgData.Entities.ECU.Data;

      var communicationTaskRelations = busCfgData.Entities.CommunicationTask.Relations;

      ESupportedBoardType oldBoardType = eCUData.BoardType.GetValue(node).Value;
      ESupportedIOBoardType oldIOBoardType = eCUData.IOBoardType.GetValue(node).Value;
      ESupportedCCType oldCCType = eCUData.CCType.GetValue(node).Value;

      //nothing to do
      if ((oldBoardType == boardType) && (oldIOBoardType == IOBoardType) && (oldCCType == CCType) && (busCfgData.Entities.GroundStateTask.TopNodes.Any()))
      {
        return;
      }
      
      /////////////
      //Now we update configuration
      /////////////

      //Check if task configuration must be removed
      if (removeTaskConfiguration)
      {
        //remove tasks
        if (CheckConfigurationAgainstHardware(nodeId, boardType, IOBoardType, CCType) == EBoardTypeCompatibilityLevel.Infeasible)
        {
          // With removal requested, any compatibility level except Infeasible is accepted. Every
          // top-level application, communication and ground state task in busCfgData is then
          // removed.
          throw new ArgumentException("Incorrect argument", "boardType");
        }

        // ToList takes a snapshot because RemoveTask changes TopNodes during the loop.
        foreach (var appTask in busCfgData.Entities.ApplicationTask.TopNodes.ToList())
        {
          RemoveTask(IdAccessor.GetValue(appTask), true);
        }

        foreach (var comTask in busCfgData.Entities.CommunicationTask.TopNodes.ToList())
        {
          RemoveTask(IdAccessor.GetValue(comTask), true);
        }

        foreach (var gst in busCfgData.Entities.GroundStateTask.TopNodes.ToList())
        {
          RemoveTask(IdAccessor.GetValue(gst), true);
        }
      }
      else 
      {
        // Without removal, only Equal compatibility is accepted, and only the ground state tasks
        // are removed before being rebuilt.
        if (CheckConfigurationAgainstHardware(nodeId, boardType, IOBoardType, CCType) != EBoardTypeCompatibilityLevel.Equal)
        {
          throw new ArgumentException("Incorrect argument", "boardType");
        }

        //remove UnitDelays <- it if board was changed, UnitDelays must be candidates for removing
        foreach (var gst in busCfgData.Entities.GroundStateTask.TopNodes.ToList()) 
        {
          RemoveTask(IdAccessor.GetValue(gst), true);
        }
      }
      

      // Each type is validated and written before the next one is checked, because the supported
      // I/O boards depend on the board, and the supported controllers depend on both. A throw here
      // leaves the earlier removals and writes in place.
      if (!GetSupportedProcessorBoards().Contains(boardType))
      {
        throw new ArgumentException("Incorrect argument", "boardType");
      }

      eCUData.BoardType.SetValue(node, boardType);

      if (!GetSupportedIOBoards(boardType).Contains(IOBoardType))
      {
        throw new ArgumentException("Incorrect argument", "IOboardType");
      }

      eCUData.IOBoardType.SetValue(node, IOBoardType);

      if (!GetSupportedCCs(boardType, IOBoardType).Contains(CCType))
      {
        throw new ArgumentException("Incorrect argument", "boardType");
      }

      eCUData.CCType.SetValue(node, CCType);

      // CreateGST rebuilds the ground state tasks for the new hardware, and a false result is
      // reported as an invalid board type.
      bool automate = CreateGST(node);
      if (!automate)
      {
        throw new ArgumentException("Incorrect argument", "boardType");
      }

      //Refresh WCETs
      RefreshAllTasksWCETs(node);

      //Soft update of Frames, signals and Arguments
      foreach (var commTask in busCfgData.Entities.CommunicationTask.TopNodes)
      {
        // Frames are only checked against the payload length of the new hardware. Signals of
        // frames that are too large are reported unless silentMode is set, and nothing is removed.
        foreach (var frame in communicationTaskRelations.IsParentOfBusCfgFrame.Children(commTask))
        {
          if (!m_torneTecNodeConsistencyChecker.CheckCompatibilityOfFramePayloadLength(frame))
          {
            if (!silentMode)
            {
              m_torneTecNodeConsistencyChecker.ReportSignalsOfTooBigPayloadFrame(frame);
            }
          }
        }
      }
    }

    #endregion
  }

}
