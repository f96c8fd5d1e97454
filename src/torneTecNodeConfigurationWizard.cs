/*
 * Automatically creates, places, checks and fills up to four communication tasks (static fetch,
 * static deliver, dynamic fetch and dynamic deliver) for one node of a FlexRay bus configuration.
 * SetDataStructuresReferences must run first: it supplies the bus configuration and K matrix
 * models that every other method reads, and it clears the four cached task references. The public
 * entry points use each frame's triggering type and port direction to decide which task a signal
 * or frame needs. They create that task on demand, with an offset derived from the cycle part
 * lengths and the ground state task (GST), then calibrate it and assign to it. The four task
 * references and four success flags persist across calls, and the offset-shifting methods undo
 * their writes when the consistency checker rejects the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using System.Globalization;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
  /// <summary>
  /// Class implementing the interface to configure a given torneTec node of the cluster in an automatic way in the configuration wizard
  /// </summary>
  internal class torneTecNodeConfigurationWizard : IdSPACENodeConfigurationWizard
  {
    ///Reference to the torneTec node configuration supporter.
    torneTecNodeConfigurationSupporter m_torneTecNodeConfigurationSupporter;
    /// <summary>
    /// Reference to the torneTec node consistency checker object
    /// </summary>
    torneTecNodeConsistencyChecker m_torneTecNodeConsistencyChecker;
    ///Reference to the automatic HW assignment engine
    AutomaticFramesToBuffersAssignmentEngine m_HWAssignmentEngine;

    ///Reference to the K matrix data structure
    IKMatrixData kMatrixData;
    //Reference to the bus configuration data structure
    IBusCfgData busCfgData;

    ///Reference to the FTComTaskStaticDeliver.
    IObjectBase m_FTComTaskStaticDeliver;
    ///Reference to the FTComTaskStaticFetch.
    IObjectBase m_FTComTaskStaticFetch;
    ///Reference to the FTComTaskDynamicDeliver.
    IObjectBase m_FTComTaskDynamicDeliver;
    ///Reference to the FTComTaskDynamicFetch.
    IObjectBase m_FTComTaskDynamicFetch;

    ///Reference to the format provider.
    IFormatProvider formatProvider;
    /// <summary>
    /// Flag indicating the result of automatic dynamic fetch task configuration
    /// </summary>
    bool DynamicFetchSuccessfulAssigmnent;
    /// <summary>
    /// Flag indicating the result of automatic dynamic deliver task configuration
    /// </summary>
    bool DynamicDeliverSuccessfulAssigmnent;
    /// <summary>
    /// Flag indicating the result of automatic static fetch task configuration
    /// </summary>
    bool StaticFetchSuccessfulAssigmnent;
    /// <summary>
    /// Flag indicating the result of automatic static deliver task configuration
    /// </summary>
    bool StaticDeliverSuccessfulAssigmnent;

    /// <summary>
    /// Reference to the id accessor
    /// </summary>
    IDataAccessor<string> IdAccessor;
    /// <summary>
    /// Reference to the SendMessage object
    /// </summary>
    SendMessage m_SendMessage;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="torneTecNodeConfigurationSupporter">Reference to the torneTec node configuration supporter object</param>
    /// <param name="torneTecNodeConsistencyChecker">Reference to the torneTec node consistency checker object</param>
    /// <param name="sendMessage">Reference to the SendMessage interface.</param>
    public torneTecNodeConfigurationWizard(IdSPACENodeConfigurationSupporter torneTecNodeConfigurationSupporter, IdSPACENodeConsistencyChecker torneTecNodeConsistencyChecker, SendMessage sendMessage)
    {
      // Kept for the informational messages sent when a wizard task cannot be created, fails
      // validation or ends up unused.
      m_SendMessage = sendMessage;
      // Both collaborators are cast to their concrete torneTec types, so passing any other
      // implementation of the interfaces throws InvalidCastException here, before any state is set
      // up.
      this.m_torneTecNodeConfigurationSupporter = (torneTecNodeConfigurationSupporter)torneTecNodeConfigurationSupporter;
      this.m_torneTecNodeConsistencyChecker = (torneTecNodeConsistencyChecker)torneTecNodeConsistencyChecker;

      // At this point the kMatrixData and busCfgData fields still hold their default null. The
      // engine gets the real models only when SetDataStructuresReferences forwards them, so that
      // call must come before any frame-to-buffer assignment.
      m_HWAssignmentEngine = new AutomaticFramesToBuffersAssignmentEngine(kMatrixData, busCfgData,sendMessage);

      // All four success flags start true. Only the assignment helpers clear them, and
      // AutomaticallyCreateAndConfigureTasks sets them back to true at its start.
      DynamicFetchSuccessfulAssigmnent = true;
      DynamicDeliverSuccessfulAssigmnent = true;

      StaticFetchSuccessfulAssigmnent = true;
      StaticDeliverSuccessfulAssigmnent = true;

      // A fixed en-US culture makes every numeric conversion in this class use a dot as the
      // decimal separator, whatever the machine's regional settings. Cycle lengths, macroticks and
      // offsets are therefore read the same way everywhere.
      this.formatProvider = CultureInfo.GetCultureInfo("en-US");
    }
    /// <summary>
    /// Hook for actions after ecu network read. Should be called after successfull 
    /// read of all torneTec nodes configurations from ECUs.
    /// </summary>
    public void RefreshAfterECUNetworkRead()
    {
    }

    /// <summary>
    /// Sets the K matrix data reference and bus configuration data reference in the specific consistency checker
    /// </summary>
    /// <param name="kMatrixData">reference to the K matrix data structure</param>
    /// <param name="busCfgData">reference to the bus configuration data structure</param>
    internal void SetDataStructuresReferences(IKMatrixData kMatrixData, IBusCfgData busCfgData)
    {
      // Every other method reads through these two models, so this must be called before any of
      // them. Calling it again switches the wizard to a different configuration.
      this.kMatrixData = kMatrixData;
      this.busCfgData = busCfgData;			
      // The cached wizard task references point into the previous model, so all four are dropped.
      // The FTComTask creators later find existing tasks again by task type, or create new ones.
      this.m_FTComTaskStaticDeliver=null;
      this.m_FTComTaskDynamicFetch = null;
      this.m_FTComTaskStaticFetch = null;
      this.m_FTComTaskDynamicDeliver = null;  
      // The hardware assignment engine receives the same two models, so buffer assignment and task
      // configuration work on identical data.
      m_HWAssignmentEngine.SetDataStructuresReferences(kMatrixData, busCfgData);
      // This one id accessor comes from the K matrix element entity. The class uses it to read the
      // ids of bus configuration objects as well: tasks, ports, signal instances and frames.
      this.IdAccessor = kMatrixData.Entities.Element.Data.Id;
    }

    /// <summary>
    /// Sets the PDU-to-object-to-buffer assignment considering the given transmission mode for static transmit buffers.
    /// </summary>
    /// <remarks>All other transmit buffers are locked in transmit mode MIXED.</remarks>
    /// <param name="nodeId">The identifier of the node that has to be configured.</param>
    /// <param name="transmissionMode">The transmission mode that has to be set in the Static TX buffers.</param>
    public void SetStaticTXBuffersTransmissionMode(string nodeId, EBufferTransmissionMode transmissionMode)
    {
      // Pure delegation: the engine stores the transmission mode and applies it.
      m_HWAssignmentEngine.SetStaticTXBuffersTransmissionMode(nodeId, transmissionMode);
    }

    /// <summary>
    /// Automatically shifts the configured WIZARD tasks to a task schedule consistent at cycle start or end
    /// </summary>
    /// <param name="ShiftToCycleStart"> flag to switch the shifting location  </param>
    /// <returns> flag for a successful execution </returns>
    internal bool ShiftWizardTasks(bool ShiftToCycleStart)
    {
      // Moves the GST, the automatic Dynamic Fetch task and the automatic Static Deliver task to
      // one of two placements. With ShiftToCycleStart the GST goes to offset 0; otherwise it is
      // placed so that it ends at the offset returned by
      // TimingAnalyzer.GSTTaskInitialOffsetCalculation. The result is then checked, and on any
      // failure all three earlier offsets are restored and false is returned.
      IBusCfgGroundStateTaskData groundStateTaskDataAccessor = busCfgData.Entities.GroundStateTask.Data;
      IBusCfgGroundStateTaskRelations groundStateTaskRelationsAccessor = busCfgData.Entities.GroundStateTask.Relations;
      IBusCfgECUData ecuDataAccessor = busCfgData.Entities.ECU.Data;
      IBusCfgECURelations ecuRelationsAccessor = busCfgData.Entities.ECU.Relations;
      IBusCfgClusterData clusterDataAccessor = busCfgData.Entities.Cluster.Data;
      IBusCfgCommunicationTaskData comTaskDataAccessor = busCfgData.Entities.CommunicationTask.Data;

      bool returnValue = true;

      // First() throws InvalidOperationException when the model has no ground state task. Reaching
      // the code below therefore guarantees a GST exists, so GetCorrectTimeAfterGST cannot return
      // its -1 fallback in this method. Only the first GST, its first ECU and that ECU's first
      // cluster are used.
      IObjectBase groundStateTask = busCfgData.Entities.GroundStateTask.TopNodes.First();
      // The original GST offset is read before any write, so each failure branch at the end can
      // put it back.
      uint oldGSTTaskOffset = Convert.ToUInt32(groundStateTaskDataAccessor.Offset.GetValue(groundStateTask));
      uint automaticComFetchOffset = 0;
      uint automaticComDeliverOffset = 0;
      IObjectBase ecu = groundStateTaskRelationsAccessor.IsChildOfBusCfgECU.Children(groundStateTask).First();
      // The board type feeds every TimingAnalyzer estimate below: initial offsets, WCET estimates
      // and free-space margins.
      ESupportedBoardType boardType = ecuDataAccessor.BoardType.GetValue(ecu).Value;
      IObjectBase cluster = ecuRelationsAccessor.IsChildOfBusCfgCluster.Children(ecu).First();

      // Counts the ECU's existing communication and application tasks plus one. Unlike
      // GetTaskCount, this does not add missing wizard tasks. Example: 3 communication and 2
      // application tasks give 6.
      uint taskCount = Convert.ToUInt32(ecuRelationsAccessor.IsParentOfBusCfgCommunicationTask.Children(ecu).Count() +
        ecuRelationsAccessor.IsParentOfBusCfgApplicationTask.Children(ecu).Count() + 1);

      if (ShiftToCycleStart)
      {
        // At cycle start the GST begins at 0. GetCorrectTimeAfterGST, used later for the Dynamic
        // Fetch, relies on exactly this, because it returns an absolute offset of 10 plus the GST
        // WCET.
        groundStateTaskDataAccessor.Offset.SetValue(groundStateTask, 0);
      }
      else
      {
        // tempGSTOffset is the point where the GST must end for the cycle-end placement. It is
        // computed from the cycle length and macrotick length, both converted with the en-US
        // provider.
        uint tempGSTOffset = TimingAnalyzer.GSTTaskInitialOffsetCalculation(Convert.ToDouble(clusterDataAccessor.GdCycle.GetValue(cluster), formatProvider),
          Convert.ToDouble(clusterDataAccessor.GdMacrotick.GetValue(cluster), formatProvider), boardType, false);

        // The WCET is estimated in advance for the current task count and for the node's master
        // role in the multiple-bus scenario. The estimate is used when it is larger than the
        // stored WCET.
        uint GSTWCET = Convert.ToUInt32(TimingAnalyzer.EstimateGSTWCETInAdvance(busCfgData, groundStateTask,
          taskCount, boardType, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()), formatProvider);

        uint oldGSTWCET = Convert.ToUInt32(groundStateTaskDataAccessor.WCET.GetValue(groundStateTask));

        // The GST is placed so it ends at tempGSTOffset, using the larger of the stored WCET and
        // the estimate. Example: tempGSTOffset 9000, stored WCET 300, estimate 420 gives an offset
        // of 8580.
        groundStateTaskDataAccessor.Offset.SetValue(groundStateTask, tempGSTOffset - (GSTWCET > oldGSTWCET ? GSTWCET : oldGSTWCET));
      }

      IObjectBase comTaskDynamicFetch = null;
      IObjectBase comTaskStaticDeliver = null;
      // If several tasks share a type, the last one in TopNodes order wins, because the loop keeps
      // overwriting the variable. A missing type leaves its variable null, and that task is simply
      // not moved.
      foreach (IObjectBase comTask in busCfgData.Entities.CommunicationTask.TopNodes)
      {
        if(comTaskDataAccessor.TaskType.GetValue(comTask).Value == ECommunciationTaskType.DynamicFetchTask)
          comTaskDynamicFetch = comTask;
        if(comTaskDataAccessor.TaskType.GetValue(comTask).Value == ECommunciationTaskType.StaticDeliverTask)
          comTaskStaticDeliver = comTask;
      }
      if (comTaskDynamicFetch != null)
      {
        // The Dynamic Fetch offset is saved in automaticComFetchOffset for the restore paths
        // below.
        automaticComFetchOffset = Convert.ToUInt32(comTaskDataAccessor.Offset.GetValue(comTaskDynamicFetch));

        int correctTime;
        // At cycle end the Dynamic Fetch goes to the free space after the static part starts, but
        // never below 10. At cycle start it goes 10 after the GST ends. Example for cycle start:
        // stored GST WCET 300 and estimate 350 give an offset of 360.
        if (!ShiftToCycleStart)
        {
          correctTime = TimingAnalyzer.FreeSpaceAfterStaticPartStart(taskCount, boardType);
          if (correctTime < 10)
          {
            correctTime = 10;
          }
        }
        else
        {
          correctTime = GetCorrectTimeAfterGST(taskCount, boardType);
        }
        comTaskDataAccessor.Offset.SetValue(comTaskDynamicFetch, Convert.ToUInt32(correctTime));
      }
      if (comTaskStaticDeliver != null)
      {
        // The Static Deliver offset is saved in automaticComDeliverOffset for the restore paths.
        automaticComDeliverOffset = Convert.ToUInt32(comTaskDataAccessor.Offset.GetValue(comTaskStaticDeliver));

        // Static Deliver must end before the reserved tail of the dynamic part. The end point is
        // ceil(static + dynamic) minus FreeSpaceBeforeDynamicPartEnd minus InitialWCET; the task's
        // own WCET is subtracted later to get the start offset.
        double staticPartLength = Convert.ToDouble(clusterDataAccessor.StaticPartLength.GetValue(cluster), formatProvider);
        double dynamicPartLength = Convert.ToDouble(clusterDataAccessor.DynamicPartLength.GetValue(cluster), formatProvider);

        int wcet = Convert.ToInt32(comTaskDataAccessor.WCET.GetValue(comTaskStaticDeliver));

        int taskEnd = Convert.ToInt32(Math.Ceiling(staticPartLength + dynamicPartLength)) - TimingAnalyzer.FreeSpaceBeforeDynamicPartEnd - TimingAnalyzer.InitialWCET(boardType);

        if (!ShiftToCycleStart)
        {
          // At cycle end the end point is pulled earlier so the task finishes before the GST. A
          // correctTime of 0 or -1 is ignored. The task count here comes from GetTaskCount, which
          // also counts missing wizard tasks, unlike taskCount above.
          int correctTime = GetCorrectTimeBeforeGST(TimingAnalyzer.InitialWCET(boardType), GetTaskCount(ecu),
            boardType);
          if (taskEnd > correctTime && correctTime > 0)
            taskEnd = correctTime;
        }

        // Example: static 3000 and dynamic 2000 give 5000. With reserved tail T and initial WCET
        // W, the end point is 5000 - T - W. A WCET of 150 then gives a start offset of 4850 - T -
        // W. A result of 0 or below falls back to offset 10.
        taskEnd -= wcet;
        if (taskEnd > 0)
          comTaskDataAccessor.Offset.SetValue(comTaskStaticDeliver, Convert.ToUInt32(taskEnd));
        else
          comTaskDataAccessor.Offset.SetValue(comTaskStaticDeliver, 10);
      }

      // The three checks run in order and only the first failure acts, because the later checks
      // require returnValue to still be true. Each failure first calls
      // CheckConfigurationConsistency(false), then restores the GST offset and the offset of every
      // wizard task that exists.
      if (comTaskDynamicFetch != null && !m_torneTecNodeConsistencyChecker.IsWizardTaskValid(comTaskDynamicFetch, true, ShiftToCycleStart))
      {
        m_torneTecNodeConsistencyChecker.CheckConfigurationConsistency(false);
        groundStateTaskDataAccessor.Offset.SetValue(groundStateTask, oldGSTTaskOffset);
        comTaskDataAccessor.Offset.SetValue(comTaskDynamicFetch, automaticComFetchOffset);
        if (comTaskStaticDeliver != null)
          comTaskDataAccessor.Offset.SetValue(comTaskStaticDeliver, automaticComDeliverOffset);
        returnValue = false;
      }
      // The Static Deliver check is reached only if the Dynamic Fetch passed or does not exist.
      // The third argument passed to IsWizardTaskValid is the placement flag, as for the Dynamic
      // Fetch check.
      if (returnValue && comTaskStaticDeliver != null && !m_torneTecNodeConsistencyChecker.IsWizardTaskValid(comTaskStaticDeliver, true, ShiftToCycleStart))
      {
        m_torneTecNodeConsistencyChecker.CheckConfigurationConsistency(false);
        groundStateTaskDataAccessor.Offset.SetValue(groundStateTask, oldGSTTaskOffset);
        comTaskDataAccessor.Offset.SetValue(comTaskStaticDeliver, automaticComDeliverOffset);
        if (comTaskDynamicFetch != null)
          comTaskDataAccessor.Offset.SetValue(comTaskDynamicFetch, automaticComFetchOffset);
        returnValue = false;
      }
      // Even when both tasks are valid, the shift is rejected if the consistency checker reports
      // preemption for the GST at its new offset.
      if (returnValue && m_torneTecNodeConsistencyChecker.IsPreemptionPresent(groundStateTask))
      {
        m_torneTecNodeConsistencyChecker.CheckConfigurationConsistency(false);
        groundStateTaskDataAccessor.Offset.SetValue(groundStateTask, oldGSTTaskOffset);
        if (comTaskDynamicFetch!=null)
          comTaskDataAccessor.Offset.SetValue(comTaskDynamicFetch, automaticComFetchOffset);
        if (comTaskStaticDeliver != null)
          comTaskDataAccessor.Offset.SetValue(comTaskStaticDeliver, automaticComDeliverOffset);
        returnValue = false;
      }

      // true means every moved offset was kept; false means all three offsets are back to their
      // values on entry.
      return returnValue;
    }

    /// <summary>
    /// Automatically shifts the Dynamic Deliver Wizard Task configured to allow for enough spacing from
    /// Static Fetch Wizard Task
    /// </summary>
    /// <returns> flag for a successful execution </returns>
    internal bool ShiftAutomaticComDeliverTasks(uint OffsetShiftValue)
    {
      // Applies OffsetShiftValue to both deliver tasks in place of the shift currently stored in
      // the project settings, and keeps it only if the whole configuration stays consistent. Only
      // the first project settings node is used.
      IBusCfgCommunicationTaskData comTaskDataAccessor = busCfgData.Entities.CommunicationTask.Data;
      IBusCfgProjectSettingsData projectSettingsDataAccessor = busCfgData.Entities.ProjectSettings.Data;
      IObjectBase projectSettings = busCfgData.Entities.ProjectSettings.TopNodes.First();

      bool returnValue = true;

      IObjectBase comTaskStaticDeliver = null;
      IObjectBase comTaskDynamicDeliver = null;
      // As in ShiftWizardTasks, the last task of each type in TopNodes order is the one shifted; a
      // missing type is skipped.
      foreach (IObjectBase comTask in busCfgData.Entities.CommunicationTask.TopNodes)
      {
        if (comTaskDataAccessor.TaskType.GetValue(comTask).Value == ECommunciationTaskType.StaticDeliverTask)
          comTaskStaticDeliver = comTask;
        if (comTaskDataAccessor.TaskType.GetValue(comTask).Value == ECommunciationTaskType.DynamicDeliverTask)
          comTaskDynamicDeliver = comTask;
      }
      uint oldComTaskStaticDeliverOffset = 0;
      uint oldComTaskDynamicDeliverOffset = 0;

      uint automaticComDeliverOffset=0;
      // A missing stored shift counts as 0, so the first call simply subtracts OffsetShiftValue.
      if(projectSettingsDataAccessor.AutomaticComDeliverTaskOffsetShift.GetValue(projectSettings)!=null)
        automaticComDeliverOffset=Convert.ToUInt32(projectSettingsDataAccessor.AutomaticComDeliverTaskOffsetShift.GetValue(projectSettings), formatProvider);

      if (comTaskStaticDeliver != null)
      {
        oldComTaskStaticDeliverOffset = Convert.ToUInt32(comTaskDataAccessor.Offset.GetValue(comTaskStaticDeliver));
        // The previously applied shift is added back and the new one subtracted. Example: offset
        // 4000 after a stored shift of 100, new shift 300: 4000 - 300 + 100 = 3800.
        comTaskDataAccessor.Offset.SetValue(comTaskStaticDeliver, oldComTaskStaticDeliverOffset - OffsetShiftValue + automaticComDeliverOffset);
      }
      if (comTaskDynamicDeliver != null)
      {
        oldComTaskDynamicDeliverOffset = comTaskDataAccessor.Offset.GetValue(comTaskDynamicDeliver).Value;
        comTaskDataAccessor.Offset.SetValue(comTaskDynamicDeliver, oldComTaskDynamicDeliverOffset - OffsetShiftValue + automaticComDeliverOffset);
      }

      // Unlike ShiftWizardTasks, validity here is judged by a full consistency check. On failure
      // both offsets return to their saved values and the stored shift stays as it was.
      if (!m_torneTecNodeConsistencyChecker.CheckConfigurationConsistency(false))
      {
        returnValue = false;
        if (comTaskStaticDeliver != null)
          comTaskDataAccessor.Offset.SetValue(comTaskStaticDeliver, oldComTaskStaticDeliverOffset);
        if(comTaskDynamicDeliver != null)
          comTaskDataAccessor.Offset.SetValue(comTaskDynamicDeliver, oldComTaskDynamicDeliverOffset);
      }
      else
      {
        // Only a successful shift is recorded, so the next call undoes exactly this amount.
        projectSettingsDataAccessor.AutomaticComDeliverTaskOffsetShift.SetValue(projectSettings, OffsetShiftValue);
      }
      return returnValue;
    }

    /// <summary>
    /// Check WIZARD task if it is candidate for automatic assignment procedure and perform that procedure
    /// </summary>
    /// <param name="HILNode"> HIL  node reference</param>
    /// <param name="HILSignalInstance"> HIL signal instance reference</param>
    /// <param name="HILPort"> port reference</param>
    private void AssignSignalToWizardTask(IObjectBase HILNode, IObjectBase HILSignalInstance, IObjectBase HILPort)
    {
      // Finds the wizard task a signal belongs to through the signal's parent frame and that
      // frame's K matrix ECU frame. Out-ports map to deliver tasks and all other ports to fetch
      // tasks. Dynamic triggering types map to the dynamic task; static, fixed-async, the listed
      // channel combination and unknown map to the static task. Results only affect the four
      // success flags.
      IBusCfgSignalInstanceRelations signalInstanceReferences = busCfgData.Entities.SignalInstance.Relations;
      IBusCfgFrameRelations frameReferences = busCfgData.Entities.Frame.Relations;

      IKMatrixFrameData kMatrixFrameDataManager = kMatrixData.Entities.Frame.Data;

      // Both First() calls throw InvalidOperationException if the signal instance has no parent
      // frame or the frame has no ECU frame reference.
      IObjectBase signalFrameReference = signalInstanceReferences.IsChildOfBusCfgFrame.Children(HILSignalInstance).First();
      IObjectBase signalECUFrameReference = frameReferences.ECUFrameRef.Children(signalFrameReference).First();

      if (busCfgData.Entities.OutPort.CanHandleEntity(HILPort))
      {
        EFrameTriggeringType ftt = kMatrixFrameDataManager.FrameTriggeringType.GetValue(signalECUFrameReference).Value;
        // For BOTH, the channel 2 triggering type decides. Triggering values not named in the
        // switch assign nothing and leave the flags untouched.
        if (ftt == EFrameTriggeringType.BOTH)
        {
          ftt = kMatrixFrameDataManager.FrameTriggeringTypeCh2.GetValue(signalECUFrameReference).Value;
        }
        switch (ftt)
        {
          case EFrameTriggeringType.DYNAMIC:
          case EFrameTriggeringType.DYNAMIC_PERIODIC:
          case EFrameTriggeringType.DYNAMIC_SINGLE:
            // The case breaks without error when the task is missing, when the checker finds
            // signal and task incompatible, or when AssignSignalToTask succeeds. Only a failed
            // assignment to an existing, compatible task clears the flag and ends the method.
            if ((m_FTComTaskDynamicDeliver == null) ||
                !m_torneTecNodeConsistencyChecker.IsSignalWithTaskCompatible(IdAccessor.GetValue(HILSignalInstance), 
                                                                            IdAccessor.GetValue(m_FTComTaskDynamicDeliver), 
                                                                            IdAccessor.GetValue(HILPort), true) ||
                                                                            m_torneTecNodeConfigurationSupporter.AssignSignalToTask(IdAccessor.GetValue(m_FTComTaskDynamicDeliver), 
                                                                                                                                  IdAccessor.GetValue(HILSignalInstance), 
                                                                                                                                  IdAccessor.GetValue(HILPort), true, false, true))
            {
              break;
            }
            DynamicDeliverSuccessfulAssigmnent = false;
            return;
          case EFrameTriggeringType.CHRL2_CHH1_CHRH2_CHL1:
          case EFrameTriggeringType.FIXED_ASYNC:
          case EFrameTriggeringType.STATIC:
          case EFrameTriggeringType.UNKNOWN:
            // The static case states the same rule in inverted form: the flag is cleared only when
            // the task exists, is compatible, and AssignSignalToTask returns false.
            if ((m_FTComTaskStaticDeliver != null) && m_torneTecNodeConsistencyChecker.IsSignalWithTaskCompatible(IdAccessor.GetValue(HILSignalInstance),
                                                                 IdAccessor.GetValue(m_FTComTaskStaticDeliver), 
                                                                 IdAccessor.GetValue(HILPort), true)
                                                                 && !m_torneTecNodeConfigurationSupporter.AssignSignalToTask(IdAccessor.GetValue(m_FTComTaskStaticDeliver), 
                                                                                                                  IdAccessor.GetValue(HILSignalInstance), 
                                                                                                                  IdAccessor.GetValue(HILPort), true, false, true))
            {
              StaticDeliverSuccessfulAssigmnent = false;
              return;
            }
            break;
        }
      }
      else
      {
        // The fetch branch repeats the triggering-type resolution, including the channel 2
        // fallback for BOTH, against the fetch tasks.
        EFrameTriggeringType ftt = kMatrixFrameDataManager.FrameTriggeringType.GetValue(signalECUFrameReference).Value;
        if (ftt == EFrameTriggeringType.BOTH)
        {
          ftt = kMatrixFrameDataManager.FrameTriggeringTypeCh2.GetValue(signalECUFrameReference).Value;
        }
        switch (ftt)
        {
          case EFrameTriggeringType.DYNAMIC:
          case EFrameTriggeringType.DYNAMIC_PERIODIC:
          case EFrameTriggeringType.DYNAMIC_SINGLE:
            if ((m_FTComTaskDynamicFetch == null) || 
                !m_torneTecNodeConsistencyChecker.IsSignalWithTaskCompatible(IdAccessor.GetValue(HILSignalInstance), 
                                                                                      IdAccessor.GetValue(m_FTComTaskDynamicFetch), 
                                                                                      IdAccessor.GetValue(HILPort), true) ||
                (m_torneTecNodeConfigurationSupporter.AssignSignalToTask(IdAccessor.GetValue(m_FTComTaskDynamicFetch), 
                                                                       IdAccessor.GetValue(HILSignalInstance), 
                                                                       IdAccessor.GetValue(HILPort), true, false, true)))
            {
              break;
            }
            DynamicFetchSuccessfulAssigmnent = false;
            return;
          case EFrameTriggeringType.CHRL2_CHH1_CHRH2_CHL1:
          case EFrameTriggeringType.FIXED_ASYNC:
          case EFrameTriggeringType.STATIC:
          case EFrameTriggeringType.UNKNOWN:
            // Here the flag is cleared and the switch falls through to break instead of returning,
            // which ends the method just the same.
            if ((m_FTComTaskStaticFetch != null) && 
                (m_torneTecNodeConsistencyChecker.IsSignalWithTaskCompatible(IdAccessor.GetValue(HILSignalInstance), IdAccessor.GetValue(m_FTComTaskStaticFetch), IdAccessor.GetValue(HILPort), true) &&
                 !m_torneTecNodeConfigurationSupporter.AssignSignalToTask(IdAccessor.GetValue(m_FTComTaskStaticFetch), 
                                                               IdAccessor.GetValue(HILSignalInstance), 
                                                               IdAccessor.GetValue(HILPort), true, false, true)))
            {
              StaticFetchSuccessfulAssigmnent = false;
            }
            break;
        }
      }
    }
    /// <summary>
    /// Check WIZARD task if it is candidate for automatic assignment procedure and perform that procedure
    /// </summary>
    /// <param name="HILNode"> HIL  node reference</param>
    /// <param name="HILFrame"> HIL frame reference</param>
    /// <param name="HILPort"> port reference</param>
    private void AssignFrameToWizardTask(IObjectBase HILNode, IObjectBase HILFrame, IObjectBase HILPort)
    {
      // Same routing and flag rules as AssignSignalToWizardTask, applied to a frame that has no
      // signal instances. It uses IsFrameWithTaskCompatible and AssignFrameToTask instead. The
      // triggering type is resolved once, before the port direction is checked.
      IBusCfgFrameRelations frameReferences = busCfgData.Entities.Frame.Relations;
      IKMatrixFrameData kMatrixFrameDataManager = kMatrixData.Entities.Frame.Data;

      // First() throws InvalidOperationException if the frame has no ECU frame reference.
      IObjectBase signalECUFrameReference = frameReferences.ECUFrameRef.Children(HILFrame).First();

      EFrameTriggeringType ftt = kMatrixFrameDataManager.FrameTriggeringType.GetValue(signalECUFrameReference).Value;
      if (ftt == EFrameTriggeringType.BOTH)
      {
        ftt = kMatrixFrameDataManager.FrameTriggeringTypeCh2.GetValue(signalECUFrameReference).Value;
      }
      if (busCfgData.Entities.OutPort.CanHandleEntity(HILPort))
      {
        switch (ftt)
        {
          case EFrameTriggeringType.DYNAMIC:
          case EFrameTriggeringType.DYNAMIC_PERIODIC:
          case EFrameTriggeringType.DYNAMIC_SINGLE:
            // A missing task, an incompatible frame or a successful assignment all break; only a
            // failed assignment to an existing, compatible Dynamic Deliver task clears its flag.
            if ((m_FTComTaskDynamicDeliver == null) ||
                !m_torneTecNodeConsistencyChecker.IsFrameWithTaskCompatible(IdAccessor.GetValue(HILFrame), IdAccessor.GetValue(m_FTComTaskDynamicDeliver), IdAccessor.GetValue(HILPort), true) ||
                 m_torneTecNodeConfigurationSupporter.AssignFrameToTask(IdAccessor.GetValue(m_FTComTaskDynamicDeliver),
                                                                      IdAccessor.GetValue(HILFrame),
                                                                      IdAccessor.GetValue(HILPort),
                                                                      true, false, true))
            {
              break;
            }
            DynamicDeliverSuccessfulAssigmnent = false;
            return;
          case EFrameTriggeringType.CHRL2_CHH1_CHRH2_CHL1:
          case EFrameTriggeringType.FIXED_ASYNC:
          case EFrameTriggeringType.STATIC:
          case EFrameTriggeringType.UNKNOWN:
            // Static Deliver flag cleared only for an existing, compatible task whose
            // AssignFrameToTask call returned false.
            if ((m_FTComTaskStaticDeliver != null) &&
                (m_torneTecNodeConsistencyChecker.IsFrameWithTaskCompatible(IdAccessor.GetValue(HILFrame), IdAccessor.GetValue(m_FTComTaskStaticDeliver), IdAccessor.GetValue(HILPort), true) &&
                 !m_torneTecNodeConfigurationSupporter.AssignFrameToTask(IdAccessor.GetValue(m_FTComTaskStaticDeliver),
                                                                       IdAccessor.GetValue(HILFrame),
                                                                       IdAccessor.GetValue(HILPort),
                                                                       true, false, true)))
            {
              StaticDeliverSuccessfulAssigmnent = false;
              return;
            }
            break;
        }
      }
      else
      {
        switch (ftt)
        {
          case EFrameTriggeringType.DYNAMIC:
          case EFrameTriggeringType.DYNAMIC_PERIODIC:
          case EFrameTriggeringType.DYNAMIC_SINGLE:
            // Same rule for the Dynamic Fetch task on in-port frames.
            if ((m_FTComTaskDynamicFetch == null) ||
                !m_torneTecNodeConsistencyChecker.IsFrameWithTaskCompatible(IdAccessor.GetValue(HILFrame), IdAccessor.GetValue(m_FTComTaskDynamicFetch), IdAccessor.GetValue(HILPort), true) ||
                 m_torneTecNodeConfigurationSupporter.AssignFrameToTask(IdAccessor.GetValue(m_FTComTaskDynamicFetch),
                                                                     IdAccessor.GetValue(HILFrame),
                                                                     IdAccessor.GetValue(HILPort),
                                                                     true, false, true))
            {
              break;
            }
            DynamicFetchSuccessfulAssigmnent = false;
            return;
          case EFrameTriggeringType.CHRL2_CHH1_CHRH2_CHL1:
          case EFrameTriggeringType.FIXED_ASYNC:
          case EFrameTriggeringType.STATIC:
          case EFrameTriggeringType.UNKNOWN:
            // Same rule for Static Fetch; the flag is cleared and the switch breaks rather than
            // returning.
            if ((m_FTComTaskStaticFetch != null) && 
                (m_torneTecNodeConsistencyChecker.IsFrameWithTaskCompatible(IdAccessor.GetValue(HILFrame), IdAccessor.GetValue(m_FTComTaskStaticFetch), IdAccessor.GetValue(HILPort), true) &&
                 !m_torneTecNodeConfigurationSupporter.AssignFrameToTask(IdAccessor.GetValue(m_FTComTaskStaticFetch),
                                                                     IdAccessor.GetValue(HILFrame),
                                                                     IdAccessor.GetValue(HILPort),
                                                                    true, false, true)))
            {
              StaticFetchSuccessfulAssigmnent = false;
            }
            break;
        }
      }
    }
    /// <summary>
    /// Check if task short name is unique in the ECU node
    /// </summary>
    /// <param name="nodeId"> node reference</param>
    /// <param name="shortName"> short name</param>
    /// <returns></returns>
    private bool IsTaskShortNameUnique(string nodeId, string shortName)
    {
      // Checks the node's application task short names first, then its communication task short
      // names, then its ground state task short names. Once a match is found, the remaining
      // categories are skipped. Returns true only when no name equals shortName.
      IBusCfgECURelations ecuRelationsAccessor = busCfgData.Entities.ECU.Relations;
      IBusCfgApplicationTaskData appTasksAccessor = busCfgData.Entities.ApplicationTask.Data;
      IBusCfgCommunicationTaskData comTaskAccessor = busCfgData.Entities.CommunicationTask.Data;
      IBusCfgGroundStateTaskData gstTaskAccessor = busCfgData.Entities.GroundStateTask.Data;

      bool returnValue = true;

      // GetEntity is called without a containment check. Both public entry points that lead here
      // throw for an unknown nodeId before reaching this method.
      IObjectBase HILNode = busCfgData.Entities.ECU.GetEntity(nodeId);
      foreach (IObjectBase task in ecuRelationsAccessor.IsParentOfBusCfgApplicationTask.Children(HILNode))
      {
        if (appTasksAccessor.ShortName.GetValue(task).Equals(shortName))
          returnValue = false;
      }
      if (returnValue)
      {
        foreach (IObjectBase task in ecuRelationsAccessor.IsParentOfBusCfgCommunicationTask.Children(HILNode))
        {
          if (comTaskAccessor.ShortName.GetValue(task).Equals(shortName))
            returnValue = false;
        }
      }
      if (returnValue)
      {
        foreach (IObjectBase task in ecuRelationsAccessor.IsParentOfBusCfgGroundStateTask.Children(HILNode))
        {
          if (gstTaskAccessor.ShortName.GetValue(task).Equals(shortName))
            returnValue = false;
        }
      }
      return returnValue;
    }

    /// <summary>
    /// Aid function to get the correct time before the start of the static part of the cycle to ensure
    /// that the configured task does not cross into the GST.
    /// </summary>
    /// <param name="TaskWCET"> Worst Case Execution Time of the configured task</param>
    /// <param name="taskCount"> number of tasks in the configured ECU</param>
    /// <param name="boardType">The board Type</param>
    /// <returns>correct offset to the task or -1 if impossible to configure</returns>
    private int GetCorrectTimeBeforeGST(int TaskWCET, uint taskCount, ESupportedBoardType boardType)
    {
      // Latest start at which a task of TaskWCET still ends FreeSpaceBeforeGST before the GST
      // begins. Expected GST growth (estimate minus stored WCET) is subtracted as well, but only
      // when positive. Example: GST offset 8000, stored WCET 300, estimate 350, TaskWCET 200,
      // reserved gap G gives 8000 - G - 200 - 50 = 7750 - G.
      int time = -1;
      IBusCfgGroundStateTaskData groundStateTaskDataAccessor = busCfgData.Entities.GroundStateTask.Data;
      // Without any GST the result stays -1. All callers ignore values of 0 or below, so the task
      // offset is then left as computed.
      if (busCfgData.Entities.GroundStateTask.TopNodes.Any())
      {
        IObjectBase gstTask = busCfgData.Entities.GroundStateTask.TopNodes.First();
        int oldWCET = Convert.ToInt32(groundStateTaskDataAccessor.WCET.GetValue(gstTask), formatProvider);
        int taskStart = Convert.ToInt32(groundStateTaskDataAccessor.Offset.GetValue(gstTask), formatProvider);

        int GSTWCET = Convert.ToInt32(TimingAnalyzer.EstimateGSTWCETInAdvance(busCfgData, gstTask,
          taskCount, boardType, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()), formatProvider);
        if (GSTWCET > oldWCET)
        {
          // When the estimate is not larger than the stored WCET, the else branch uses the stored
          // WCET alone and no growth is subtracted.
          time = taskStart - TimingAnalyzer.FreeSpaceBeforeGST - TaskWCET - (GSTWCET - oldWCET);
        }
        else
        {
          time = taskStart - TimingAnalyzer.FreeSpaceBeforeGST - TaskWCET;
        }
      }
      return time;

    }
    /// <summary>
    /// Aid function to get the correct time after the start of the GST to ensure
    /// that the configured task does not cross into the static part.
    /// </summary>
    /// <param name="taskCount"> number of tasks in the configured ECU</param>
    /// <param name="boardType">The board Type</param>
    /// <returns>correct offset to the task or -1 if impossible to configure</returns>
    private int GetCorrectTimeAfterGST(uint taskCount, ESupportedBoardType boardType)
    {
      // Returns 10 plus the larger of the stored and estimated GST WCET, or -1 without a GST. The
      // value is an absolute offset and ignores the GST's own offset, so it lands 10 after the GST
      // end only when the GST starts at 0. ShiftWizardTasks ensures this in its cycle-start case.
      // Example: WCET 300, estimate 350 gives 360.
      int time = -1;
      IBusCfgGroundStateTaskData groundStateTaskDataAccessor = busCfgData.Entities.GroundStateTask.Data;
      if (busCfgData.Entities.GroundStateTask.TopNodes.Any())
      {
        IObjectBase gstTask = busCfgData.Entities.GroundStateTask.TopNodes.First();
        int wcet = Convert.ToInt32(groundStateTaskDataAccessor.WCET.GetValue(gstTask), formatProvider);

        int GSTWCET = Convert.ToInt32(TimingAnalyzer.EstimateGSTWCETInAdvance(busCfgData, gstTask,
          taskCount, boardType, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()), formatProvider);

        if (GSTWCET > wcet)
        {
          time = 10 + GSTWCET;
        }
        else
        {
          time = 10 + wcet;
        }
      }
      return time;

    }

    /// <summary>
    /// Calibrates the Task Offset according to its initial position in the cycle (statid or dynamic 
    /// part of the cycle).
    /// </summary>
    /// <param name="Task">Reference to the configured task.</param>
    /// <param name="boardType">Reference to the board type.</param>
    /// <param name="IsPreparedForMultipleBussesOnCNAndIsSlave">Flag indicating if the node is slave in a multiple bus on CN scenario</param>
    private void CalibrateTaskOffsetAgainstGST(IObjectBase Task, ESupportedBoardType boardType, bool IsPreparedForMultipleBussesOnCNAndIsSlave)
    {
      // Moves a task earlier so it ends before the GST, never later. Nothing happens for a null
      // task or for a slave node in the multiple-bus scenario.
      int correctTime;
      IBusCfgAbstractTaskRelations taskRelationsAccessor = busCfgData.Entities.AbstractTask.Relations;
      IBusCfgAbstractTaskData taskDataAccessor=busCfgData.Entities.AbstractTask.Data;
      IBusCfgECURelations ecuRelationsAccessor = busCfgData.Entities.ECU.Relations;
      if (Task != null && !IsPreparedForMultipleBussesOnCNAndIsSlave)
      {
        // First() throws InvalidOperationException if the task has no parent ECU.
        IObjectBase ecu = taskRelationsAccessor.IsChildOfBusCfgECU.Children(Task).First();
        int WCET = Convert.ToInt32(taskDataAccessor.WCET.GetValue(Task), formatProvider);
        // The count is the ECU's existing communication and application tasks plus one, without
        // the wizard-task additions that GetTaskCount makes.
        uint taskCount = Convert.ToUInt32(ecuRelationsAccessor.IsParentOfBusCfgCommunicationTask.Children(ecu).Count() +
            (ecuRelationsAccessor.IsParentOfBusCfgApplicationTask.Children(ecu).Count() + 1));
        correctTime = GetCorrectTimeBeforeGST(WCET, taskCount, boardType);
        int taskOffset = Convert.ToInt32(taskDataAccessor.Offset.GetValue(Task), formatProvider);
        // Example: offset 8500 with correctTime 7700 becomes 7700; offset 7000 stays as it is; a
        // correctTime of -1 leaves the offset untouched.
        if (taskOffset > correctTime && correctTime > 0)
        {
          taskOffset = correctTime;
          taskDataAccessor.Offset.SetValue(Task, Convert.ToUInt32(taskOffset, formatProvider));
        }
      }
    }

    /// <summary>
    /// Configures the paraters if the task to be Settable to x tasks from the Kmatrix 
    /// </summary>
    /// <param name="Task">Reference to the configured task.</param>
    private void ConfigureTaskParameters(IObjectBase Task)
    {
      // Marks the short name, offset, base cycle, cycle repetition and WCET as not settable, which
      // locks the timing the wizard chose. A null task is ignored.
      IBusCfgAbstractTaskData taskDataAccessor = busCfgData.Entities.AbstractTask.Data;
      if (Task != null)
      {
        taskDataAccessor.ShortName.SetSettable(Task, false);
        taskDataAccessor.Offset.SetSettable(Task, false);
        taskDataAccessor.BaseCycle.SetSettable(Task, false);
        taskDataAccessor.CycleRepetition.SetSettable(Task, false);
        taskDataAccessor.WCET.SetSettable(Task, false);
      }
    }

    /// <summary>
    /// Calibrates the timing of the Wizard Tasks to avoid runtime errors due to missalignment of tasks.
    /// </summary>
    /// <param name="boardType">The type of the board on which the tasks were configured.</param>
    private void CalibrateTasksTiming(ESupportedBoardType boardType)
    {
      // Each of the four cached wizard tasks goes through the same sequence. A reference whose
      // task is gone from the model is dropped. Otherwise the offset is pulled before the GST and
      // the task is checked: a valid task gets its parameters locked, an invalid one is deleted,
      // its reference cleared and its slot name reported.
      if(m_FTComTaskDynamicFetch!=null)
      {
        // A stale reference, whose task was removed from the model elsewhere, is simply forgotten
        // without a message.
        if(!busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskDynamicFetch)))
        {
          m_FTComTaskDynamicFetch=null;
        }
        else
        {
		      CalibrateTaskOffsetAgainstGST(m_FTComTaskDynamicFetch, boardType, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave());
          // The third validity argument here is the slave flag. ShiftWizardTasks passes its
          // cycle-start flag in the same position.
          if (m_torneTecNodeConsistencyChecker.IsWizardTaskValid(m_FTComTaskDynamicFetch, true, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave()))
		      {	
			      ConfigureTaskParameters(m_FTComTaskDynamicFetch);
		      }
		      else
		      {
			      // The task is removed from the model before its reference is cleared. The
			      // message names the wizard slot, such as FTComTaskDynamicFetch, not the task's
			      // short name.
			      m_torneTecNodeConfigurationSupporter.RemoveTask(IdAccessor.GetValue(m_FTComTaskDynamicFetch));
			      m_FTComTaskDynamicFetch=null;
            m_SendMessage.Invoke(MessageIDList.MSG_WZRD_AFTER_KMATRIX_CHANGE_TASK_REMOVED, MessagePriority.INFORMATIONLEVEL3, this, new object[] { "FTComTaskDynamicFetch" });
		      }
        }
	    }
	    if(m_FTComTaskDynamicDeliver!=null)
	    {
        if (!busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskDynamicDeliver)))
        {
          m_FTComTaskDynamicDeliver = null;
        }
        else
        {
		      // Same calibration and check for the Dynamic Deliver task.
		      CalibrateTaskOffsetAgainstGST(m_FTComTaskDynamicDeliver, boardType, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave());
          if (m_torneTecNodeConsistencyChecker.IsWizardTaskValid(m_FTComTaskDynamicDeliver, true, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave()))
		      {	
			      ConfigureTaskParameters(m_FTComTaskDynamicDeliver);
		      }
		      else
		      {
			      m_torneTecNodeConfigurationSupporter.RemoveTask(IdAccessor.GetValue(m_FTComTaskDynamicDeliver));
			      m_FTComTaskDynamicDeliver=null;
            m_SendMessage.Invoke(MessageIDList.MSG_WZRD_AFTER_KMATRIX_CHANGE_TASK_REMOVED, MessagePriority.INFORMATIONLEVEL3, this, new object[] { "FTComTaskDynamicDeliver" });
		      }
        }
	    }
	    if(m_FTComTaskStaticFetch!=null)
	    {
        if (!busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskStaticFetch)))
        {
          m_FTComTaskStaticFetch = null;
        }
        else
        {
		      // Same calibration and check for the Static Fetch task.
		      CalibrateTaskOffsetAgainstGST(m_FTComTaskStaticFetch, boardType, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave());
          if (m_torneTecNodeConsistencyChecker.IsWizardTaskValid(m_FTComTaskStaticFetch, true, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave()))
		      {	
			      ConfigureTaskParameters(m_FTComTaskStaticFetch);
		      }
		      else
		      {
			      m_torneTecNodeConfigurationSupporter.RemoveTask(IdAccessor.GetValue(m_FTComTaskStaticFetch));
			      m_FTComTaskStaticFetch=null;
            m_SendMessage.Invoke(MessageIDList.MSG_WZRD_AFTER_KMATRIX_CHANGE_TASK_REMOVED, MessagePriority.INFORMATIONLEVEL3, this, new object[] { "FTComTaskStaticFetch" });
		      }
        }
	    }
	    // Static Deliver is handled last, so the early return after clearing a stale reference
	    // skips no other task.
	    if(m_FTComTaskStaticDeliver!=null)
	    {
        if (!busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskStaticDeliver)))
	      {
		      m_FTComTaskStaticDeliver=null;
		      return;
	      }
	      CalibrateTaskOffsetAgainstGST(m_FTComTaskStaticDeliver, boardType, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave());
        if (m_torneTecNodeConsistencyChecker.IsWizardTaskValid(m_FTComTaskStaticDeliver, true, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave()))
	      {	
		      ConfigureTaskParameters(m_FTComTaskStaticDeliver);
	      }
	      else
	      {
		      m_torneTecNodeConfigurationSupporter.RemoveTask(IdAccessor.GetValue(m_FTComTaskStaticDeliver));
		      m_FTComTaskStaticDeliver=null;
          m_SendMessage.Invoke(MessageIDList.MSG_WZRD_AFTER_KMATRIX_CHANGE_TASK_REMOVED, MessagePriority.INFORMATIONLEVEL3, this, new object[] { "FTComTaskStaticDeliver" });
	      }
      }
    }

    /// <summary>
    /// Generates a task short name that is unique in the selected ECU
    /// </summary>
    /// <param name="nodeId">Reference to the identified of the configured node.</param>
    /// <param name="shortName">String with the short name to be enhanced with the unique index</param>
    /// <returns>the unique short name</returns>
    private string FindUniqueTaskShortName(string nodeId, string shortName)
    {
      // Tries the base name first, then appends 1, 2, 3 and so on to the base name, not to the
      // previous attempt. Example: if ComTaskStaticFetch and ComTaskStaticFetch1 already exist,
      // the result is ComTaskStaticFetch2. The loop ends only when a free name is found.
      uint i = 1;
      string newShortName = shortName;
      while (!IsTaskShortNameUnique(nodeId, newShortName))
      {
        newShortName = shortName + i.ToString();
        i++;
      }
      return newShortName;
    }
    /// <summary>
    /// Automatically create and configure a Communication Task (Fetch or
    /// Deliver) Static Deliver.
    /// </summary>
    /// <param name="nodeId">Reference to the configured node.</param>
    /// <returns>Reference to the created task. If not possible null.</returns>
    private IObjectBase FTComTaskStaticDeliver(string nodeId)
    {
      // Returns the cached Static Deliver task if one is set; otherwise the last existing
      // communication task of that type; otherwise it tries to create one. The result is stored in
      // m_FTComTaskStaticDeliver and may be null when the cycle is too short or creation fails.
      IBusCfgCommunicationTaskData comTaskDataAccessor = busCfgData.Entities.CommunicationTask.Data;
      IBusCfgRootRelations rootRelationsAccessor = busCfgData.Entities.Root.Relations;
      IBusCfgECUData ecuDataAccessor = busCfgData.Entities.ECU.Data;
      IBusCfgClusterData clusterDataAccessor = busCfgData.Entities.Cluster.Data;
      IBusCfgProjectSettingsData projectSettingsAccessor = busCfgData.Entities.ProjectSettings.Data;

      // A reference whose task has been deleted from the model is discarded before the lookup.
      if (m_FTComTaskStaticDeliver != null && !busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskStaticDeliver)))
      {
        m_FTComTaskStaticDeliver = null;
      }
      if (m_FTComTaskStaticDeliver == null)
      {
        foreach (IObjectBase comTask in busCfgData.Entities.CommunicationTask.TopNodes)
        {
          if (comTaskDataAccessor.TaskType.GetValue(comTask).Value == ECommunciationTaskType.StaticDeliverTask)
          {
            m_FTComTaskStaticDeliver = comTask;
          }
        }
        if (m_FTComTaskStaticDeliver == null)
        {
          // Only the first cluster under the first root node is used; First() throws
          // InvalidOperationException if either is missing.
          IObjectBase clusterObject = rootRelationsAccessor.IsParentOfBusCfgCluster.Children(busCfgData.Entities.Root.TopNodes.First()).First();
          IObjectBase HILNode = busCfgData.Entities.ECU.GetEntity(nodeId);

          ESupportedBoardType boardType = ecuDataAccessor.BoardType.GetValue(HILNode).Value;
          double staticPartLength = Convert.ToDouble(clusterDataAccessor.StaticPartLength.GetValue(clusterObject), formatProvider);
          double dynamicPartLength = Convert.ToDouble(clusterDataAccessor.DynamicPartLength.GetValue(clusterObject), formatProvider);
          double macrotickLength = Convert.ToDouble(clusterDataAccessor.GdMacrotick.GetValue(clusterObject), formatProvider);
          // GdStaticSlot is multiplied by the macrotick length to bring the static slot into the
          // same unit as the part lengths.
          double staticSlotLength = clusterDataAccessor.GdStaticSlot.GetValue(clusterObject).Value * macrotickLength;


          // GetTaskCount counts existing tasks plus each other wizard task still missing. The +1
          // passed below adds the Static Deliver task being created, so the GST estimate covers
          // the full final task set.
          uint taskCount = GetTaskCount(HILNode);

          // If the dynamic part cannot hold both its start margin and its end margin, no task is
          // created and null is returned after an informational message.
          if (dynamicPartLength < TimingAnalyzer.FreeSpaceAfterDynamicPartStart(staticSlotLength, macrotickLength) + TimingAnalyzer.FreeSpaceBeforeDynamicPartEnd)
          {
            m_SendMessage.Invoke(MessageIDList.MSG_WZRD_STATIC_PART_TO_SHORT, MessagePriority.INFORMATIONLEVEL3, this, new object[] { "Automatic StaticDeliver" });
          }
          else
          {
            // Same end point as in ShiftWizardTasks: ceil(static + dynamic) minus
            // FreeSpaceBeforeDynamicPartEnd minus InitialWCET. For a non-slave node it is then
            // pulled earlier to end before the GST.
            int taskEnd = Convert.ToInt32(Math.Ceiling(staticPartLength + dynamicPartLength),
              formatProvider) - TimingAnalyzer.FreeSpaceBeforeDynamicPartEnd - TimingAnalyzer.InitialWCET(boardType);
            if (!m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave())
            {
              int correctTime = GetCorrectTimeBeforeGST(TimingAnalyzer.InitialWCET(boardType), taskCount + 1, boardType);
              if (taskEnd > correctTime && correctTime > 0)
                taskEnd = correctTime;
            }
            IObjectBase projectSettings = busCfgData.Entities.ProjectSettings.TopNodes.First();
            // The stored deliver shift is subtracted. Example: an end point of 4600 with a stored
            // shift of 100 gives offset 4500. Only offsets above 10 lead to creation; otherwise
            // the reference stays null and the message below is sent.
            long automaticComDeliverOffset=taskEnd - Convert.ToUInt32(projectSettingsAccessor.AutomaticComDeliverTaskOffsetShift.GetValue(projectSettings),formatProvider); ;
            if (automaticComDeliverOffset > 10)
            {
              taskEnd = Convert.ToInt32(automaticComDeliverOffset);
              // The task receives a unique short name, the computed offset and the fixed flags;
              // CreateTask may return null.
              m_FTComTaskStaticDeliver = m_torneTecNodeConfigurationSupporter.CreateTask(nodeId, ETaskType.Communication,
                                                                                       ECommunciationTaskType.StaticDeliverTask,
                                                                                       FindUniqueTaskShortName(nodeId, "ComTaskStaticDeliver"),
                                                                                       false, Convert.ToUInt32(taskEnd, formatProvider), true, false);
            }
            if (m_FTComTaskStaticDeliver == null)
            {
              // Reached both when the shifted offset was 10 or less and when CreateTask returned
              // null.
              m_SendMessage.Invoke(MessageIDList.MSG_WZRD_AFTER_KMATRIX_CHANGE_TASK_REMOVED, MessagePriority.INFORMATIONLEVEL3, this, new object[] { "ComTaskStaticDeliver" });
            }
          }
        }
      }
      return m_FTComTaskStaticDeliver;
    }

    /// <summary>
    /// Method to get the current number of configured tasks in the node plus the  
    /// number of wizard tasks in the Node 
    /// </summary>
    /// <param name="HILNode">Reference to the configured node.</param>
    /// <returns> number of tasks</returns>
    private uint GetTaskCount(IObjectBase HILNode)
    {
      // The count is existing communication plus application tasks plus one, then one more for
      // each of Dynamic Fetch, Dynamic Deliver and Static Fetch that is unset or no longer in the
      // model. Static Deliver is not counted. Example: 3 + 2 + 1 with no wizard tasks yet gives 9.
      IBusCfgECURelations ecuRelationsAccessor = busCfgData.Entities.ECU.Relations;

      uint taskCount = Convert.ToUInt32(ecuRelationsAccessor.IsParentOfBusCfgCommunicationTask.Children(HILNode).Count() +
        ecuRelationsAccessor.IsParentOfBusCfgApplicationTask.Children(HILNode).Count() + 1);
      if (m_FTComTaskDynamicFetch == null)
      {
        taskCount++;
      }
      else if (!(busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskDynamicFetch))))
      {
        taskCount++;
      }
      if (m_FTComTaskDynamicDeliver == null)
      {
        taskCount++;
      }
      else if (!(busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskDynamicDeliver))))
      {
        taskCount++;
      }
      if (m_FTComTaskStaticFetch == null)
      {
        taskCount++;
      }
      else if (!(busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskStaticFetch))))
      {
        taskCount++;
      }
      return taskCount;
    }

    /// <summary>
    /// Automatically create and configure a Communication Task (Fetch or
    /// Deliver) for Static Fetch.
    /// </summary>
    /// <param name="nodeId">Reference to the configured node.</param>
    /// <returns>Reference to the created task. If not possible null.</returns>
    private IObjectBase FTComTaskStaticFetch(string nodeId)
    {
      // Same find-or-create pattern as FTComTaskStaticDeliver, for the Static Fetch type. A newly
      // created task starts just after the dynamic part begins and is not moved by the stored
      // deliver shift.
      IBusCfgCommunicationTaskData comTaskDataAccessor = busCfgData.Entities.CommunicationTask.Data;

      IBusCfgRootRelations rootRelationsAccessor = busCfgData.Entities.Root.Relations;
      IBusCfgECUData ecuDataAccessor = busCfgData.Entities.ECU.Data;
      IBusCfgClusterData clusterDataAccessor = busCfgData.Entities.Cluster.Data;
      IBusCfgECURelations ecuRelationsAccessor = busCfgData.Entities.ECU.Relations;

      if (m_FTComTaskStaticFetch != null && !(busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskStaticFetch))))
      {
        m_FTComTaskStaticFetch = null;
      }
      if (m_FTComTaskStaticFetch == null)
      {
        foreach (IObjectBase comTask in busCfgData.Entities.CommunicationTask.TopNodes)
        {
          if (comTaskDataAccessor.TaskType.GetValue(comTask).Value == ECommunciationTaskType.StaticFetchTask)
          {
            m_FTComTaskStaticFetch = comTask;
          }
        }
        if (m_FTComTaskStaticFetch == null)
        {
          IObjectBase clusterObject = rootRelationsAccessor.IsParentOfBusCfgCluster.Children(busCfgData.Entities.Root.TopNodes.First()).First();
          IObjectBase HILNode = busCfgData.Entities.ECU.GetEntity(nodeId);

          ESupportedBoardType boardType = ecuDataAccessor.BoardType.GetValue(HILNode).Value;

          double staticPartLength = Convert.ToDouble(clusterDataAccessor.StaticPartLength.GetValue(clusterObject), formatProvider);
          double dynamicPartLength = Convert.ToDouble(clusterDataAccessor.DynamicPartLength.GetValue(clusterObject), formatProvider);
          double macrotickLength = Convert.ToDouble(clusterDataAccessor.GdMacrotick.GetValue(clusterObject), formatProvider);
          double staticSlotLength = clusterDataAccessor.GdStaticSlot.GetValue(clusterObject).Value * macrotickLength;

          // Counts existing tasks plus one, plus each of the other three wizard tasks that is
          // unset or stale. This matches GetTaskCount with Static Deliver counted in place of
          // Static Fetch.
          uint taskCount = Convert.ToUInt32(ecuRelationsAccessor.IsParentOfBusCfgCommunicationTask.Children(HILNode).Count() +
            (ecuRelationsAccessor.IsParentOfBusCfgApplicationTask.Children(HILNode).Count() + 1));
          if(m_FTComTaskStaticDeliver==null)
          {
            taskCount++;
          }
          else if (!(busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskStaticDeliver))))
          {
            taskCount++;
          }
          if(m_FTComTaskDynamicFetch==null)
          {
            taskCount++;
          }
          else if (!(busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskDynamicFetch))))
          {
            taskCount++;
          }
          if (m_FTComTaskDynamicDeliver == null)
          {
            taskCount++;
          }
          else if (!(busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskDynamicDeliver))))
          {
            taskCount++;
          }

          // The dynamic part must hold both the free space after its start and the free space
          // before its end; otherwise no task is created.
          if (dynamicPartLength < TimingAnalyzer.FreeSpaceBeforeDynamicPartEnd + TimingAnalyzer.FreeSpaceAfterDynamicPartStart(staticSlotLength, macrotickLength))
          {
            m_SendMessage.Invoke(MessageIDList.MSG_WZRD_STATIC_PART_TO_SHORT, MessagePriority.INFORMATIONLEVEL3, this, new object[] { "Automatic StaticFetch" });
          }
          else
          {
            // The start is ceil(static part length + free space after the dynamic part start).
            // Example: static 3000 and a margin of 120.5 give 3121.
            int taskStart = Convert.ToInt32(Math.Ceiling(staticPartLength + TimingAnalyzer.FreeSpaceAfterDynamicPartStart(staticSlotLength, macrotickLength)), formatProvider);
            if (!m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave())
            {
              // Unless the node is a slave, the start is pulled earlier so the task ends before
              // the GST; a result of 0 or -1 is ignored.
              int correctTime = GetCorrectTimeBeforeGST(TimingAnalyzer.InitialWCET(boardType), taskCount + 1, boardType);
              if (taskStart > correctTime && correctTime > 0)
                taskStart = correctTime;
            }

            m_FTComTaskStaticFetch = m_torneTecNodeConfigurationSupporter.CreateTask(nodeId, ETaskType.Communication,
                                                                                   ECommunciationTaskType.StaticFetchTask,
                                                                                   FindUniqueTaskShortName(nodeId, "ComTaskStaticFetch"), false, Convert.ToUInt32(taskStart, formatProvider),
                                                                                   true, false);
            // A null result from CreateTask is reported with the task's base name.
            if (m_FTComTaskStaticFetch == null)
            {
              m_SendMessage.Invoke(MessageIDList.MSG_WZRD_AFTER_KMATRIX_CHANGE_TASK_REMOVED, MessagePriority.INFORMATIONLEVEL3, this, new object[] { "ComTaskStaticFetch" });
            }
          }
        }
      }
      return m_FTComTaskStaticFetch;
    }

    /// <summary>
    /// Automatically create and configure a Communication Task for Dynamic Deliver
    /// </summary>
    /// <param name="nodeId">Reference to the configured node.</param>
    /// <returns>Reference to the created task. If not possible null.</returns>
    private IObjectBase FTComTaskDynamicDeliver(string nodeId)
    {
      // Find-or-create for Dynamic Deliver. A newly created task is placed to end just before the
      // static part ends, and is then moved earlier by the stored deliver shift.
      IBusCfgCommunicationTaskData comTaskDataAccessor = busCfgData.Entities.CommunicationTask.Data;
      IBusCfgRootRelations rootRelationsAccessor = busCfgData.Entities.Root.Relations;
      IBusCfgECUData ecuDataAccessor = busCfgData.Entities.ECU.Data;
      IBusCfgClusterData clusterDataAccessor = busCfgData.Entities.Cluster.Data;
      IBusCfgECURelations ecuRelationsAccessor = busCfgData.Entities.ECU.Relations;
      IBusCfgProjectSettingsData projectSettingsAccessor = busCfgData.Entities.ProjectSettings.Data;

      if (m_FTComTaskDynamicDeliver != null && !(busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskDynamicDeliver))))
      {
        m_FTComTaskDynamicDeliver=null;
      }
      if (m_FTComTaskDynamicDeliver == null)
      {
        foreach (IObjectBase comTask in busCfgData.Entities.CommunicationTask.TopNodes)
        {
          if (comTaskDataAccessor.TaskType.GetValue(comTask).Value == ECommunciationTaskType.DynamicDeliverTask)
          {
            m_FTComTaskDynamicDeliver = comTask;
          }
        }
        if (m_FTComTaskDynamicDeliver== null)
        {
          IObjectBase clusterObject = rootRelationsAccessor.IsParentOfBusCfgCluster.Children(busCfgData.Entities.Root.TopNodes.First()).First();
          IObjectBase HILNode = busCfgData.Entities.ECU.GetEntity(nodeId);

          ESupportedBoardType boardType = ecuDataAccessor.BoardType.GetValue(HILNode).Value;

          double staticPartLength = Convert.ToDouble(clusterDataAccessor.StaticPartLength.GetValue(clusterObject), formatProvider);
          double macrotickLength = Convert.ToDouble(clusterDataAccessor.GdMacrotick.GetValue(clusterObject), formatProvider);
          double staticSlotLength = clusterDataAccessor.GdStaticSlot.GetValue(clusterObject).Value * macrotickLength;


          // Existing tasks plus one, plus each missing or stale one among Dynamic Fetch, Static
          // Fetch and Static Deliver.
          uint taskCount = Convert.ToUInt32(ecuRelationsAccessor.IsParentOfBusCfgCommunicationTask.Children(HILNode).Count() +
            (ecuRelationsAccessor.IsParentOfBusCfgApplicationTask.Children(HILNode).Count() + 1));
          if (m_FTComTaskDynamicFetch == null)
          {
            taskCount++;
          }
          else if (!(busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskDynamicFetch))))
          {
            taskCount++;
          }
          if (m_FTComTaskStaticFetch == null)
          {
            taskCount++;
          }
          else if (!(busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskStaticFetch))))
          {
            taskCount++;
          }
          if (m_FTComTaskStaticDeliver == null)
          {
            taskCount++;
          }
          else if (!(busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskStaticDeliver))))
          {
            taskCount++;
          }

          // The static part must hold the free space after its start and the free space before its
          // end. The start margin depends on the task count including the task being created;
          // otherwise no task is created.
          if (staticPartLength < TimingAnalyzer.FreeSpaceAfterStaticPartStart(taskCount+1,boardType)+TimingAnalyzer.FreeSpaceBeforeStaticPartEnd(staticSlotLength, macrotickLength))
          {
            m_SendMessage.Invoke(MessageIDList.MSG_WZRD_STATIC_PART_TO_SHORT, MessagePriority.INFORMATIONLEVEL3, this, new object[] { "Automatic DynamicDeliver" });
          }
          else
          {
            // Example: static 3000, end margin 150.2 and initial WCET W give floor(2849.8 - W). A
            // result below 10 is raised to 10.
            int taskEnd = Convert.ToInt32(Math.Floor(staticPartLength - TimingAnalyzer.FreeSpaceBeforeStaticPartEnd(staticSlotLength, macrotickLength) - TimingAnalyzer.InitialWCET(boardType)), formatProvider);
            if (taskEnd < 10)
            {
              taskEnd = 10;
            }
            if (!m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave())
            {
              int correctTime = GetCorrectTimeBeforeGST(TimingAnalyzer.InitialWCET(boardType), taskCount + 1, boardType);
              if (taskEnd > correctTime && correctTime > 0)
                taskEnd = correctTime;
            }
            IObjectBase projectSettings = busCfgData.Entities.ProjectSettings.TopNodes.First();
            // As for Static Deliver, the task is created only when the offset left after
            // subtracting the stored shift is above 10.
            long automaticComDeliverOffset = taskEnd - Convert.ToUInt32(projectSettingsAccessor.AutomaticComDeliverTaskOffsetShift.GetValue(projectSettings), formatProvider);
            if(automaticComDeliverOffset > 10)
            {
              taskEnd = Convert.ToInt32(automaticComDeliverOffset);
              m_FTComTaskDynamicDeliver = m_torneTecNodeConfigurationSupporter.CreateTask(nodeId, ETaskType.Communication,
                ECommunciationTaskType.DynamicDeliverTask, FindUniqueTaskShortName(nodeId, "ComTaskDynamicDeliver"),
                false, Convert.ToUInt32(taskEnd, formatProvider), true, false);
            }
            if (m_FTComTaskDynamicDeliver == null)
            {
              m_SendMessage.Invoke(MessageIDList.MSG_WZRD_AFTER_KMATRIX_CHANGE_TASK_REMOVED, MessagePriority.INFORMATIONLEVEL3, this, new object[] { "ComTaskDynamicDeliver" });
            }
          }
        }
      }
      return m_FTComTaskDynamicDeliver;
    }

    /// <summary>
    /// Automatically create and configure a Communication Task for Dynamic Fetch
    /// </summary>
    /// <param name="nodeId">Reference to the configured node.</param>
    /// <returns>Reference to the created task. If not possible null.</returns>
    private IObjectBase FTComTaskDynamicFetch(string nodeId)
    {
      // Find-or-create for Dynamic Fetch. A newly created task goes to the free space after the
      // static part starts, or, for a slave node, to 10 after the GST ends.
      IBusCfgCommunicationTaskData comTaskDataAccessor = busCfgData.Entities.CommunicationTask.Data;
      IBusCfgRootRelations rootRelationsAccessor = busCfgData.Entities.Root.Relations;
      IBusCfgECUData ecuDataAccessor = busCfgData.Entities.ECU.Data;
      IBusCfgClusterData clusterDataAccessor = busCfgData.Entities.Cluster.Data;
      IBusCfgECURelations ecuRelationsAccessor = busCfgData.Entities.ECU.Relations;
      IBusCfgGroundStateTaskData groundStateTasksDataAccessor = busCfgData.Entities.GroundStateTask.Data;

      if (m_FTComTaskDynamicFetch != null && !(busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskDynamicFetch))))
      {
        m_FTComTaskDynamicFetch = null;
      }
      if (m_FTComTaskDynamicFetch == null)
      {
        foreach (IObjectBase comTask in busCfgData.Entities.CommunicationTask.TopNodes)
        {
          if (comTaskDataAccessor.TaskType.GetValue(comTask).Value == ECommunciationTaskType.DynamicFetchTask)
          {
            m_FTComTaskDynamicFetch = comTask;
          }
        }
        if (m_FTComTaskDynamicFetch== null)
        {
          IObjectBase clusterObject = rootRelationsAccessor.IsParentOfBusCfgCluster.Children(busCfgData.Entities.Root.TopNodes.First()).First();
          IObjectBase HILNode = busCfgData.Entities.ECU.GetEntity(nodeId);

          ESupportedBoardType boardType = ecuDataAccessor.BoardType.GetValue(HILNode).Value;

          double staticPartLength = Convert.ToDouble(clusterDataAccessor.StaticPartLength.GetValue(clusterObject), formatProvider);
          double macrotickLength = Convert.ToDouble(clusterDataAccessor.GdMacrotick.GetValue(clusterObject), formatProvider);
          double staticSlotLength = clusterDataAccessor.GdStaticSlot.GetValue(clusterObject).Value * macrotickLength;

          uint taskCount = Convert.ToUInt32(ecuRelationsAccessor.IsParentOfBusCfgCommunicationTask.Children(HILNode).Count() +
            (ecuRelationsAccessor.IsParentOfBusCfgApplicationTask.Children(HILNode).Count() + 1));
          if (m_FTComTaskStaticDeliver == null)
          {
            taskCount++;
          }
          else if (!(busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskStaticDeliver))))
          {
            taskCount++;
          }
          if (m_FTComTaskDynamicDeliver == null)
          {
            taskCount++;
          }
          else if (!(busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskDynamicDeliver))))
          {
            taskCount++;
          }
          if (m_FTComTaskStaticFetch == null)
          {
            taskCount++;
          }
          else if (!(busCfgData.Entities.CommunicationTask.ContainsEntity(IdAccessor.GetValue(m_FTComTaskStaticFetch))))
          {
            taskCount++;
          }

          // Same static-part length check as FTComTaskDynamicDeliver, with operands in the other
          // order.
          if (staticPartLength < TimingAnalyzer.FreeSpaceBeforeStaticPartEnd(staticSlotLength, macrotickLength) + TimingAnalyzer.FreeSpaceAfterStaticPartStart(taskCount+1,boardType))
          {
            m_SendMessage.Invoke(MessageIDList.MSG_WZRD_STATIC_PART_TO_SHORT, MessagePriority.INFORMATIONLEVEL3, this, new object[] { "Automatic DynamicFetch" });
          }
          else
          {
            if (m_FTComTaskDynamicFetch == null)
            {
              int taskEnd;
              if(!m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave())
              {
               // Non-slave node: the offset is the free space after the static part start,
               // computed for the final task count.
               taskEnd = TimingAnalyzer.FreeSpaceAfterStaticPartStart(taskCount+1,boardType);
              }
              else
              {
                // Slave node: offset = GST offset + larger of stored and estimated GST WCET + 10.
                // Example: GST offset 0, WCET 300, estimate 350 gives 360. Without a GST both
                // values stay 0 and the offset is 10.
                int gstValue = 0;
                int gstWcetValue = 0;
                if (busCfgData.Entities.GroundStateTask.TopNodes.Any())
                {
                  IObjectBase gst = busCfgData.Entities.GroundStateTask.TopNodes.First();
                  gstWcetValue = Convert.ToInt32(groundStateTasksDataAccessor.WCET.GetValue(gst), formatProvider);
                  gstValue = Convert.ToInt32(groundStateTasksDataAccessor.Offset.GetValue(gst), formatProvider);
                  int gstWcet = Convert.ToInt32(TimingAnalyzer.EstimateGSTWCETInAdvance(busCfgData, gst,
                     taskCount + 1, boardType, m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsMaster()), formatProvider);
                  if (gstWcet > gstWcetValue)
                  {
                    gstWcetValue = gstWcet;
                  }
                }
                taskEnd = gstValue + gstWcetValue + 10;
              }
              // A lower bound of 10 applies to both branches. After that, only for non-slave
              // nodes, the GST clamp can move the offset earlier.
              if (taskEnd < 10)
              {
                taskEnd = 10;
              }
              if (!m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave())
              {
                int correctTime = GetCorrectTimeBeforeGST(TimingAnalyzer.InitialWCET(boardType), taskCount + 1, boardType);
                if (taskEnd > correctTime && correctTime > 0)
                  taskEnd = correctTime;
              }
              m_FTComTaskDynamicFetch = m_torneTecNodeConfigurationSupporter.CreateTask(nodeId, ETaskType.Communication,
                ECommunciationTaskType.DynamicFetchTask, FindUniqueTaskShortName(nodeId, "ComTaskDynamicFetch"),
                false, Convert.ToUInt32(taskEnd, formatProvider), true, false);
              if (m_FTComTaskDynamicFetch == null)
              {
                m_SendMessage.Invoke(MessageIDList.MSG_WZRD_AFTER_KMATRIX_CHANGE_TASK_REMOVED, MessagePriority.INFORMATIONLEVEL3, this, new object[] { "ComTaskDynamicFetch" });
              }
            }
          }
        }
      }
      return m_FTComTaskDynamicFetch;
    }
    #region IdSPACENodeConfigurationWizard Members
    /// <summary>
    /// Automatically assigns a signal instance to a communication task. This signal instance belongs to an ECU specified by
    /// nodeId parameter. Check automatic task candidates in the node and perform assignment.
    /// </summary>
    /// <param name="nodeId">The id of the configured ECU.</param>
    /// <param name="signalInstanceId">The id of the signal instance which should be assigned to a comunication task.</param>
    /// <param name="portId">The id of the port which wrap the signal instance.</param>
    public void AutomaticallyAssignSignalToTask(string nodeId, string signalInstanceId, string portId)
    {
      // Checks that the three ids exist, makes sure the wizard task matching the signal's port
      // direction and frame triggering type exists, recalibrates all wizard tasks, then assigns
      // the signal. The success flags are not reset here, so they keep any failure from earlier
      // calls.
      IBusCfgECUData ecuAccessor = busCfgData.Entities.ECU.Data;
      IBusCfgSignalInstanceRelations signalInstanceReferences = busCfgData.Entities.SignalInstance.Relations;
      IBusCfgFrameRelations frameReferences = busCfgData.Entities.Frame.Relations;

      IKMatrixFrameData kMatrixFrameDataManager = kMatrixData.Entities.Frame.Data;

      // Each missing id throws EntityDoesNotExistException carrying that id, before anything in
      // the model changes.
      if (!busCfgData.Entities.ECU.ContainsEntity(nodeId))
      {
        throw new torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions.EntityDoesNotExistException(nodeId);
      }
      if (!busCfgData.Entities.SignalInstance.ContainsEntity(signalInstanceId))
      {
        throw new torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions.EntityDoesNotExistException(signalInstanceId);
      }
      if (!busCfgData.Entities.AbstractPort.ContainsEntity(portId))
      {
        throw new torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions.EntityDoesNotExistException(portId);
      }

      IObjectBase HILNode = busCfgData.Entities.ECU.GetEntity(nodeId);
      ESupportedBoardType boardType = ecuAccessor.BoardType.GetValue(HILNode).Value;
      IObjectBase HILSignalInstance = busCfgData.Entities.SignalInstance.GetEntity(signalInstanceId);
      IObjectBase HILPort = busCfgData.Entities.AbstractPort.GetEntity(portId);

      // First() throws InvalidOperationException if the signal has no parent frame or the frame
      // has no ECU frame reference.
      IObjectBase signalFrameReference = signalInstanceReferences.IsChildOfBusCfgFrame.Children(HILSignalInstance).First();
      IObjectBase signalECUFrameReference = frameReferences.ECUFrameRef.Children(signalFrameReference).First();

      // Same routing as AssignSignalToWizardTask, so the task ensured here is the one the
      // assignment at the end looks for.
      if (busCfgData.Entities.OutPort.CanHandleEntity(HILPort))
      {
        EFrameTriggeringType ftt = kMatrixFrameDataManager.FrameTriggeringType.GetValue(signalECUFrameReference).Value;
        if (ftt == EFrameTriggeringType.BOTH)
        {
          ftt = kMatrixFrameDataManager.FrameTriggeringTypeCh2.GetValue(signalECUFrameReference).Value;
        }
        switch (ftt)
        {
          case EFrameTriggeringType.DYNAMIC:
          case EFrameTriggeringType.DYNAMIC_PERIODIC:
          case EFrameTriggeringType.DYNAMIC_SINGLE:
            FTComTaskDynamicDeliver(nodeId);
            break;
          case EFrameTriggeringType.CHRL2_CHH1_CHRH2_CHL1:
          case EFrameTriggeringType.FIXED_ASYNC:
          case EFrameTriggeringType.STATIC:
          case EFrameTriggeringType.UNKNOWN:
            FTComTaskStaticDeliver(nodeId);
            break;
        }
      }
      else
      {
        EFrameTriggeringType ftt = kMatrixFrameDataManager.FrameTriggeringType.GetValue(signalECUFrameReference).Value;
        if (ftt == EFrameTriggeringType.BOTH)
        {
          ftt = kMatrixFrameDataManager.FrameTriggeringTypeCh2.GetValue(signalECUFrameReference).Value;
        }
        switch (ftt)
        {
          case EFrameTriggeringType.DYNAMIC:
          case EFrameTriggeringType.DYNAMIC_PERIODIC:
          case EFrameTriggeringType.DYNAMIC_SINGLE:
            FTComTaskDynamicFetch(nodeId);
            break;
          case EFrameTriggeringType.CHRL2_CHH1_CHRH2_CHL1:
          case EFrameTriggeringType.FIXED_ASYNC:
          case EFrameTriggeringType.STATIC:
          case EFrameTriggeringType.UNKNOWN:
            FTComTaskStaticFetch(nodeId);
            break;
        }
      }

      // Calibration may delete the task just created if it fails validation.
      // AssignSignalToWizardTask then finds a null reference and assigns nothing.
      CalibrateTasksTiming(boardType);

      AssignSignalToWizardTask(HILNode, HILSignalInstance, HILPort);
    }
    /// <summary>
    /// Checks tasks in the node and try to create main tasks for configuration (without link
    /// to signals or frames).
    /// </summary>
    /// <param name="nodeId">Reference to the identified of the configured node.</param>
    public void AutomaticallyCreateAndConfigureTasks(string nodeId)
    {
      // Runs the full wizard for a node. It creates the needed tasks, calibrates them, and assigns
      // all signals and all frames without signals. It then reports failed assignments and deletes
      // any wizard task that received no port.
      IBusCfgECUData ecuAccessor = busCfgData.Entities.ECU.Data;
      IBusCfgInPortRelations inPortAccessor = busCfgData.Entities.InPort.Relations;
      IBusCfgOutPortRelations outPortAccessor = busCfgData.Entities.OutPort.Relations;
      IBusCfgFrameRelations frameReferences = busCfgData.Entities.Frame.Relations;

      IKMatrixFrameData kMatrixFrameDataManager = kMatrixData.Entities.Frame.Data;

      IBusCfgSignalInstanceRelations signalInstanceReferences = busCfgData.Entities.SignalInstance.Relations;

      IBusCfgCommunicationTaskData comTaskDataAccessor = busCfgData.Entities.CommunicationTask.Data;
      IBusCfgCommunicationTaskRelations comTaskAccessor = busCfgData.Entities.CommunicationTask.Relations;

      if (!busCfgData.Entities.ECU.ContainsEntity(nodeId))
      {
        throw new torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions.EntityDoesNotExistException(nodeId);
      }
      IObjectBase HILNode = busCfgData.Entities.ECU.GetEntity(nodeId);
      // An entity of the wrong type throws IncorrectEntityTypeException naming the ECU entity
      // type.
      if (!busCfgData.Entities.ECU.CanHandleEntity(HILNode))
      {
        throw new torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions.IncorrectEntityTypeException(nodeId,
          busCfgData.Entities.ECU.GetType().ToString());
      }
      ESupportedBoardType boardType = ecuAccessor.BoardType.GetValue(HILNode).Value;

      // The flags are reset so the messages at the end reflect only this run.
      DynamicFetchSuccessfulAssigmnent = true;
      DynamicDeliverSuccessfulAssigmnent = true;

      StaticFetchSuccessfulAssigmnent = true;
      StaticDeliverSuccessfulAssigmnent = true;

      // These local flags mean a creation was attempted, even if the creator returned null. Each
      // task type is therefore requested at most once per run.
      bool dynamicDeliverCreated = false;
      bool staticDeliverCreated = false;
      bool dynamicFetchCreated = false;
      bool staticFetchCreated = false;

      // Scans the frames of every out-port in the model, not only those of nodeId, and requests
      // the deliver task each frame's triggering type needs. Both loops stop as soon as both
      // deliver kinds have been requested.
      foreach (IObjectBase outPort in busCfgData.Entities.OutPort.TopNodes)
      {
        foreach (IObjectBase portRef in outPortAccessor.IsParentOfBusCfgFrame.Children(outPort))
        {
          IObjectBase signalECUFrameReference = frameReferences.ECUFrameRef.Children(portRef).FirstOrDefault();

          EFrameTriggeringType ftt = kMatrixFrameDataManager.FrameTriggeringType.GetValue(signalECUFrameReference).Value;
          if (ftt == EFrameTriggeringType.BOTH)
          {
            ftt = kMatrixFrameDataManager.FrameTriggeringTypeCh2.GetValue(signalECUFrameReference).Value;
          }
          switch (ftt)
          {
            case EFrameTriggeringType.DYNAMIC:
            case EFrameTriggeringType.DYNAMIC_PERIODIC:
            case EFrameTriggeringType.DYNAMIC_SINGLE:
              if (!dynamicDeliverCreated)
              {
                dynamicDeliverCreated = true;
                FTComTaskDynamicDeliver(nodeId);
              }
              break;
            case EFrameTriggeringType.CHRL2_CHH1_CHRH2_CHL1:
            case EFrameTriggeringType.FIXED_ASYNC:
            case EFrameTriggeringType.STATIC:
            case EFrameTriggeringType.UNKNOWN:
              if (!staticDeliverCreated)
              {
                staticDeliverCreated = true;
                FTComTaskStaticDeliver(nodeId);
              }
              break;
          }
          if (staticDeliverCreated)
          {
            if (dynamicDeliverCreated)
            {
              break;
            }
          }
        }
        if (staticDeliverCreated)
        {
          if (dynamicDeliverCreated)
          {
            break;
          }
        }
      }
      // The same scan over in-ports requests the fetch tasks.
      foreach (IObjectBase inPort in busCfgData.Entities.InPort.TopNodes)
      {
        foreach (IObjectBase portRef in inPortAccessor.IsParentOfBusCfgFrame.Children(inPort))
        {
          IObjectBase signalECUFrameReference = frameReferences.ECUFrameRef.Children(portRef).FirstOrDefault();

          EFrameTriggeringType ftt = kMatrixFrameDataManager.FrameTriggeringType.GetValue(signalECUFrameReference).Value;
          if (ftt == EFrameTriggeringType.BOTH)
          {
            ftt = kMatrixFrameDataManager.FrameTriggeringTypeCh2.GetValue(signalECUFrameReference).Value;
          }
          switch (ftt)
          {
            case EFrameTriggeringType.DYNAMIC:
            case EFrameTriggeringType.DYNAMIC_PERIODIC:
            case EFrameTriggeringType.DYNAMIC_SINGLE:
              if (!dynamicFetchCreated)
              {
                dynamicFetchCreated = true;
                FTComTaskDynamicFetch(nodeId);
              }
              break;
            case EFrameTriggeringType.CHRL2_CHH1_CHRH2_CHL1:
            case EFrameTriggeringType.FIXED_ASYNC:
            case EFrameTriggeringType.STATIC:
            case EFrameTriggeringType.UNKNOWN:
              if (!staticFetchCreated)
              {
                staticFetchCreated = true;
                FTComTaskStaticFetch(nodeId);
              }
              break;
          }
          if (staticFetchCreated)
          {
            if (dynamicFetchCreated)
            {
              break;
            }
          }
        }
        if (staticFetchCreated)
        {
          if (dynamicFetchCreated)
          {
            break;
          }
        }
      }
      // Calibration runs after all creation attempts, so the task counts and GST estimates already
      // include the created tasks. Because it also comes before assignment, a task deleted as
      // invalid never receives signals.
      CalibrateTasksTiming(boardType);

      // Assignment order: out-port signals, then out-port frames without signal instances, then
      // in-port signals, then in-port frames without signal instances. Frames that carry signals
      // are handled only through their signals.
      foreach (IObjectBase signalInstance in busCfgData.Entities.SignalInstance.TopNodes)
      {
        foreach (IObjectBase port in signalInstanceReferences.IsChildOfBusCfgOutPort.Children(signalInstance))
        {
          AssignSignalToWizardTask(HILNode, signalInstance, port);
        }
      }
      foreach (IObjectBase frame in busCfgData.Entities.Frame.TopNodes)
      {
        if (!frameReferences.IsParentOfBusCfgSignalInstance.Children(frame).Any())
        {
          foreach (IObjectBase port in frameReferences.IsChildOfBusCfgOutPort.Children(frame))
          {
            AssignFrameToWizardTask(HILNode, frame, port);
          }
        }
      }
      foreach (IObjectBase signalInstance in busCfgData.Entities.SignalInstance.TopNodes)
      {
        foreach (IObjectBase port in signalInstanceReferences.IsChildOfBusCfgInPort.Children(signalInstance))
        {
          AssignSignalToWizardTask(HILNode, signalInstance, port);
        }
      }
      foreach (IObjectBase frame in busCfgData.Entities.Frame.TopNodes)
      {
        if (!frameReferences.IsParentOfBusCfgSignalInstance.Children(frame).Any())
        {
          foreach (IObjectBase port in frameReferences.IsChildOfBusCfgInPort.Children(frame))
          {
            AssignFrameToWizardTask(HILNode, frame, port);
          }
        }
      }
      // Each flag is cleared only on a path where its task reference was non-null, so the short
      // name read here belongs to an existing task.
      if (!DynamicFetchSuccessfulAssigmnent)
      {
        m_SendMessage.Invoke(MessageIDList.MSG_WZRD_AFTER_KMATRIX_CHANGE_TASK_REMOVED, MessagePriority.INFORMATIONLEVEL3, this, new object[] { comTaskDataAccessor.ShortName.GetValue(m_FTComTaskDynamicFetch) });
      }
      if (!DynamicDeliverSuccessfulAssigmnent)
      {
        m_SendMessage.Invoke(MessageIDList.MSG_WZRD_AFTER_KMATRIX_CHANGE_TASK_REMOVED, MessagePriority.INFORMATIONLEVEL3, this, new object[] { comTaskDataAccessor.ShortName.GetValue(m_FTComTaskDynamicDeliver) });
      }
      if (!StaticFetchSuccessfulAssigmnent)
      {
        m_SendMessage.Invoke(MessageIDList.MSG_WZRD_AFTER_KMATRIX_CHANGE_TASK_REMOVED, MessagePriority.INFORMATIONLEVEL3, this, new object[] { comTaskDataAccessor.ShortName.GetValue(m_FTComTaskStaticFetch) });
      }
      if (!StaticDeliverSuccessfulAssigmnent)
      {
        m_SendMessage.Invoke(MessageIDList.MSG_WZRD_AFTER_KMATRIX_CHANGE_TASK_REMOVED, MessagePriority.INFORMATIONLEVEL3, this, new object[] { comTaskDataAccessor.ShortName.GetValue(m_FTComTaskStaticDeliver) });
      }
      // Any wizard task left without in-port and out-port children is deleted and its reference
      // cleared, so no empty wizard task remains after this run.
      if((m_FTComTaskDynamicDeliver != null) &&
                (!comTaskAccessor.IsParentOfBusCfgInPort.Children(m_FTComTaskDynamicDeliver).Any()) &&
                (!comTaskAccessor.IsParentOfBusCfgOutPort.Children(m_FTComTaskDynamicDeliver).Any()))
      {
        m_torneTecNodeConfigurationSupporter.RemoveTask(IdAccessor.GetValue(m_FTComTaskDynamicDeliver));
        m_FTComTaskDynamicDeliver=null;
      }
      if((m_FTComTaskDynamicFetch != null) &&
                (!comTaskAccessor.IsParentOfBusCfgInPort.Children(m_FTComTaskDynamicFetch).Any()) &&
                (!comTaskAccessor.IsParentOfBusCfgOutPort.Children(m_FTComTaskDynamicFetch).Any()))
      {
        m_torneTecNodeConfigurationSupporter.RemoveTask(IdAccessor.GetValue(m_FTComTaskDynamicFetch));
        m_FTComTaskDynamicFetch=null;
      }
      if((m_FTComTaskStaticFetch != null) &&
                (!comTaskAccessor.IsParentOfBusCfgInPort.Children(m_FTComTaskStaticFetch).Any()) &&
                (!comTaskAccessor.IsParentOfBusCfgOutPort.Children(m_FTComTaskStaticFetch).Any()))
      {
        m_torneTecNodeConfigurationSupporter.RemoveTask(IdAccessor.GetValue(m_FTComTaskStaticFetch));
        m_FTComTaskStaticFetch=null;
      }
      if ((m_FTComTaskStaticDeliver != null) &&
          (!comTaskAccessor.IsParentOfBusCfgInPort.Children(m_FTComTaskStaticDeliver).Any()) &&
          (!comTaskAccessor.IsParentOfBusCfgOutPort.Children(m_FTComTaskStaticDeliver).Any()))
      {
        m_torneTecNodeConfigurationSupporter.RemoveTask(IdAccessor.GetValue(m_FTComTaskStaticDeliver));
        m_FTComTaskStaticDeliver=null;
      }
    }
    /// <summary>
    /// Checks tasks and frames in the node and try to assign frames to buffers in the selected node.
    /// </summary>
    /// <param name="nodeId">Reference to the identified of the configured node.</param>
    public void AutomaticallyAssignFramesToCCsAndBuffers(string nodeId)
    {
      // Frame-to-buffer assignment is done entirely by the engine, which uses the models passed in
      // through SetDataStructuresReferences.
      m_HWAssignmentEngine.AutomaticallyAssignFramesToCCsAndBuffers(nodeId);

      BuffersAnalyse();
    }

    void BuffersAnalyse()
    {
      // Collects each distinct LPDU slot id of the K matrix into a local list in first-seen order;
      // the Contains check skips duplicates.
      IKMatrixLPDUData lpduDataAccessor = kMatrixData.Entities.LPDU.Data;
      IList<UInt32> lpdus = new List<UInt32>();
      UInt32 slotId;
      foreach(IObjectBase lpdu in kMatrixData.Entities.LPDU.TopNodes)
      {
        slotId = Convert.ToUInt32(lpduDataAccessor.SlotId.GetValue(lpdu));
        if (!lpdus.Contains(slotId))
          lpdus.Add(slotId);
      }
    }
    #endregion
  }
}
