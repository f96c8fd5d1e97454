/*
 * Decides whether the node configuration is consistent and returns true when it is. If the first
 * K-matrix top node has no clusters, nothing is checked and the result is true. Otherwise it
 * refreshes state and checks the timing and name of each ground-state task, each communication
 * task without application-task children, and each application task. It then limits the number of
 * abstract tasks on the first ECU to 128. No loop stops early, and one failure sets the result to
 * false without being reset.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
  using System;
  using System.Linq;

  using TorneTec.Hbc.Data;

  using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
  using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
  using torneTec.FlexRayMM.MessageManager.Interfaces;

  /// <summary>
  /// This class is used to check the consistency of all torneTec nodes.
  /// </summary>
  internal partial class torneTecNodeConsistencyChecker : IdSPACENodeConsistencyChecker
  {
    /// <summary>
    /// Check all torneTec nodes.
    /// </summary>
    /// <param name="silentMode">true: No message.</param>
    /// <param name="allowIncorrectTaskTiming">true: Only check name.</param>
    /// <returns>true: Check passed.</returns>
    internal bool CheckConfigurationConsistency(bool silentMode, bool allowIncorrectTaskTiming)
    {
      IBusCfgRootRelations busCfgRootRelations = this.busCfgData.Entities.Root.Relations;
      IBusCfgAbstractTaskRelations busCfgAbstractTaskRelations = this.busCfgData.Entities.AbstractTask.Relations;
      IBusCfgAbstractTaskData busCfgAbstractTaskData = this.busCfgData.Entities.AbstractTask.Data;
      IBusCfgCommunicationTaskRelations busCfgCommunicationTaskRelations = this.busCfgData.Entities.CommunicationTask.Relations;
      IBusCfgECURelations busCfgECURelations = this.busCfgData.Entities.ECU.Relations;
      IKMatrixRootRelations kMatrixRootRelations = this.kMatrixData.Entities.Root.Relations;
      bool isConfigurationConsistency = true;
      bool isTaskTimingValidForAllTasks = true;
      bool isTaskNameValidForAllTasks = true;
      IObjectBase tempKMatrix = this.kMatrixData.Entities.Root.TopNodes.FirstOrDefault();
      // With no K-matrix cluster under the first top node there is nothing to check, so the
      // configuration counts as consistent.
      if (kMatrixRootRelations.IsParentOfKMatrixCluster.Children(tempKMatrix).Any() == false)
      {
        isConfigurationConsistency = true;
      }
      else
      {
        // Called only on this branch, before any task is validated.
        this.RefreshAfterECUNetworkRead();

        foreach (IObjectBase groundStateTaskKey in this.busCfgData.Entities.GroundStateTask.TopNodes)
        {
          // Failures are recorded in flags rather than returned at once, so every task still gets
          // both the timing check and the name check.
          if (!this.IsTaskTimingValid(IdAccessor.GetValue(groundStateTaskKey), false, silentMode))
          {
            isTaskTimingValidForAllTasks = false;
          }

          if (!this.IsTaskNameValid(IdAccessor.GetValue(groundStateTaskKey), silentMode))
          {
            isTaskNameValidForAllTasks = false;
          }
        }

        foreach (IObjectBase communicationTaskKey in this.busCfgData.Entities.CommunicationTask.TopNodes)
        {
          // A communication task that has application-task children is skipped entirely, so only
          // communication tasks without them are checked here.
          if (!busCfgCommunicationTaskRelations.IsChildOfBusCfgApplicationTask.Children(communicationTaskKey).Any())
          {
            if (!this.IsTaskTimingValid(IdAccessor.GetValue(communicationTaskKey), false, silentMode))
            {
              isTaskTimingValidForAllTasks = false;
            }

            if (!this.IsTaskNameValid(IdAccessor.GetValue(communicationTaskKey), silentMode))
            {
              isTaskNameValidForAllTasks = false;
            }
          }
        }

        foreach (IObjectBase applicationTaskKey in this.busCfgData.Entities.ApplicationTask.TopNodes)
        {
          if (!this.IsTaskTimingValid(IdAccessor.GetValue(applicationTaskKey), false, silentMode))
          {
            isTaskTimingValidForAllTasks = false;
          }

          if (!this.IsTaskNameValid(IdAccessor.GetValue(applicationTaskKey), silentMode))
          {
            isTaskNameValidForAllTasks = false;
          }
        }

        // Bad timing fails the check only when allowIncorrectTaskTiming is false, while a bad task
        // name fails it in every case.
        if (isTaskTimingValidForAllTasks == false && allowIncorrectTaskTiming == false)
        {
          isConfigurationConsistency = false;
        }

        if (isTaskNameValidForAllTasks == false)
        {
          isConfigurationConsistency = false;
        }

        // First throws if the ECU entity has no top nodes, and only this first ECU is counted
        // against the limit.
        IObjectBase torneTecNodeKey = this.busCfgData.Entities.ECU.TopNodes.First();

        // Adds three fixed tasks to the ECU's communication and application task children. For
        // example, 100 communication tasks plus 26 application tasks gives 129, which exceeds 128.
        uint totalMessageNumber = Convert.ToUInt32(busCfgECURelations.IsParentOfBusCfgCommunicationTask.Children(torneTecNodeKey).Count() + busCfgECURelations.IsParentOfBusCfgApplicationTask.Children(torneTecNodeKey).Count() + 1 /*root task*/ + 2 /*application task and communication task*/, this.formatProvider);
        if (totalMessageNumber > 128)
        {
          // Silent mode only suppresses the message, and exceeding the limit still fails the
          // check.
          if (!silentMode)
          {
            m_SendMessage(MessageIDList.ID_1268_MsgErr_NMaxAbstractTaskPerdSPACENodeIsExceeded, MessagePriority.Error, this, null);
          }

          isConfigurationConsistency = false;
        }
      }

      return isConfigurationConsistency;
    }
  }
}
