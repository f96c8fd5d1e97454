/*
 * Derives the generated C-code identifiers for the tasks of an ECU and computes task-chain counter
 * values for the ports of an application task's entry and exit communication tasks. RefreshCCodes
 * passes each ground-state, communication and application task of an ECU to RefreshTaskCCode,
 * which builds an optional "_c<ConfigurationId>" postfix and writes a CCode that depends on the
 * task kind. For ground-state tasks it instead fills an entry-code list with one reset string per
 * qualifying application task on the same ECU. RefreshTaskChainCounter sorts an application task's
 * slots, matches each frame's ECU-frame offset against timing windows around those slots, and
 * writes the chosen slot index to the ports via SetTXTaskChainCounter or SetRXTaskChainCounter.
 * All data is read and written through the class members busCfgData and kMatrixData, and numeric
 * conversions use formatProvider.
 */
#define TraceEvaluationError


using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using TorneTec.Hbc.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
    {
        /// <summary>
        /// Builds the entry-code list of a ground-state task: one counter-reset identifier for each
        /// application task on the same ECU that ApplTaskHasOffsetVectorAndEntryOrExitCode accepts.
        /// </summary>
        private void AssignSyncTaskEntryCCodeString(IObjectBase GST,string Postfix)
        {
            IBusCfgGroundStateTaskRelations GSTRelations = busCfgData.Entities.GroundStateTask.Relations;
            // The ground-state task must have an ECU parent, because First() throws
            // InvalidOperationException on an empty sequence.
            IObjectBase ECU = GSTRelations.IsChildOfBusCfgECU.Children(GST).First();
            IBusCfgECURelations ECURelations = busCfgData.Entities.ECU.Relations;
            IBusCfgGroundStateTaskData GSTData = busCfgData.Entities.GroundStateTask.Data;
            IBusCfgApplicationTaskData busCfgTaskData = busCfgData.Entities.ApplicationTask.Data;
           
            IList<IObjectBase> ApplTasks = ECURelations.IsParentOfBusCfgApplicationTask.Children(ECU).ToList();
            IList<String> entryCCode = GSTData.EntryCCode.GetValue(GST);
            // Emptied before refilling, so that only the entries from this pass remain in the
            // list.
            entryCCode.Clear();
            var e = new StringBuilder();
            foreach (IObjectBase task in ApplTasks)
            {
                // Reuses one builder and truncates it for each task, so that names from earlier
                // tasks never leak into the next string.
                e.Length = 0;
                if (ApplTaskHasOffsetVectorAndEntryOrExitCode(task) == true)
                {
                    {
                        e.Append("DSFTCOM_TASKCHAIN_CNT_RESET_");
                        e.Append(busCfgTaskData.ShortName.GetValue(task));
                        e.Append(Postfix);
                        // Example: task short name "Ctrl" with postfix "_c3" adds
                        // "DSFTCOM_TASKCHAIN_CNT_RESET_Ctrl_c3"; with an empty postfix it adds
                        // "DSFTCOM_TASKCHAIN_CNT_RESET_Ctrl".
                        entryCCode.Add(e.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// True only when the task has a non-null, non-empty offsets vector and at least one
        /// communication-task child, whatever that child's short name is.
        /// </summary>
        private bool ApplTaskHasOffsetVectorAndEntryOrExitCode(IObjectBase applTask)
        {
            IBusCfgApplicationTaskRelations ApplicationTaskRelations = busCfgData.Entities.ApplicationTask.Relations;
            IBusCfgApplicationTaskData ApplicationTaskData = busCfgData.Entities.ApplicationTask.Data;

            IList<uint> Offsetvector = ApplicationTaskData.OffsetsVector.GetValue(applTask);
            if (Offsetvector != null && Offsetvector.Count > 0
                && ApplicationTaskRelations.IsParentOfBusCfgCommunicationTask.Children(applTask).Any()
               )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first communication-task child of applTask whose short name equals ShortName
        /// exactly, comparing case-sensitively. It returns null when applTask is not an application
        /// task or when no child matches.
        /// </summary>
        private static IObjectBase GetCorrectComTask(IBusCfgData busCfgData, IObjectBase applTask, string ShortName)
        {
            IBusCfgApplicationTaskRelations ApplicationTaskRelations = busCfgData.Entities.ApplicationTask.Relations;
            IBusCfgCommunicationTaskData CommunicationTaskDataAccess = busCfgData.Entities.CommunicationTask.Data;

            if (busCfgData.Entities.ApplicationTask.CanHandleEntity(applTask))
            {
                foreach (IObjectBase comTask in ApplicationTaskRelations.IsParentOfBusCfgCommunicationTask.Children(applTask).ToList())
                {
                    if (CommunicationTaskDataAccess.ShortName.GetValue(comTask).Equals(ShortName))
                    {
                        return comTask;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// This method calculates and refreshes CCodes of application, sync, communication tasks.
        /// </summary>
        /// <param name="Task">ComTask, Application task or GroundStateTask</param>
        private void RefreshTaskCCode(IObjectBase Task)
        {
            IObjectBase Root = busCfgData.Entities.ProjectSettings.TopNodes.First();
            IBusCfgProjectSettingsData ProjectSettingsData = busCfgData.Entities.ProjectSettings.Data;
            IBusCfgApplicationTaskData ApplicationTaskData = busCfgData.Entities.ApplicationTask.Data;
            IBusCfgCommunicationTaskRelations ComTaskRelation = busCfgData.Entities.CommunicationTask.Relations;
            IBusCfgCommunicationTaskData comTaskData = busCfgData.Entities.CommunicationTask.Data;

            // The postfix stays empty unless the configuration id can be set on the
            // project-settings root and is greater than zero. Example: an id of 2 gives "_c2",
            // while an id of 0 gives "".
            string Postfix = "";
            if (ProjectSettingsData.ConfigurationId.IsSettable(Root))
            {
                var ConfigurationID = ProjectSettingsData.ConfigurationId.GetValue(Root);
                if (ConfigurationID.Value > 0)
                {
                    Postfix = "_c" + ProjectSettingsData.ConfigurationId.GetValue(Root).Value;
                }
            }

            // The three kind checks are independent ifs rather than else-ifs, so each accessor
            // that accepts the entity applies its own branch.
            if (busCfgData.Entities.ApplicationTask.CanHandleEntity(Task))//task is  application
            {
                // Example: application task "Ctrl" with postfix "_c2" gets the CCode "Ctrl_c2".
                ApplicationTaskData.CCode.SetValue(Task, ApplicationTaskData.ShortName.GetValue(Task) + Postfix);
            }
            if (busCfgData.Entities.CommunicationTask.CanHandleEntity(Task))//task is com task
            {
                // A communication task that hangs under an application task is named after that
                // parent. Any short name other than "EntryCode" falls into the exit branch.
                if (ComTaskRelation.IsChildOfBusCfgApplicationTask.Children(Task).Any())
                {
                    IObjectBase ApplicationTask = ComTaskRelation.IsChildOfBusCfgApplicationTask.Children(Task).First();
                    if (comTaskData.ShortName.GetValue(Task) == "EntryCode")
                    {
                        // Example: an "EntryCode" task under "Ctrl" with postfix "_c2" gets
                        // "dsftcom_entry_Ctrl_c2"; its sibling gets "dsftcom_exit_Ctrl_c2".
                        comTaskData.CCode.SetValue(Task, "dsftcom_entry_" + ApplicationTaskData.ShortName.GetValue(ApplicationTask) + Postfix);
                    }
                    else
                    {
                        comTaskData.CCode.SetValue(Task, "dsftcom_exit_" + ApplicationTaskData.ShortName.GetValue(ApplicationTask) + Postfix);
                    }
                }
                else
                {
                    // Communication tasks without an application-task parent take their base name
                    // from GetFTComTask CCode, with the same postfix appended.
                    comTaskData.CCode.SetValue(Task, GetFTComTaskCCode(Task) + Postfix);
                }
            }
            if (busCfgData.Entities.GroundStateTask.CanHandleEntity(Task))//task is sync task
            {
                // Ground-state tasks receive a list of reset strings, and Postfix is passed on so
                // that those strings carry the same configuration suffix.
                AssignSyncTaskEntryCCodeString(Task, Postfix);
                comTaskData.CCode.SetValue(Task, "");
            }
        }

        /// <summary>
        /// Expects node to be an ECU and refreshes its ground-state, communication and application
        /// tasks in that order. The reset strings for ground-state tasks are built from
        /// application-task short names, not from their CCodes.
        /// </summary>
        private void RefreshCCodes(IObjectBase node, bool silentMode)
        {
            IBusCfgECURelations busCfgECURelations = busCfgData.Entities.ECU.Relations;


            foreach (IObjectBase task in busCfgECURelations.IsParentOfBusCfgGroundStateTask.Children(node))
            {
                RefreshTaskCCode(task);
            }
            foreach (IObjectBase task in busCfgECURelations.IsParentOfBusCfgCommunicationTask.Children(node))
            {
                RefreshTaskCCode(task);
            }
            foreach (IObjectBase task in busCfgECURelations.IsParentOfBusCfgApplicationTask.Children(node))
            {
                RefreshTaskCCode(task);
            }


        }
        /// <summary>
        /// Writes taskChainValue into every out port of FTComTask that has HILFrame among its frame
        /// children. Ports of FTComTask linked to other frames are left unchanged, and nothing is
        /// written when no port matches.
        /// </summary>
        private void SetTXTaskChainCounter(IObjectBase HILFrame, IObjectBase FTComTask, int taskChainValue)
        {
            IBusCfgCommunicationTaskRelations ComTaskRelations = busCfgData.Entities.CommunicationTask.Relations;
            IBusCfgOutPortRelations CommTaskOutPortRelations = busCfgData.Entities.OutPort.Relations;
            IBusCfgAbstractPortData PortData = busCfgData.Entities.AbstractPort.Data;

            // Matching ports are collected first and then written in a second loop, so no value is
            // set while the relation's children are being enumerated.
            IList<IObjectBase> outPortsOfHILFrame = new List<IObjectBase>();
            foreach (IObjectBase CommTaskOutPort in ComTaskRelations.IsParentOfBusCfgOutPort.Children(FTComTask))
            {
                if (CommTaskOutPortRelations.IsParentOfBusCfgFrame.Children(CommTaskOutPort).Contains(HILFrame))
                {
                    outPortsOfHILFrame.Add(CommTaskOutPort);
                }
            }
            foreach (IObjectBase OutPort in outPortsOfHILFrame)
            {
                PortData.TaskChainCounterValue.SetValue(OutPort, taskChainValue);
            }
        }
        /// <summary>
        /// Same as SetTXTaskChainCounter, but for the in ports of FTComTask, and the value is
        /// stored through the in-port data accessor.
        /// </summary>
        private void SetRXTaskChainCounter(IObjectBase HILFrame, IObjectBase FTComTask, int taskChainValue)
        {
            IBusCfgCommunicationTaskRelations ComTaskRelations = busCfgData.Entities.CommunicationTask.Relations;
            IBusCfgInPortRelations CommTaskInPortRelations = busCfgData.Entities.InPort.Relations;
            IBusCfgInPortData InPortData = busCfgData.Entities.InPort.Data;

            IList<IObjectBase> inPortsOfHILFrame = new List<IObjectBase>();
            foreach (IObjectBase CommTaskInPort in ComTaskRelations.IsParentOfBusCfgInPort.Children(FTComTask))
            {
                if (CommTaskInPortRelations.IsParentOfBusCfgFrame.Children(CommTaskInPort).Contains(HILFrame))
                {
                    inPortsOfHILFrame.Add(CommTaskInPort);
                }
            }
            foreach (IObjectBase InPort in inPortsOfHILFrame)
            {
                InPortData.TaskChainCounterValue.SetValue(InPort, taskChainValue);
            }
        }


        /// <summary>
        /// Assigns to each frame port of the application task's communication tasks the index of
        /// the sorted slot it belongs to. Exit-task frames are matched against windows after each
        /// slot plus WCET and TX margin, and entry-task frames against windows before each slot
        /// minus the RX margin.
        /// </summary>
        private void RefreshTaskChainCounter(IObjectBase ApplicationTask, bool silentMode)
        {
            double staticSlotDuration;
            double txSlotSafetyMarginFactor;
            double rxSlotSafetyMarginFactor;
            ArrayList assignedSlots = new ArrayList();

            IBusCfgApplicationTaskRelations ApplicationTaskRelations = busCfgData.Entities.ApplicationTask.Relations;
            IBusCfgApplicationTaskData ApplicationTaskData = busCfgData.Entities.ApplicationTask.Data;
            IBusCfgECURelations busCfgECURelations = busCfgData.Entities.ECU.Relations;
            IBusCfgClusterData busCfgStructureClusterEntityDataAccess = busCfgData.Entities.Cluster.Data;
            IBusCfgRootData busCfgStructureTopLevelEntityDataAccess = busCfgData.Entities.Root.Data;

            IBusCfgCommunicationTaskRelations CommTaskRelations = busCfgData.Entities.CommunicationTask.Relations;
            IBusCfgCommunicationTaskData CommTaskData = busCfgData.Entities.CommunicationTask.Data;
            
            IBusCfgFrameData HILFrameData = busCfgData.Entities.Frame.Data;
            IBusCfgFrameRelations HILFrameRelations = busCfgData.Entities.Frame.Relations;
            IKMatrixFrameData frameData = kMatrixData.Entities.Frame.Data;
            
            IObjectBase entryCommTask = null;
            IObjectBase exitCommTask = null;
            IList<IObjectBase> entrycommOutPorts = null;
            IList<IObjectBase> exitcommInPorts = null;


            int cycleReCyle = Convert.ToInt32(ApplicationTaskData.CycleRepetition.GetValue(ApplicationTask), formatProvider);

            int cycleBaseCycle = Convert.ToInt32(ApplicationTaskData.BaseCycle.GetValue(ApplicationTask), formatProvider);
            uint cycleWCET = Convert.ToUInt32(ApplicationTaskData.WCET.GetValue(ApplicationTask), formatProvider);

            IObjectBase ECU = ApplicationTaskRelations.IsChildOfBusCfgECU.Children(ApplicationTask).First();
            IObjectBase cluster = busCfgECURelations.IsChildOfBusCfgCluster.Children(ECU).First();

            double gdMacrotick = Convert.ToDouble(busCfgStructureClusterEntityDataAccess.GdMacrotick.GetValue(cluster), formatProvider);

            // Static slot length converted to time. Example: GdStaticSlot 20 with gdMacrotick
            // 1.375 gives 27.5.
            staticSlotDuration = busCfgStructureClusterEntityDataAccess.GdStaticSlot.GetValue(cluster).Value * gdMacrotick;
            

            IObjectBase structureRoot = busCfgData.Entities.Root.TopNodes.First();

            txSlotSafetyMarginFactor = busCfgStructureTopLevelEntityDataAccess.TXSlotSafetyMarginFactor.GetValue(structureRoot).Value;
            rxSlotSafetyMarginFactor = busCfgStructureTopLevelEntityDataAccess.RXSlotSafetyMarginFactor.GetValue(structureRoot).Value;
            

            // The slot list is the task's own offset followed by every entry of its offsets
            // vector. It holds only uint values, so Sort compares them numerically. Example:
            // offset 40 with vector [70, 10] becomes [10, 40, 70].
            assignedSlots.Add(Convert.ToUInt32(ApplicationTaskData.Offset.GetValue(ApplicationTask), formatProvider));
            foreach (UInt32 slot in ApplicationTaskData.OffsetsVector.GetValue(ApplicationTask))
            {
                assignedSlots.Add(slot);
            }
            assignedSlots.Sort();

            // Any communication task not named "EntryCode" is treated as the exit task. Each child
            // overwrites the earlier lookup result.
            foreach (IObjectBase COMTask in ApplicationTaskRelations.IsParentOfBusCfgCommunicationTask.Children(ApplicationTask))
            {
                if (CommTaskData.ShortName.GetValue(COMTask) == "EntryCode")
                {
                    entryCommTask = GetCorrectTask("EntryCode", ApplicationTask);
                }
                else
                {
                    exitCommTask = GetCorrectTask("ExitCode", ApplicationTask);
                }
            }

            if (exitCommTask != null)
            {
                // Despite its name, this holds the frames of the exit communication task; these
                // are the TX side.
                entrycommOutPorts = CommTaskRelations.IsParentOfBusCfgFrame.Children(exitCommTask).ToList();
            }
            if (entryCommTask != null)
            {
                // Despite its name, this holds the frames of the entry communication task; these
                // are the RX side.
                exitcommInPorts = CommTaskRelations.IsParentOfBusCfgFrame.Children(entryCommTask).ToList();
            }

            if (exitCommTask != null)
            {
                foreach (IObjectBase frameHIL in entrycommOutPorts)
                {
                    // Defaults to the last slot index, which a frame keeps when no window below
                    // matches it. A later matching i overwrites an earlier one.
                    SetTXTaskChainCounter(frameHIL, exitCommTask, assignedSlots.Count - 1);

                    for (int i = 0; i < assignedSlots.Count; i++)
                    {
                        IObjectBase cycleECUFrame = HILFrameRelations.ECUFrameRef.Children(frameHIL).First();
                        uint offset = Convert.ToUInt32(frameData.Offset.GetValue(cycleECUFrame), formatProvider);
                        uint baseCycle = Convert.ToUInt32(frameData.BaseCycle.GetValue(cycleECUFrame), formatProvider);
                        uint cycleRepetition = Convert.ToUInt32(frameData.CycleRepetition.GetValue(cycleECUFrame), formatProvider);

                        if (i == assignedSlots.Count - 1) // test case OK
                        {
                            // The last slot catches frames sent after its WCET plus TX free space.
                            // It also catches frames whose base cycle is later than the task's
                            // base cycle by an amount that is not a multiple of the task's cycle
                            // repetition. Here i already equals the default value.
                            if (Convert.ToInt64(offset) > Convert.ToInt64((Convert.ToUInt32(assignedSlots[i]) + cycleWCET)) + TimingAnalyzer.FreeSpaceBeforeSlot(staticSlotDuration, gdMacrotick, txSlotSafetyMarginFactor) || (Convert.ToInt64(baseCycle - cycleBaseCycle) % cycleReCyle != 0 && baseCycle > cycleBaseCycle))
                            {
                                SetTXTaskChainCounter(frameHIL, exitCommTask, i);
                            }
                        }
                        else
                        {
                            // Example: slots [10, 40, 70], WCET 5 and a FreeSpaceBeforeSlot result
                            // of 3 give the windows 18–48 and 48–78. A frame offset of 50 lies
                            // only in the window for i=1, so it is assigned counter 1. Both bounds
                            // are strict, so an offset of exactly 48 matches neither window.
                            if (Convert.ToInt64(offset) > (Convert.ToInt64(Convert.ToUInt32(assignedSlots[i]) + cycleWCET) + TimingAnalyzer.FreeSpaceBeforeSlot(staticSlotDuration, gdMacrotick, txSlotSafetyMarginFactor)) && offset < (Convert.ToInt64(Convert.ToUInt32(assignedSlots[i + 1]) + cycleWCET) + TimingAnalyzer.FreeSpaceBeforeSlot(staticSlotDuration, gdMacrotick, txSlotSafetyMarginFactor)))
                            {
                                SetTXTaskChainCounter(frameHIL, exitCommTask, i);
                            }
                        }
                    }
                }
            }

            if (entryCommTask != null)
            {
                foreach (IObjectBase frameHIL in exitcommInPorts)
                {
                    // Defaults to slot index 0, which a frame keeps when no window matches it.
                    // This includes frames that end after the last slot minus the RX free space.
                    SetRXTaskChainCounter(frameHIL, entryCommTask, 0);                    
                    for (int i = 0; i < assignedSlots.Count; i++)
                    {
                        IObjectBase cycleECUFrame = HILFrameRelations.ECUFrameRef.Children(frameHIL).First();
                        uint offset = Convert.ToUInt32(frameData.Offset.GetValue(cycleECUFrame), formatProvider);
                        uint baseCycle = Convert.ToUInt32(frameData.BaseCycle.GetValue(cycleECUFrame), formatProvider);
                        uint cycleRepetition = Convert.ToUInt32(frameData.CycleRepetition.GetValue(cycleECUFrame), formatProvider);

                        if (i == 0) // test case OK
                        {
                            // Slot 0 catches frames that end, meaning offset plus
                            // staticSlotDuration, before its start minus the RX free space. It
                            // also catches frames whose base cycle is earlier than the task's base
                            // cycle by an amount that is not a multiple of the cycle repetition.
                            if ((offset + staticSlotDuration) < (Convert.ToUInt32(assignedSlots[i]) - TimingAnalyzer.FreeSpaceAfterSlot(staticSlotDuration, gdMacrotick, rxSlotSafetyMarginFactor)) || (Convert.ToInt64(baseCycle - cycleBaseCycle) % cycleReCyle != 0 && (baseCycle < cycleBaseCycle)))
                            {
                                SetRXTaskChainCounter(frameHIL, entryCommTask, i);
                            }
                        }
                        else
                        {
                            // Example: slots [10, 40, 70], staticSlotDuration 2 and a
                            // FreeSpaceAfterSlot result of 3 give the windows 7–37 and 37–67. A
                            // frame at offset 30 ends at 32, which lies in the window for i=1, so
                            // it is assigned counter 1.
                            if ((offset + staticSlotDuration) > (Convert.ToUInt32(assignedSlots[i - 1]) - TimingAnalyzer.FreeSpaceAfterSlot(staticSlotDuration, gdMacrotick, rxSlotSafetyMarginFactor)) && (offset + staticSlotDuration) < (Convert.ToUInt32(assignedSlots[i]) - TimingAnalyzer.FreeSpaceAfterSlot(staticSlotDuration, gdMacrotick, rxSlotSafetyMarginFactor)))
                            {
                                SetRXTaskChainCounter(frameHIL, entryCommTask, i);
                            }
                        }
                    }
                }
            }           
        }
    }
}
