/*
 * Checks whether tasks are placed correctly on an ECU within the FlexRay cycle, and whether signal
 * instances fit into a frame's payload. IsTaskPlacementCorrect reads a task's ECU, offsets and
 * WCET from the bus configuration data. It tests them against the cycle, the static part and the
 * ground state task bounds, hands communication tasks to IsWizardTaskValid and ground state tasks
 * to IsGSTTaskDefaultPlacementCorrect, and reports each violation through m_SendMessage unless
 * silent. gdMacrotick reads the cluster macrotick from the first root node.
 * ReportSignalInstanceOfTooBigPayloadFrame follows references from the bus configuration into the
 * K-matrix data, works out where a signal ends, and compares that with the payload limit of the
 * ECU's controller type.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Linq;

using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;


using TorneTec.Hbc.Data;

#endregion

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    #region KMatrixAnalyzer

    /// <summary>
    /// Checks whether a imported node is consistent
    /// </summary>
    internal partial class torneTecNodeConsistencyChecker :
            IdSPACENodeConsistencyChecker
    {
        /// <summary>
        ///  Checks whether the task placement is default correct (i.e. without further wizard analysis)
        /// </summary>
        /// <param name="task"></param>
        /// <param name="silentMode"></param>
        internal bool IsTaskPlacementCorrect(IObjectBase task, bool silentMode)
        {
            var relationTaskECU = busCfgData.Entities.AbstractTask.Relations;
            var dataTask = busCfgData.Entities.AbstractTask.Data;
            var dataECU = busCfgData.Entities.ECU.Data;
            var relationECU = busCfgData.Entities.ECU.Relations;
            var relationCT = busCfgData.Entities.CommunicationTask.Relations;
            var dataCT = busCfgData.Entities.CommunicationTask.Data;
            var dataAT = busCfgData.Entities.ApplicationTask.Data;
            var dataGST = busCfgData.Entities.GroundStateTask.Data;

            // Starts true and is only ever lowered, so every check still runs and every violation
            // is reported instead of stopping at the first.
            bool returnvalue = true;
            // Holds the task's base offset first, then for application tasks each entry of its
            // offsets vector; it is cleared and reused later for the other tasks of the ECU.
            IList<UInt32> listOffset = new List<UInt32>();

            // First throws if the task has no parent ECU, so the task must already be attached to
            // an ECU.
            IObjectBase currentECU = relationTaskECU.IsChildOfBusCfgECU.Children(task).First();
            UInt32 wcet = Convert.ToUInt32(dataTask.WCET.GetValue(task), formatProvider);
            var boardType = dataECU.BoardType.GetValue(currentECU).Value;

            // Counts the application tasks plus one, then adds each communication task without a
            // parent application task; e.g. 3 application tasks and 2 communication tasks, one of
            // them under an application task, give 3 + 1 + 1 = 5. The count feeds
            // FreeSpaceAfterStaticPartStart, so the reserved start area depends on how many tasks
            // the ECU carries.
            var countofTasks = (UInt32)(relationECU.IsParentOfBusCfgApplicationTask.Children(currentECU).Count() + 1);
            foreach (var commTask in relationECU.IsParentOfBusCfgCommunicationTask.Children(currentECU))
            {
                if (!relationCT.IsChildOfBusCfgApplicationTask.Children(commTask).Any())
                {
                    countofTasks++;
                }
            }
            listOffset.Add(Convert.ToUInt32(dataTask.Offset.GetValue(task), formatProvider));
            // Every offset in the vector is checked with the same WCET as the base offset.
            if (busCfgData.Entities.ApplicationTask.CanHandleEntity(task))
            {
                foreach (var offset in dataAT.OffsetsVector.GetValue(task))
                {
                    listOffset.Add(offset);
                }
            }
            foreach (var offset in listOffset)
            {
                // An offset inside the free space reserved after the static part start is
                // rejected, unless the node is prepared for multiple busses and is a slave; a
                // warning goes out per offending offset, so one task can report several times.
                if (offset < TimingAnalyzer.FreeSpaceAfterStaticPartStart(countofTasks, boardType) && !IsPreparedForMultipleBussesOnCNAndIsSlave())
                {
                    returnvalue = false;
                    if (!silentMode)
                    {
                        // The message carries the computed start bound as text and the task's
                        // short name.
                        m_SendMessage.Invoke(
                        MessageIDList.AT_WIZARD_ANALYZER_OFFSET_WITHIN_FREE_SPACE_EXCEPTION,
                            MessagePriority.Warning, this,
                            new object[] {
                            TimingAnalyzer.FreeSpaceAfterStaticPartStart(
                            countofTasks, boardType).ToString(formatProvider),
                            dataTask.ShortName.GetValue(task) });
                    }
                }
            }

            foreach (var offset in listOffset)
            {
                // gdCycle is converted to Int32, so the unsigned end time is compared as a wider
                // signed value; e.g. offset 4900 with WCET 200 ends at 5100 and fails a cycle of
                // 5000.
                if ((offset + wcet) > Convert.ToInt32(gdCycle, formatProvider))
                {
                    returnvalue = false;
                    if (!silentMode)
                    {
                        m_SendMessage.Invoke(
                        MessageIDList.AT_WIZARD_ANALYZER_OFFSET_TOO_BIG_WCET_EXCEPTION, MessagePriority.Warning, this,
                            new object[] { dataTask.ShortName.GetValue(task) });
                    }
                }
            }
            //Task is Communication Task
            if (busCfgData.Entities.CommunicationTask.CanHandleEntity(task))
            {
                // Only StaticSend is bounded here; the other communication task types are checked
                // by IsWizardTaskValid below.
                ECommunciationTaskType commtasktype = dataCT.TaskType.GetValue(task).Value;
                if (commtasktype == ECommunciationTaskType.StaticSend)
                {
                    foreach (var offset in listOffset)
                    {
                        // The task must end before the static part length minus the free space
                        // reserved before its end, which is derived from the slot length and the
                        // macrotick.
                        if (offset + wcet > gdStaticPart - TimingAnalyzer.FreeSpaceBeforeStaticPartEnd(gdStaticSlot, gdMacrotick))
                        {
                            if (!silentMode)
                            {
                                m_SendMessage.Invoke(
                                    MessageIDList.AT_WIZARD_ANALYZER_SEND_TASK_EXEEDING_STATIC_PART_EXCEPTION,
                                    MessagePriority.Warning,
                                    this,
                                    new object[] { dataCT.ShortName.GetValue(task) });
                            }
                            returnvalue = false;
                        }
                    }
                }
            }
            // Preemption is not checked here (false), and the multi-bus slave state is passed on
            // so that the wizard rules can waive the ground state bound.
            if (busCfgData.Entities.CommunicationTask.CanHandleEntity(task) && !IsWizardTaskValid(task, false, IsPreparedForMultipleBussesOnCNAndIsSlave()))
            {

                if (!silentMode)
                {
                    m_SendMessage.Invoke(
                        MessageIDList.AT_WIZARD_ANALYZER_SEND_TASK_EXEEDING_STATIC_PART_EXCEPTION,
                        MessagePriority.Warning,
                        this,
                        new object[] { dataCT.ShortName.GetValue(task) });
                }
                // A failure in the wizard rules is reported with the same message ID as the static
                // part check.
                returnvalue = false;
            }
            // Task is GroundStateTask
            if (busCfgData.Entities.GroundStateTask.CanHandleEntity(task))
            {
                // The &= keeps any earlier failure, so a ground state task that passes its own
                // check cannot turn the result back to true.
                returnvalue &= IsGSTTaskDefaultPlacementCorrect(task, silentMode);
            }

            
            // Multi-bus slaves skip this block. It checks every communication task without a
            // parent application task and every application task of the ECU, not only the given
            // task, so one misplaced sibling makes the result false for any task checked on that
            // ECU.
            if (!IsPreparedForMultipleBussesOnCNAndIsSlave())
            {
                // Check the placement of the tasks of the ECU against the ground state task
                var gstask = relationECU.IsParentOfBusCfgGroundStateTask.Children(currentECU).First();
                // The ECU must have a ground state task, otherwise First above throws; its offset
                // bounds where the other tasks must have finished.
                var gstaskoffset = dataGST.Offset.GetValue(gstask).Value;
                IList<IObjectBase> listOfTasks = new List<IObjectBase>();
                foreach (var commTask in relationECU.IsParentOfBusCfgCommunicationTask.Children(currentECU))
                {
                    if (!relationCT.IsChildOfBusCfgApplicationTask.Children(commTask).Any())
                    {
                        listOfTasks.Add(commTask);
                    }
                }
                foreach (var applTask in relationECU.IsParentOfBusCfgApplicationTask.Children(currentECU))
                {
                    listOfTasks.Add(applTask);
                }

                foreach (var loTask in listOfTasks)
                {
                    // Clearing drops the given task's offsets, which the earlier checks no longer
                    // need.
                    listOffset.Clear();
                    listOffset.Add(Convert.ToUInt32(dataTask.Offset.GetValue(loTask), formatProvider));
                    if (busCfgData.Entities.ApplicationTask.CanHandleEntity(loTask))
                    {
                        foreach (var offset in dataAT.OffsetsVector.GetValue(loTask))
                        {
                            listOffset.Add(offset);
                        }
                    }
                    var wcetwhole = dataTask.WCET.GetValue(loTask).Value;
                    foreach (var offset in listOffset)
                    {
                        // Each run must end at least FreeSpaceBeforeGST before the ground state
                        // task starts; e.g. with a ground state offset of 4000 and a margin of
                        // 100, offset 3800 with WCET 150 ends at 3950 and fails.
                        if (offset + wcetwhole > gstaskoffset - TimingAnalyzer.FreeSpaceBeforeGST)
                        {
                            if (!silentMode)
                            {
                                m_SendMessage.Invoke(
                                    MessageIDList.AT_WIZARD_ANALYZER_SEND_TASK_EXEEDING_STATIC_PART_EXCEPTION,
                                    MessagePriority.Warning,
                                    this,
                                    new object[] { dataTask.ShortName.GetValue(task) });
                            }
                            returnvalue = false;
                        }
                    }

                }
            }
            return returnvalue;
        }

        /// <summary>
        /// Checks whether the task meets wizard specific rules
        /// </summary>
        /// <param name="task"></param>
        /// <param name="checkPreemption"></param>
        /// <param name="IsPreparedForMultipleBussesOnCNAndIsSlave"></param>
        internal bool IsWizardTaskValid(IObjectBase task, bool checkPreemption, bool IsPreparedForMultipleBussesOnCNAndIsSlave)
        {
            var dataCT = busCfgData.Entities.CommunicationTask.Data;
            var dataGST = busCfgData.Entities.GroundStateTask.Data;
            var relationTaskECU = busCfgData.Entities.AbstractTask.Relations;
            var relationECU = busCfgData.Entities.ECU.Relations;
            var dataECU = busCfgData.Entities.ECU.Data;

            bool isValidTask = true;
            // The task's offset and WCET give its run window, from offset up to offset plus WCET,
            // which the type-specific bounds below are tested against.
            UInt32 wcettask = dataGST.WCET.GetValue(task).Value;
            UInt32 offsettask = dataGST.Offset.GetValue(task).Value;
            IObjectBase currentECU = relationTaskECU.IsChildOfBusCfgECU.Children(task).First();
            IObjectBase gst = relationECU.IsParentOfBusCfgGroundStateTask.Children(currentECU).First();
            UInt32 offsetgst = dataGST.Offset.GetValue(gst).Value;
            // Counts the ground state tasks and application tasks of the ECU plus one; this count
            // sizes the start space returned by FreeSpaceAfterStaticPartStart.
            UInt32 countofTasks = Convert.ToUInt32(relationECU.IsParentOfBusCfgGroundStateTask.Children(currentECU).Count()
                + relationECU.IsParentOfBusCfgApplicationTask.Children(currentECU).Count() + 1, formatProvider);
            ESupportedBoardType boardType = dataECU.BoardType.GetValue(currentECU).Value;

            // A task found preempted is invalid at once and the type checks are skipped; callers
            // passing false skip this test.
            if (checkPreemption && IsPreemptionPresent(task))
            {
                isValidTask = false;
            }
            if (isValidTask)
            {
                var tasktype = dataCT.TaskType.GetValue(task);
                switch (tasktype.Value)
                {
                    case ECommunciationTaskType.Send:
                        // Because && binds tighter than ||, the slave flag only waives the ground
                        // state bound, while ending past the static part margin or starting inside
                        // the reserved start space always makes a Send task invalid. E.g. with a
                        // static part of 1000, an end margin of 20 and a start space of 120,
                        // offset 100 fails the start bound, and offset 950 with WCET 40 ends at
                        // 990 > 980 and fails the end bound.
                        if (!(((offsettask + wcettask) > (gdStaticPart - TimingAnalyzer.FreeSpaceBeforeStaticPartEnd(gdStaticSlot, gdMacrotick)))
                          || (offsettask < TimingAnalyzer.FreeSpaceAfterStaticPartStart(countofTasks, boardType))
                          || ((offsettask + wcettask) > offsetgst - TimingAnalyzer.FreeSpaceBeforeGST)
                          && !IsPreparedForMultipleBussesOnCNAndIsSlave))
                        { //analyze check mode
                            break;
                        }

                        isValidTask = false;
                        break;
                    case ECommunciationTaskType.Receive:
                        // Receive tasks use the same static part window and the same slave waiver
                        // as Send tasks.
                        if (!(((offsettask + wcettask) > (gdStaticPart - TimingAnalyzer.FreeSpaceBeforeStaticPartEnd(gdStaticSlot, gdMacrotick)))
        || (offsettask < TimingAnalyzer.FreeSpaceAfterStaticPartStart(countofTasks, boardType))
        || ((offsettask + wcettask) > offsetgst - TimingAnalyzer.FreeSpaceBeforeGST)
        && !IsPreparedForMultipleBussesOnCNAndIsSlave))
                        { //analyze check mode
                            break;
                        }
                        isValidTask = false;
                        break;
                    case ECommunciationTaskType.SendReceive:
                        // SendReceive tasks must lie inside the dynamic part instead: they start
                        // no earlier than the static part length plus the free space after the
                        // dynamic part start, and end no later than static plus dynamic part
                        // length minus the free space before the dynamic part end.
                        if (!((offsettask + wcettask) > (gdStaticPart + gdDynamicPart
                        - TimingAnalyzer.FreeSpaceBeforeDynamicPartEnd)
                        || (offsettask < (gdStaticPart + TimingAnalyzer.FreeSpaceAfterDynamicPartStart(gdStaticSlot, gdMacrotick)))
                        || ((offsettask + wcettask) > offsetgst - TimingAnalyzer.FreeSpaceBeforeGST)
                                                    && !IsPreparedForMultipleBussesOnCNAndIsSlave))
                        { //analyze check mode
                            break;
                        }
                        isValidTask = false;
                        break;
                    case ECommunciationTaskType.Unknown:
                        // Unknown uses the same dynamic part bounds written without negation, so a
                        // match marks the task invalid directly.
                        if ((offsettask + wcettask) > (gdStaticPart + gdDynamicPart
                        - TimingAnalyzer.FreeSpaceBeforeDynamicPartEnd)
                        || (offsettask < (gdStaticPart + TimingAnalyzer.FreeSpaceAfterDynamicPartStart(gdStaticSlot, gdMacrotick)))
                        || ((offsettask + wcettask) > offsetgst - TimingAnalyzer.FreeSpaceBeforeGST)
                                                    && !IsPreparedForMultipleBussesOnCNAndIsSlave)
                        {
                            isValidTask = false;
                        }
                        break;
                    // Any other type, StaticSend included, passes here; StaticSend is bounded in
                    // IsTaskPlacementCorrect.
                    default:
                        break;
                }
            }
            return isValidTask;
        }

        /// <summary>
        /// Gets Macrotick of cluster
        /// </summary>
        internal Double gdMacrotick
        {
            get
            {
                var relationRoot = busCfgData.Entities.Root.Relations;
                var dataCluster = busCfgData.Entities.Cluster.Data;

                // Uses the first root node and its first cluster; First throws if either is
                // missing, and the value is converted to double with formatProvider.
                var root = busCfgData.Entities.Root.TopNodes.First();
                var cluster = relationRoot.IsParentOfBusCfgCluster.Children(root).First();
                return Convert.ToDouble(dataCluster.GdMacrotick.GetValue(cluster), formatProvider);
            }
        }

        /// <summary>
        /// Checks whether a given signalinstance exceeds a payload bound
        /// </summary>
        /// <param name="HILSignalInstance"></param>
        internal void ReportSignalInstanceOfTooBigPayloadFrame(IObjectBase HILSignalInstance)
        {
            //relations
            var relationHILSigInst = busCfgData.Entities.SignalInstance.Relations;
            var relationKSigInst =
                kMatrixData.Entities.SignalInstance.Relations;
            var relationKSig =
                kMatrixData.Entities.Signal.Relations;
            var relationKFrame =
                kMatrixData.Entities.Frame.Relations;
            var relationHILFrame =
                busCfgData.Entities.Frame.Relations;

            //datas
            var dataKSigInst =
                kMatrixData.Entities.SignalInstance.Data;
            var dataKSig =
                kMatrixData.Entities.Signal.Data;
            var dataKSACC = kMatrixData.Entities.AbsolutelyScheduledTiming.Data;
            var dataHILFrame = busCfgData.Entities.Frame.Data;
            var dataHILECU = busCfgData.Entities.ECU.Data;
            var dataKCoding = kMatrixData.Entities.Coding.Data;



            // Once raised, both flags stay set for all remaining timings of the frame, so a single
            // exceeding timing is enough for a report.
            bool payloadFrameExceed = false;
            bool payloadSignalExceed = false;
            //Get CCType
            var ECU = busCfgData.Entities.ECU.TopNodes.First();
            var Frame = relationHILSigInst.IsChildOfBusCfgFrame.Children(HILSignalInstance).First();
            // The controller type comes from the first top-level ECU node of the bus
            // configuration.
            var ccType = dataHILECU.CCType.GetValue(ECU).Value;

            //Get the K Siginst
            var kSigInst = relationHILSigInst.ECUSignalInstanceRef.Children(HILSignalInstance).First();
            // The bus configuration signal instance and frame link to their K-matrix counterparts,
            // and the signal's coding supplies the coded bit length; each First throws if a
            // reference is missing.
            var kSig = relationKSigInst.IsChildOfKMatrixSignal.Children(kSigInst).First();
            var kCoding = relationKSig.IsParentOfKMatrixCoding.Children(kSig).First();

            //Get the K Frame
            var kFrame = relationHILFrame.ECUFrameRef.Children(Frame).First();
            //Get the Sending Message
            foreach (var kAbs in relationKFrame.IsParentOfKMatrixAbsolutelyScheduledTiming.Children(kFrame))
            {
                // Positions are reset for each timing, and a null update bit position or PDU
                // position counts as 0.
                int updatebitposition = 0;
                int pduposition = 0;
                int observedBitPosition = Convert.ToInt32(dataKSigInst.BitPosition.GetValue(kSigInst));
                int codedbitlength = Convert.ToInt32(dataKCoding.CodedBitLength.GetValue(kCoding));
                if (dataKSACC.PDUUpdateBitPosition.GetValue(kAbs) != null)
                { updatebitposition = Convert.ToInt32(dataKSACC.PDUUpdateBitPosition.GetValue(kAbs), formatProvider); };
                if (dataKSACC.PDUPosition.GetValue(kAbs) != null)
                { pduposition = Convert.ToInt32(dataKSACC.PDUPosition.GetValue(kAbs), formatProvider); };
                // The signal end is PDU position plus bit position plus coded length, compared as
                // a bit count against MaxFramePayload times eight. E.g. with a limit of 32 the
                // bound is 256 bits, and PDU position 200, bit position 40 and length 24 give 264,
                // which exceeds it.
                int signalend = pduposition + observedBitPosition + codedbitlength;
                switch (ccType)
                {
                    // ERay5200 and ERay5203 use the MFR4300Memory limit, SYSERayMainFunction the
                    // MFR4200Memory limit, and torneTec and V850ES the ERayMemory limit; any other
                    // controller type is not checked.
                    case ESupportedCCType.ERay5200:
                        if (signalend > MFR4300Memory.MaxFramePayload * 8)
                        { payloadFrameExceed = true; }
                        if (updatebitposition > MFR4300Memory.MaxFramePayload * 8)
                        { payloadSignalExceed = true; }
                        break;
                    case ESupportedCCType.ERay5203:
                        if (signalend > MFR4300Memory.MaxFramePayload * 8)
                        { payloadFrameExceed = true; }
                        if (updatebitposition > MFR4300Memory.MaxFramePayload * 8)
                        { payloadSignalExceed = true; }
                        break;
                    case ESupportedCCType.SYSERayMainFunction:
                        if (signalend > MFR4200Memory.MaxFramePayload * 8)
                        { payloadFrameExceed = true; }
                        if (updatebitposition > MFR4200Memory.MaxFramePayload * 8)
                        { payloadSignalExceed = true; }
                        break;
                    case ESupportedCCType.torneTec:
                        if (signalend > ERayMemory.MaxFramePayload * 8)
                        { payloadFrameExceed = true; }

                        if (updatebitposition > ERayMemory.MaxFramePayload * 8)
                        { payloadSignalExceed = true; }
                        break;
                    case ESupportedCCType.V850ES:
                        if (signalend > ERayMemory.MaxFramePayload * 8)
                        { payloadFrameExceed = true; }

                        if (updatebitposition > ERayMemory.MaxFramePayload * 8)
                        { payloadSignalExceed = true; }
                        break;
                    default:
                        break;
                }
                // An update bit beyond the limit ends the scan of further timings, because a
                // report will follow either way.
                if (payloadSignalExceed)
                { break; }
            }
            if (payloadFrameExceed || payloadSignalExceed)
            {
                // One informational message names the frame and the signal, however many timings
                // exceeded the limit.
                m_SendMessage.Invoke(
                    MessageIDList.CLUSTER_CONFIGURATION_PAYLOAD_FRAME_EXCEED_EXCEPTION,
                    MessagePriority.Information,
                    this,
                    new object[] { dataHILFrame.ShortName.GetValue(Frame), dataKSig.ShortName.GetValue(kSig) });
            }
        }
    }
    #endregion
}
