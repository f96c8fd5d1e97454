using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using TorneTec.Hbc.Data;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// Holds only static members; every method reads board-specific constants from the
    /// DS1005Timing, DS1006Timing, DS1401Timing and SCALEXIOTiming classes and keeps no state
    /// between calls.
    /// </summary>
    static class TimingAnalyzer
    {
        //Timing guidelines
        public static int FreeSpaceAfterStaticPartStart(uint TaskCount, ESupportedBoardType boardType)
        {
            // Picks the board's per-task factor. An unknown board falls back to the DS1005
            // figures, as do InitialWCET, FreeSpaceBeforeCycleEnd and both access-time functions,
            // while AddCycleStartInterruptServiceTime and GSTWCETCalculation fall back to DS1401.
            int result;
            double factor;

            switch (boardType)
            {
                case ESupportedBoardType.DS1005:
                    factor = DS1005Timing.FreeSpaceAfterCycleStartFactor;
                    break;
                case ESupportedBoardType.DS1006:
                    factor = DS1006Timing.FreeSpaceAfterCycleStartFactor;
                    break;
                case ESupportedBoardType.DS1401:
                    factor = DS1401Timing.FreeSpaceAfterCycleStartFactor;
                    break;
                case ESupportedBoardType.SCALEXIO:
                    factor = SCALEXIOTiming.FreeSpaceAfterCycleStartFactor;
                    break;
                default:
                    factor = DS1005Timing.FreeSpaceAfterCycleStartFactor;
                    break;
            }
            // TaskCount times the factor is a double that Convert.ToInt32 rounds to the nearest
            // integer, ties to even, before the board's cycle-end free space is taken off. For
            // example, 5 tasks at a factor of 2.5 give 12.5, which rounds to 12; with a cycle-end
            // space of 4 the result is 8.
            result = Convert.ToInt32(TaskCount * factor) - FreeSpaceBeforeCycleEnd(boardType);
            // A zero or negative difference is clamped to 0, so a small task count never yields a
            // negative margin.
            if (result <= 0)
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Returns the board's fixed initial communication WCET. AppTaskWCETEstimation and
        /// ComTaskWCETEstimation each add it once per estimate, before the adjustment factor is
        /// applied; an unknown board uses the DS1005 value.
        /// </summary>
        public static int InitialWCET(ESupportedBoardType boardType)
        {
            int result;

            switch (boardType)
            {
                case ESupportedBoardType.DS1005:
                    result = DS1005Timing.InitialCOMWCET;
                    break;
                case ESupportedBoardType.DS1006:
                    result = DS1006Timing.InitialCOMWCET;
                    break;
                case ESupportedBoardType.DS1401:
                    result = DS1401Timing.InitialCOMWCET;
                    break;
                case ESupportedBoardType.SCALEXIO:
                    result = SCALEXIOTiming.InitialCOMWCET;
                    break;
                default:
                    result = DS1005Timing.InitialCOMWCET;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Computes the margin before the static segment ends as FreeSpaceBeforeSlot with a fixed
        /// factor of 1.5, never returning less than 10. For example, gdStaticSlot 5 and gdMacrotick
        /// 1.0 give ceil(7.5) = 8, so 10 is returned, while gdStaticSlot 10 gives 15.
        /// </summary>
        public static int FreeSpaceBeforeStaticPartEnd(double gdStaticSlot, double gdMacrotick)
        {
            int minimumFreeSpaceBeforeDynamicStart = 10;
            int result = FreeSpaceBeforeSlot(gdStaticSlot, gdMacrotick, 1.5);

            // The computed margin replaces the lower bound of 10 only when it is strictly larger.
            if (result > minimumFreeSpaceBeforeDynamicStart)
            {
                minimumFreeSpaceBeforeDynamicStart = result;
            }
            return minimumFreeSpaceBeforeDynamicStart;
        }

        /// <summary>
        /// Has the same shape as FreeSpaceBeforeStaticPartEnd but uses FreeSpaceAfterSlot with a
        /// factor of 0.5, whose formula multiplies by one plus the factor, that is 1.5. Both
        /// methods therefore return the same value for the same inputs; gdStaticSlot 8 and
        /// gdMacrotick 1.0 give ceil(12) = 12 in each.
        /// </summary>
        public static int FreeSpaceAfterDynamicPartStart(double gdStaticSlot, double gdMacrotick)
        {
            int minimumFreeSpaceAfterDynamicStart = 10;
            int result = FreeSpaceAfterSlot(gdStaticSlot, gdMacrotick, 0.5);

            if (result > minimumFreeSpaceAfterDynamicStart)
            {
                minimumFreeSpaceAfterDynamicStart = result;
            }
            return minimumFreeSpaceAfterDynamicStart;
        }

        /// <summary>
        /// Scales the static slot length by one plus the safety factor and by the macrotick,
        /// rounding up. Since Math.Ceiling already yields a whole number, Convert.ToInt32 does no
        /// further rounding, but it throws OverflowException outside the int range.
        /// </summary>
        public static int FreeSpaceAfterSlot(double gdStaticSlot, double gdMacrotick, double RXSlotSafetyMarginFactor)
        {
            int result = Convert.ToInt32(Math.Ceiling(gdStaticSlot * (1 + RXSlotSafetyMarginFactor) * gdMacrotick), formatProvider);
            return result;
        }

        /// <summary>
        /// Works like FreeSpaceAfterSlot but scales by the factor alone, not one plus the factor.
        /// For example, gdStaticSlot 4, gdMacrotick 1.25 and a factor of 1.5 give ceil(7.5) = 8.
        /// </summary>
        public static int FreeSpaceBeforeSlot(double gdStaticSlot, double gdMacrotick, double TXSlotSafetyMarginFactor)
        {
            int result = Convert.ToInt32(Math.Ceiling(gdStaticSlot * TXSlotSafetyMarginFactor * gdMacrotick), formatProvider);
            return result;
        }

        /// <summary>
        /// Returns the board's cycle-end free space. FreeSpaceAfterStaticPartStart subtracts it
        /// unscaled, while GSTTaskInitialOffsetCalculation multiplies it by gdMacrotick before
        /// comparing it with gdCycle.
        /// </summary>
        public static int FreeSpaceBeforeCycleEnd(ESupportedBoardType boardType)
        {
            int result;

            switch (boardType)
            {
                case ESupportedBoardType.DS1005:
                    result = DS1005Timing.FreeSpaceBeforeCycleEnd;
                    break;
                case ESupportedBoardType.DS1006:
                    result = DS1006Timing.FreeSpaceBeforeCycleEnd;
                    break;
                case ESupportedBoardType.DS1401:
                    result = DS1401Timing.FreeSpaceBeforeCycleEnd;
                    break;
                case ESupportedBoardType.SCALEXIO:
                    result = SCALEXIOTiming.FreeSpaceBeforeCycleEnd;
                    break;
                default:
                    result = DS1005Timing.FreeSpaceBeforeCycleEnd;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Dispatches on the entity kind of the task. The checks run in the order application,
        /// ground-state, communication, so an object that more than one handler accepts is costed
        /// by the first match; anything no handler accepts throws ArgumentException. The slave flag
        /// reaches only the application and communication paths.
        /// </summary>
        public static UInt32 EstimateTaskWCET(IBusCfgData busCfgData, IKMatrixData kMatrixData, IObjectBase task, ESupportedBoardType boardType, ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, bool IsPreparedForMultipleBussesOnCNAndIsSlave, bool IsPreparedForMultipleBussesOnCNAndIsMaster)
        {
            UInt32 result = 0;

            if (busCfgData.Entities.ApplicationTask.CanHandleEntity(task))
            {
                result = AppTaskWCETEstimation(busCfgData, kMatrixData, task, boardType, IOBoardType, CCType, IsPreparedForMultipleBussesOnCNAndIsSlave);
            }
            else if (busCfgData.Entities.GroundStateTask.CanHandleEntity(task))
            {
                // The ground-state estimate counts the tasks of the task's own ECU, unlike
                // EstimateGSTWCETInAdvance, which takes the count from the caller.
                result = GSTTaskWCETEstimation(busCfgData, task, 0, boardType);
            }
            else if (busCfgData.Entities.CommunicationTask.CanHandleEntity(task))
            {
                result = ComTaskWCETEstimation(busCfgData, kMatrixData, task, boardType, IOBoardType, CCType, IsPreparedForMultipleBussesOnCNAndIsSlave);
            }
            else
            {
                // The message is a fixed string; string.ToString with a provider returns the same
                // text.
                throw new ArgumentException("Incorrect task".ToString(formatProvider));
            }
            // The interrupt time is added after the per-kind estimate, so it is not scaled by the
            // task's adjustment factor.
            if (IsPreparedForMultipleBussesOnCNAndIsMaster)
            {
                AddCycleStartInterruptServiceTime(ref result, boardType);
            }
            return result;
        }

        /// <summary>
        /// Costs a ground-state task from a caller-supplied task count instead of counting the
        /// ECU's tasks. As in EstimateTaskWCET, the master flag adds the cycle-start interrupt time
        /// after the scaling.
        /// </summary>
        public static UInt32 EstimateGSTWCETInAdvance(IBusCfgData busCfgData, IObjectBase GSTtask, UInt32 taskCount, ESupportedBoardType boardType, bool IsPreparedForMultipleBussesOnCNAndIsMaster)
        {
            UInt32 result = GSTWCETCalculation(busCfgData, GSTtask, taskCount, boardType);
            if (IsPreparedForMultipleBussesOnCNAndIsMaster)
            {
                AddCycleStartInterruptServiceTime(ref result, boardType);
            }
            return result;
        }

        /// <summary>
        /// Adds the board's cycle-start interrupt service time to WCET in place through the ref
        /// parameter. An unknown board uses the DS1401 value here, not DS1005.
        /// </summary>
        private static void AddCycleStartInterruptServiceTime(ref UInt32 WCET, ESupportedBoardType boardType)
        {
            UInt32 CycleStartInterruptServiceTimeFixValue;

            switch (boardType)
            {
                case ESupportedBoardType.DS1005:
                    CycleStartInterruptServiceTimeFixValue = DS1005Timing.CycleStartInterruptsServiceTime;
                    break;
                case ESupportedBoardType.DS1006:
                    CycleStartInterruptServiceTimeFixValue = DS1006Timing.CycleStartInterruptsServiceTime;
                    break;
                case ESupportedBoardType.DS1401:
                    CycleStartInterruptServiceTimeFixValue = DS1401Timing.CycleStartInterruptsServiceTime;
                    break;
                case ESupportedBoardType.SCALEXIO:
                    CycleStartInterruptServiceTimeFixValue = SCALEXIOTiming.CycleStartInterruptsServiceTime;
                    break;
                default:
                    CycleStartInterruptServiceTimeFixValue = DS1401Timing.CycleStartInterruptsServiceTime;
                    break;
            }
            WCET = WCET + CycleStartInterruptServiceTimeFixValue;
        }

        /// <summary>
        /// Costs an application task as its nominal FunctionWCET plus the full estimate of each
        /// child communication task, then adds the initial WCET once and scales by the task's
        /// WCETAdjustmentFactor. Example: nominal 100, child estimates 30 and 40, initial WCET 20
        /// and factor 1.1 give (170 + 20) × 1.1 = 209. Child estimates already include their own
        /// initial WCET and factor, so both are applied again at this level.
        /// </summary>
        private static UInt32 AppTaskWCETEstimation(IBusCfgData busCfgData, IKMatrixData kMatrixData, IObjectBase task, ESupportedBoardType boardType, ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, bool IsPreparedForMultipleBussesOnCNAndIsSlave)
        {
            // .Value throws InvalidOperationException when the task has no FunctionWCET set.
            UInt32 nominalWCET = busCfgData.Entities.ApplicationTask.Data.FunctionWCET.GetValue(task).Value;
            double WCETAdjustmentFactor = Convert.ToDouble(busCfgData.Entities.ApplicationTask.Data.WCETAdjustmentFactor.GetValue(task), formatProvider);
            IBusCfgApplicationTaskRelations appTaskRelations = busCfgData.Entities.ApplicationTask.Relations;
            UInt32 result = nominalWCET;

            // Child communication tasks get the same slave flag, so each estimate equals what
            // EstimateTaskWCET would return for that child without the master addition.
            foreach (IObjectBase COMTask in appTaskRelations.IsParentOfBusCfgCommunicationTask.Children(task))
            {
                result += ComTaskWCETEstimation(busCfgData, kMatrixData, COMTask, boardType, IOBoardType, CCType, IsPreparedForMultipleBussesOnCNAndIsSlave);
            }
            // UInt32 plus int widens to long and the product is a double; Convert.ToUInt32 rounds
            // it to the nearest integer, ties to even, and throws OverflowException if it is
            // negative or too large.
            result = Convert.ToUInt32((result + InitialWCET(boardType)) * WCETAdjustmentFactor, formatProvider);
            return result;
        }

        /// <summary>
        /// Costs a ground-state task as TaskCount times the board's per-task scale, plus its
        /// initial GST time and interrupt service time, all multiplied by the adjustment factor.
        /// Example: 3 tasks, a scale of 2.0, an initial time of 10, a service time of 5 and a
        /// factor of 1.0 give (6 + 10 + 5) × 1.0 = 21.
        /// </summary>
        private static UInt32 GSTWCETCalculation(IBusCfgData busCfgData, IObjectBase task, UInt32 TaskCount, ESupportedBoardType boardType)
        {
            UInt32 result = 0;
            int SIS, IRQISTime;
            double HSRST, WCETAdjustmentFactor;

            switch (boardType)
            {
                case ESupportedBoardType.DS1005:
                    SIS = DS1005Timing.InterruptsServiceTime;
                    IRQISTime = DS1005Timing.InitialGSTWCET;
                    HSRST = DS1005Timing.HardwareRelatedScaleProTask;
                    break;
                case ESupportedBoardType.DS1006:
                    SIS = DS1006Timing.InterruptsServiceTime;
                    IRQISTime = DS1006Timing.InitialGSTWCET;
                    HSRST = DS1006Timing.HardwareRelatedScaleProTask;
                    break;
                case ESupportedBoardType.DS1401:
                    SIS = DS1401Timing.InterruptsServiceTime;
                    IRQISTime = DS1401Timing.InitialGSTWCET;
                    HSRST = DS1401Timing.HardwareRelatedScaleProTask;
                    break;
                case ESupportedBoardType.SCALEXIO:
                    SIS = SCALEXIOTiming.InterruptsServiceTime;
                    IRQISTime = SCALEXIOTiming.InitialGSTWCET;
                    HSRST = SCALEXIOTiming.HardwareRelatedScaleProTask;
                    break;
                default:
                    SIS = DS1401Timing.InterruptsServiceTime;
                    IRQISTime = DS1401Timing.InitialGSTWCET;
                    HSRST = DS1401Timing.HardwareRelatedScaleProTask;
                    break;
            }
            // The factor is read through the application-task accessor, as in the other estimates.
            WCETAdjustmentFactor = Convert.ToDouble(busCfgData.Entities.ApplicationTask.Data.WCETAdjustmentFactor.GetValue(task), formatProvider);
            // TaskCount times HSRST is already a double, so the whole sum is scaled first and only
            // then rounded to the nearest integer by Convert.ToUInt32.
            result = Convert.ToUInt32((TaskCount * HSRST + IRQISTime + SIS) * WCETAdjustmentFactor, formatProvider);
            return result;
        }

        /// <summary>
        /// Counts the tasks of the ECU that owns the ground-state task: its communication,
        /// application and ground-state children, minus every communication task that is a child of
        /// one of its application tasks. Example: 4 communication, 2 application and 1 ground-state
        /// task, with the application tasks owning 1 and 2 of the communication tasks, give 7 − 3 =
        /// 4.
        /// </summary>
        private static UInt32 GSTTaskWCETEstimation(IBusCfgData busCfgData, IObjectBase task, int extraTaskNumber, ESupportedBoardType boardType)
        {
            UInt32 result = 0;
            IBusCfgAbstractTaskRelations taskRelations = busCfgData.Entities.AbstractTask.Relations;
            // First() throws InvalidOperationException if the task has no ECU.
            IObjectBase AbsTaskECURef = taskRelations.IsChildOfBusCfgECU.Children(task).First();
            IBusCfgECURelations ECURelations = busCfgData.Entities.ECU.Relations;
            // The three child counts are summed as int before the cast to UInt32.
            UInt32 taskCount = (UInt32)(ECURelations.IsParentOfBusCfgCommunicationTask.Children(AbsTaskECURef).Count() + ECURelations.IsParentOfBusCfgApplicationTask.Children(AbsTaskECURef).Count() + ECURelations.IsParentOfBusCfgGroundStateTask.Children(AbsTaskECURef).Count());
            IBusCfgApplicationTaskRelations appTaskRelations = busCfgData.Entities.ApplicationTask.Relations;

            // Communication tasks under an application task are already costed inside that task's
            // estimate, so they are taken back out of the count.
            foreach (IObjectBase com in ECURelations.IsParentOfBusCfgApplicationTask.Children(AbsTaskECURef))
            {
                taskCount -= (UInt32)appTaskRelations.IsParentOfBusCfgCommunicationTask.Children(com).Count();
            }
            result = GSTWCETCalculation(busCfgData, task, taskCount, boardType);
            return result;
        }

        /// <summary>
        /// Estimates the controller read time for one LPDU. The board and the triggering type
        /// select the constants: the six static kinds take the static frame overhead and unpack
        /// overhead, and every other kind takes the dynamic ones. An external read costs the block
        /// access for the payload words, plus the frame overhead and the per-signal time; an
        /// internal read costs only the per-signal part. Each frame beyond the first then adds one
        /// unpack overhead.
        /// </summary>
        private static double GetCCRXAccessTime(UInt32 numberOfBytes, int signalInstancesCount, int framesCount, ESupportedBoardType boardType, ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, EFrameTriggeringType frameTriggeringType, bool internalFrame, bool XCPFrame, bool ConsiderPayload, bool IsPreparedForMultipleBussesOnCNAndIsSlave)
        {
            // Payload bytes are read in 16-bit words, rounded up: 7 bytes give 4 words, and so do
            // 8.
            double result = 0, numberOfWords = Math.Ceiling((double)numberOfBytes / 2), XCPFactor, BRXABOFF, staticFrameOverhead, RXSignalFactor, RXSignalOffset, framesUnpackOverhead;

            // Every board case assigns all six constants, so each one is set before the formulas
            // below.
            switch (boardType)
            {
                case ESupportedBoardType.DS1005:
                    XCPFactor = DS1005Timing.BlockRX16bitAccessTimeFactor(IOBoardType, CCType);
                    BRXABOFF = DS1005Timing.BlockRX16bitAccessTimeOffset(IOBoardType, CCType);
                    RXSignalFactor = DS1005Timing.RXSignalFactor;
                    RXSignalOffset = DS1005Timing.RXSignalOffset;
                    switch (frameTriggeringType)
                    {
                        case EFrameTriggeringType.STATIC:
                        case EFrameTriggeringType.StaticSync:
                        case EFrameTriggeringType.StaticStartupSync:
                        case EFrameTriggeringType.Static16bit:
                        case EFrameTriggeringType.Reserved:
                        case EFrameTriggeringType.StatorSyncReserved:
                            staticFrameOverhead = DS1005Timing.StaticRXFrameOverhead(IOBoardType, CCType, XCPFrame, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            framesUnpackOverhead = DS1005Timing.StaticRXFrameUnpackOverhead;
                            break;
                        default:
                            // Only the dynamic overhead receives ConsiderPayload, which
                            // ComTaskWCETEstimation fills from IsRXPayloadLengthManipulable.
                            staticFrameOverhead = DS1005Timing.DynamicRXFrameOverhead(IOBoardType, CCType, XCPFrame, ConsiderPayload, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            framesUnpackOverhead = DS1005Timing.DynamicRXFrameUnpackOverhead;
                            break;
                    }
                    break;
                case ESupportedBoardType.DS1006:
                    XCPFactor = DS1006Timing.BlockRX16bitAccessTimeFactor(IOBoardType, CCType);
                    BRXABOFF = DS1006Timing.BlockRX16bitAccessTimeOffset(IOBoardType, CCType);
                    RXSignalFactor = DS1006Timing.RXSignalFactor;
                    RXSignalOffset = DS1006Timing.RXSignalOffset;
                    switch (frameTriggeringType)
                    {
                        case EFrameTriggeringType.STATIC:
                        case EFrameTriggeringType.StaticSync:
                        case EFrameTriggeringType.StaticStartupSync:
                        case EFrameTriggeringType.Static16bit:
                        case EFrameTriggeringType.Reserved:
                        case EFrameTriggeringType.StatorSyncReserved:
                            staticFrameOverhead = DS1006Timing.StaticRXFrameOverhead(IOBoardType, CCType, XCPFrame, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            framesUnpackOverhead = DS1006Timing.StaticRXFrameUnpackOverhead;
                            break;
                        default:
                            staticFrameOverhead = DS1006Timing.DynamicRXFrameOverhead(IOBoardType, CCType, XCPFrame, ConsiderPayload, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            framesUnpackOverhead = DS1006Timing.DynamicRXFrameUnpackOverhead;
                            break;
                    }
                    break;
                case ESupportedBoardType.DS1401:
                    XCPFactor = DS1401Timing.BlockRX16bitAccessTimeFactor(IOBoardType, CCType);
                    BRXABOFF = DS1401Timing.BlockRX16bitAccessTimeOffset(IOBoardType, CCType);
                    RXSignalFactor = DS1401Timing.RXSignalFactor;
                    RXSignalOffset = DS1401Timing.RXSignalOffset;
                    switch (frameTriggeringType)
                    {
                        case EFrameTriggeringType.STATIC:
                        case EFrameTriggeringType.StaticSync:
                        case EFrameTriggeringType.StaticStartupSync:
                        case EFrameTriggeringType.Static16bit:
                        case EFrameTriggeringType.Reserved:
                        case EFrameTriggeringType.StatorSyncReserved:
                            staticFrameOverhead = DS1401Timing.StaticRXFrameOverhead(IOBoardType, CCType, XCPFrame, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            framesUnpackOverhead = DS1401Timing.StaticRXFrameUnpackOverhead;
                            break;
                        default:
                            staticFrameOverhead = DS1401Timing.DynamicRXFrameOverhead(IOBoardType, CCType, XCPFrame, ConsiderPayload, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            framesUnpackOverhead = DS1401Timing.DynamicRXFrameUnpackOverhead;
                            break;
                    }
                    break;
                case ESupportedBoardType.SCALEXIO:
                    XCPFactor = SCALEXIOTiming.BlockRX16bitAccessTimeFactor(IOBoardType, CCType);
                    BRXABOFF = SCALEXIOTiming.BlockRX16bitAccessTimeOffset(IOBoardType, CCType);
                    RXSignalFactor = SCALEXIOTiming.RXSignalFactor;
                    RXSignalOffset = SCALEXIOTiming.RXSignalOffset;
                    switch (frameTriggeringType)
                    {
                        case EFrameTriggeringType.STATIC:
                        case EFrameTriggeringType.StaticSync:
                        case EFrameTriggeringType.StaticStartupSync:
                        case EFrameTriggeringType.Static16bit:
                        case EFrameTriggeringType.Reserved:
                        case EFrameTriggeringType.StatorSyncReserved:
                            // The SCALEXIO overhead functions take no multiple-bus slave flag, so
                            // that flag does not change SCALEXIO read times.
                            staticFrameOverhead = SCALEXIOTiming.StaticRXFrameOverhead(IOBoardType, CCType, XCPFrame);
                            framesUnpackOverhead = SCALEXIOTiming.StaticRXFrameUnpackOverhead;
                            break;
                        default:
                            staticFrameOverhead = SCALEXIOTiming.DynamicRXFrameOverhead(IOBoardType, CCType, XCPFrame, ConsiderPayload);
                            framesUnpackOverhead = SCALEXIOTiming.DynamicRXFrameUnpackOverhead;
                            break;
                    }
                    break;
                default:
                    XCPFactor = DS1005Timing.BlockRX16bitAccessTimeFactor(IOBoardType, CCType);
                    BRXABOFF = DS1005Timing.BlockRX16bitAccessTimeOffset(IOBoardType, CCType);
                    RXSignalFactor = DS1005Timing.RXSignalFactor;
                    RXSignalOffset = DS1005Timing.RXSignalOffset;
                    switch (frameTriggeringType)
                    {
                        case EFrameTriggeringType.STATIC:
                        case EFrameTriggeringType.StaticSync:
                        case EFrameTriggeringType.StaticStartupSync:
                        case EFrameTriggeringType.Static16bit:
                        case EFrameTriggeringType.Reserved:
                        case EFrameTriggeringType.StatorSyncReserved:
                            staticFrameOverhead = DS1005Timing.StaticRXFrameOverhead(IOBoardType, CCType, XCPFrame, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            framesUnpackOverhead = DS1005Timing.StaticRXFrameUnpackOverhead;
                            break;
                        default:
                            staticFrameOverhead = DS1005Timing.DynamicRXFrameOverhead(IOBoardType, CCType, XCPFrame, ConsiderPayload, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            framesUnpackOverhead = DS1005Timing.DynamicRXFrameUnpackOverhead;
                            break;
                    }
                    break;
            }
            if (!internalFrame)
            {
                // Example: 4 words at a factor of 2, a block offset of 3, a frame overhead of 5, 6
                // signals at 0.5 and a signal offset of 1 give 8 + 3 + 5 + 3 + 1 = 20.
                result = numberOfWords * XCPFactor + BRXABOFF + staticFrameOverhead + RXSignalFactor * signalInstancesCount + RXSignalOffset;
            }
            else
            {
                // An internal connection skips the controller block read and the frame overhead
                // and costs only the signal handling.
                result = RXSignalFactor * signalInstancesCount + RXSignalOffset;
            }
            // Adds framesCount − 1 unpack overheads, written as framesCount × overhead − overhead:
            // one frame adds nothing and three frames add two overheads.
            result = result + (framesCount * framesUnpackOverhead) - framesUnpackOverhead;
            return result;
        }

        /// <summary>
        /// Mirrors GetCCRXAccessTime for writes. It always includes the block access, the frame
        /// overhead and the signal time, since there is no internal case, and adds one pack
        /// overhead for each frame beyond the first. ComTaskWCETEstimation passes only the
        /// non-multiplexed signal count here.
        /// </summary>
        private static double GetCCTXAccessTime(UInt32 numberOfBytes, int signalInstancesCount, int framesCount, ESupportedBoardType boardType, ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, EFrameTriggeringType frameTriggeringType, bool XCPFrame, bool IsPreparedForMultipleBussesOnCNAndIsSlave)
        {
            double result = 0, numberOfWords = Math.Ceiling((double)numberOfBytes / 2), XCPFactor, BTXABOFF, staticFrameOverhead, TXSignalFactor, TXSignalOffset;
            double framesPackOverheads = 0;


            switch (boardType)
            {
                case ESupportedBoardType.DS1005:
                    XCPFactor = DS1005Timing.BlockTX16bitAccessTimeFactor(IOBoardType, CCType);
                    BTXABOFF = DS1005Timing.BlockTX16bitAccessTimeOffset(IOBoardType, CCType);
                    TXSignalFactor = DS1005Timing.TXSignalFactor;
                    TXSignalOffset = DS1005Timing.TXSignalOffset;
                    switch (frameTriggeringType)
                    {
                        case EFrameTriggeringType.STATIC:
                        case EFrameTriggeringType.StaticSync:
                        case EFrameTriggeringType.StaticStartupSync:
                        case EFrameTriggeringType.Static16bit:
                        case EFrameTriggeringType.Reserved:
                        case EFrameTriggeringType.StatorSyncReserved:
                            staticFrameOverhead = DS1005Timing.StaticTXFrameOverhead(IOBoardType, CCType, XCPFrame, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            framesPackOverheads = DS1005Timing.StaticTXFramePackOverhead;
                            break;
                        default:
                            staticFrameOverhead = DS1005Timing.DynamicTXFrameOverhead(IOBoardType, CCType, XCPFrame, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            framesPackOverheads = DS1005Timing.DynamicTXFramePackOverhead;
                            break;
                    }
                    break;
                case ESupportedBoardType.DS1006:
                    XCPFactor = DS1006Timing.BlockTX16bitAccessTimeFactor(IOBoardType, CCType);
                    BTXABOFF = DS1006Timing.BlockTX16bitAccessTimeOffset(IOBoardType, CCType);
                    TXSignalFactor = DS1006Timing.TXSignalFactor;
                    TXSignalOffset = DS1006Timing.TXSignalOffset;
                    switch (frameTriggeringType)
                    {
                        case EFrameTriggeringType.STATIC:
                        case EFrameTriggeringType.StaticSync:
                        case EFrameTriggeringType.StaticStartupSync:
                        case EFrameTriggeringType.Static16bit:
                        case EFrameTriggeringType.Reserved:
                        case EFrameTriggeringType.StatorSyncReserved:
                            staticFrameOverhead = DS1006Timing.StaticTXFrameOverhead(IOBoardType, CCType, XCPFrame, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            framesPackOverheads = DS1006Timing.StaticTXFramePackOverhead;
                            break;
                        default:
                            staticFrameOverhead = DS1006Timing.DynamicTXFrameOverhead(IOBoardType, CCType, XCPFrame, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            framesPackOverheads = DS1006Timing.DynamicTXFramePackOverhead;
                            break;
                    }
                    break;
                case ESupportedBoardType.DS1401:
                    XCPFactor = DS1401Timing.BlockTX16bitAccessTimeFactor(IOBoardType, CCType);
                    BTXABOFF = DS1401Timing.BlockTX16bitAccessTimeOffset(IOBoardType, CCType);
                    TXSignalFactor = DS1401Timing.TXSignalFactor;
                    TXSignalOffset = DS1401Timing.TXSignalOffset;
                    switch (frameTriggeringType)
                    {
                        case EFrameTriggeringType.STATIC:
                        case EFrameTriggeringType.StaticSync:
                        case EFrameTriggeringType.StaticStartupSync:
                        case EFrameTriggeringType.Static16bit:
                        case EFrameTriggeringType.Reserved:
                        case EFrameTriggeringType.StatorSyncReserved:
                            staticFrameOverhead = DS1401Timing.StaticTXFrameOverhead(IOBoardType, CCType, XCPFrame, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            framesPackOverheads = DS1401Timing.StaticTXFramePackOverhead;
                            break;
                        default:
                            staticFrameOverhead = DS1401Timing.DynamicTXFrameOverhead(IOBoardType, CCType, XCPFrame, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            framesPackOverheads = DS1401Timing.DynamicTXFramePackOverhead;
                            break;
                    }
                    break;
                case ESupportedBoardType.SCALEXIO:
                    XCPFactor = SCALEXIOTiming.BlockTX16bitAccessTimeFactor(IOBoardType, CCType);
                    BTXABOFF = SCALEXIOTiming.BlockTX16bitAccessTimeOffset(IOBoardType, CCType);
                    TXSignalFactor = SCALEXIOTiming.TXSignalFactor;
                    TXSignalOffset = SCALEXIOTiming.TXSignalOffset;
                    switch (frameTriggeringType)
                    {
                        case EFrameTriggeringType.STATIC:
                        case EFrameTriggeringType.StaticSync:
                        case EFrameTriggeringType.StaticStartupSync:
                        case EFrameTriggeringType.Static16bit:
                        case EFrameTriggeringType.Reserved:
                        case EFrameTriggeringType.StatorSyncReserved:
                            staticFrameOverhead = SCALEXIOTiming.StaticTXFrameOverhead(IOBoardType, CCType, XCPFrame);
                            framesPackOverheads = SCALEXIOTiming.StaticTXFramePackOverhead;
                            break;
                        default:
                            // The SCALEXIO dynamic TX overhead takes neither a payload flag nor
                            // the slave flag.
                            staticFrameOverhead = SCALEXIOTiming.DynamicTXFrameOverhead(IOBoardType, CCType, XCPFrame);
                            framesPackOverheads = SCALEXIOTiming.DynamicTXFramePackOverhead;
                            break;
                    }
                    break;
                default:
                    XCPFactor = DS1005Timing.BlockTX16bitAccessTimeFactor(IOBoardType, CCType);
                    BTXABOFF = DS1005Timing.BlockTX16bitAccessTimeOffset(IOBoardType, CCType);
                    TXSignalFactor = DS1005Timing.TXSignalFactor;
                    TXSignalOffset = DS1005Timing.TXSignalOffset;
                    switch (frameTriggeringType)
                    {
                        case EFrameTriggeringType.STATIC:
                        case EFrameTriggeringType.StaticSync:
                        case EFrameTriggeringType.StaticStartupSync:
                        case EFrameTriggeringType.Static16bit:
                        case EFrameTriggeringType.Reserved:
                        case EFrameTriggeringType.StatorSyncReserved:
                            staticFrameOverhead = DS1005Timing.StaticTXFrameOverhead(IOBoardType, CCType, XCPFrame, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            framesPackOverheads = DS1005Timing.StaticTXFramePackOverhead;
                            break;
                        default:
                            staticFrameOverhead = DS1005Timing.DynamicTXFrameOverhead(IOBoardType, CCType, XCPFrame, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            framesPackOverheads = DS1005Timing.DynamicTXFramePackOverhead;
                            break;
                    }

                    break;
            }
            // Example: 3 words at 2.0, a block offset of 1, a frame overhead of 4, 2 signals at
            // 0.5 and a signal offset of 1 give 6 + 1 + 4 + 1 + 1 = 13; with 2 frames and a pack
            // overhead of 1.5 the result is 14.5.
            result = numberOfWords * XCPFactor + BTXABOFF + staticFrameOverhead + TXSignalFactor * signalInstancesCount + TXSignalOffset;
            result = result + (framesCount * framesPackOverheads) - framesPackOverheads;
            return result;
        }

        /// <summary>
        /// Reports whether any out port linked to the frame through IsChildOfBusCfgOutPort has a
        /// communication task, stopping at the first such port. It reads the relations from
        /// BusCfgData(null) rather than from a configuration passed in.
        /// </summary>
        private static bool IsFrameAnOutputAndConnectedWithTask(IBusDataAccessSupporter bdas, IObjectBase HILFrame)
        {
            bool result = false;
            IBusCfgFrameRelations busCfgFrameRelations = bdas.FlexRayDataModel.BusCfgData(null).Entities.Frame.Relations;
            IBusCfgOutPortRelations busCfgOutPortRelations = bdas.FlexRayDataModel.BusCfgData(null).Entities.OutPort.Relations;

            foreach (IObjectBase outPort in busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(HILFrame))
            {
                if (busCfgOutPortRelations.IsChildOfBusCfgCommunicationTask.Children(outPort).Any())
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Classifies how an LPDU relates to the task using three flags. The TX flag is set when
        /// the task sends the LPDU through an out port. The RX flag is set when the task receives
        /// it with a CCMembership differing from the sender's. The internal flag is set when the
        /// task receives it with the same membership, or when both ends are locked to ground state.
        /// The eight flag combinations map one to one onto EFrameVSTaskDirection values at the end.
        /// </summary>
        private static EFrameVSTaskDirection GetFrameVSTaskDirection(IBusCfgData busCfgData, IKMatrixData kMatrixData, IObjectBase task, IObjectBase HILPDU)
        {
            EFrameVSTaskDirection result = EFrameVSTaskDirection.NOT_CONNECTED;
            bool ConnectionAsTXIsFound = false, ConnectionAsRXIsFound = false, ConnectionAsInternalIsFound = false, independetTaskConfigurationOnK = false;
            int ECUExternalInvoluded = 0, ECUInternalInvoluded = 0;
            EECUDisableMode ECUDisableModeExternLoc, ECUDisableModeInternLoc;
            IBusCfgLPDURelations lpduRelations = busCfgData.Entities.LPDU.Relations;
            IBusCfgOutPortRelations outportRelations = busCfgData.Entities.OutPort.Relations;
            IBusCfgInPortRelations inPortRelations = busCfgData.Entities.InPort.Relations;
            // Both disable modes start as StopCommunication, so the ground-state match in the
            // internal test holds only after both loops have set LockGroundState.
            ECUDisableModeInternLoc = ECUDisableModeExternLoc = EECUDisableMode.StopCommunication;
            // Computed once up front. It lets a receiving port count as RX even when a sending
            // port exists, bypassing the membership comparison.
            bool XCPRuntimeConfigured = IsLPDUXCPRuntimeConfiguredAndIsUsedForXCP(busCfgData, kMatrixData, task, HILPDU);

            independetTaskConfigurationOnK = false;
            // Only the first out port that has any sending communication task records the
            // reference membership and disable mode; later ports are checked only for whether this
            // task sends through them.
            foreach (IObjectBase outport in lpduRelations.IsChildOfBusCfgOutPort.Children(HILPDU))
            {
                System.Collections.Generic.List<IObjectBase> TXTask = outportRelations.IsChildOfBusCfgCommunicationTask.Children(outport).ToList();
                if (TXTask.Count > 0)
                {
                    if (!independetTaskConfigurationOnK)
                    {
                        independetTaskConfigurationOnK = true;
                        // The CCMembership of that first sending out port becomes the reference
                        // that receiving ports are compared with.
                        ECUExternalInvoluded = Convert.ToInt32(busCfgData.Entities.OutPort.Data.CCMembership.GetValue(outport), formatProvider);
                        if (outportRelations.IsChildOfBusCfgECUMembership.Children(outport).Any())
                        {
                            IObjectBase ECUExist = outportRelations.IsChildOfBusCfgECUMembership.Children(outport).First();

                            // A membership of 0, or an ECU disable mode of LockGroundState, marks
                            // the sending side as locked to ground state, but only when the port
                            // has an ECU membership.
                            if ((ECUExternalInvoluded == 0) || (busCfgData.Entities.ECUMembership.Data.ECUDisableMode.GetValue(ECUExist).Value == EECUDisableMode.LockGroundState))
                            {
                                ECUDisableModeExternLoc = EECUDisableMode.LockGroundState;
                            }
                        }
                    }
                    // This break can only happen after the membership capture above has run for
                    // this port or an earlier one, so the reference is always set when TX is
                    // found.
                    if (TXTask.Contains(task))
                    {
                        ConnectionAsTXIsFound = true;
                        break;
                    }
                }
            }
            //check all RX connections
            foreach (IObjectBase inPort in lpduRelations.IsChildOfBusCfgInPort.Children(HILPDU))
            {
                // Only in ports through which this task receives are considered.
                System.Collections.Generic.List<IObjectBase> RXTask = inPortRelations.IsChildOfBusCfgCommunicationTask.Children(inPort).ToList();
                if ((RXTask.Count > 0) && (RXTask.Contains(task)))
                {
                    // With no sending out port there is nothing to compare against, so the
                    // connection counts as external RX.
                    if (independetTaskConfigurationOnK)
                    {
                        if (XCPRuntimeConfigured)
                        {
                            ConnectionAsRXIsFound = true;
                        }
                        else
                        {
                            ECUInternalInvoluded = Convert.ToInt32(busCfgData.Entities.InPort.Data.CCMembership.GetValue(inPort), formatProvider);
                            if (inPortRelations.IsChildOfBusCfgECUMembership.Children(inPort).Any())
                            {
                                IObjectBase ECUExist = inPortRelations.IsChildOfBusCfgECUMembership.Children(inPort).First();

                                // ECUDisableModeInternLoc is never reset inside the loop, so once
                                // one in port sets LockGroundState it stays set for the following
                                // ports.
                                if ((ECUInternalInvoluded == 0) || (busCfgData.Entities.ECUMembership.Data.ECUDisableMode.GetValue(ECUExist).Value == EECUDisableMode.LockGroundState))
                                {
                                    ECUDisableModeInternLoc = EECUDisableMode.LockGroundState;
                                }
                            }
                            // The same CCMembership, or both ends locked to ground state, makes
                            // the connection internal. For example, sender membership 1 with
                            // receiver 1 is internal, while receiver 2 with neither end locked is
                            // external RX.
                            if ((ECUInternalInvoluded == ECUExternalInvoluded) || ((ECUDisableModeInternLoc == ECUDisableModeExternLoc) && (ECUDisableModeInternLoc == EECUDisableMode.LockGroundState)))
                            {
                                ConnectionAsInternalIsFound = true;
                            }
                            else
                            {
                                ConnectionAsRXIsFound = true;
                            }
                        }
                    }
                    else
                    {
                        ConnectionAsRXIsFound = true;
                    }
                    // Stops early once both receive kinds are found, since later ports could only
                    // set flags that are already true.
                    if ((ConnectionAsRXIsFound) && (ConnectionAsInternalIsFound))
                    {
                        break;
                    }
                }
            }
            if (ConnectionAsTXIsFound)
            {
                if (ConnectionAsRXIsFound)
                {
                    if (ConnectionAsInternalIsFound)
                    {
                        result = EFrameVSTaskDirection.TX_RX_INTERNAL_EXTERNAL;
                    }
                    else
                    {
                        result = EFrameVSTaskDirection.TX_RX_EXTERNAL;
                    }
                }
                else
                {
                    if (ConnectionAsInternalIsFound)
                    {
                        result = EFrameVSTaskDirection.TX_RX_INTERNAL;
                    }
                    else
                    {
                        result = EFrameVSTaskDirection.TX;
                    }
                }
            }
            else
            {
                if (ConnectionAsRXIsFound)
                {
                    if (ConnectionAsInternalIsFound)
                    {
                        result = EFrameVSTaskDirection.RX_INTERNAL_EXTERNAL;
                    }
                    else
                    {
                        result = EFrameVSTaskDirection.RX_EXTERNAL;
                    }
                }
                else
                {
                    if (ConnectionAsInternalIsFound)
                    {
                        result = EFrameVSTaskDirection.RX_INTERNAL;
                    }
                    else
                    {
                        result = EFrameVSTaskDirection.NOT_CONNECTED;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Costs a communication task from the LPDUs it sends or receives. Each LPDU's read and
        /// write times, from GetCCRXAccessTime and GetCCTXAccessTime, are added into 64 per-cycle
        /// slots at the cycles the LPDU occupies. The result is the heaviest single cycle or, for a
        /// task repeating every n &gt; 1 cycles, the heaviest n-cycle window; the initial WCET is
        /// then added and the adjustment factor applied. The task's base cycle, repetition and
        /// factor are read through the application-task accessors.
        /// </summary>
        private static UInt32 ComTaskWCETEstimation(IBusCfgData busCfgData, IKMatrixData kMatrixData, IObjectBase task, ESupportedBoardType boardType, ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, bool IsPreparedForMultipleBussesOnCNAndIsSlave)
        {
            UInt32 result = 0, MaxFramePayload;
            double WCETAdjustmentFactor = Convert.ToDouble(busCfgData.Entities.ApplicationTask.Data.WCETAdjustmentFactor.GetValue(task), formatProvider);
            int CycleRepetition = Convert.ToInt32(busCfgData.Entities.ApplicationTask.Data.CycleRepetition.GetValue(task), formatProvider), BaseCycle = Convert.ToInt32(busCfgData.Entities.ApplicationTask.Data.BaseCycle.GetValue(task), formatProvider);
            IObjectBase KLPDU;
            UInt32 BaseCycleLPDU, CycleRepetitionLPDU, HILFramePayload;
            double maxHILtask = 0;
            // One slot per FlexRay cycle 0 to 63, kept separately for read and write time and
            // summed over all LPDUs of the task.
            double[] tfactor = new double[64], rfactor = new double[64];
            int signalInstancesCount = 0, allSignalInstancesCount = 0, framesNumber = 0, staticSE = 0;
            bool IsXCPFrame = false;
            // Collects the second-channel partners of common-TX-buffer LPDUs. When such a partner
            // comes up later in the loop with a sending direction it is skipped, so it is not
            // costed twice.
            List<IObjectBase> taskToEvaluate = new List<IObjectBase>();
            IBusCfgCommunicationTaskRelations CommTaskRelations = busCfgData.Entities.CommunicationTask.Relations;
            IBusCfgLPDURelations LPDURelations = busCfgData.Entities.LPDU.Relations;
            IBusCfgFrameRelations frameRelations = busCfgData.Entities.Frame.Relations;
            IKMatrixLPDURelations KLPDURelations = kMatrixData.Entities.LPDU.Relations;
            IKMatrixFrameRelations KframeRelations = kMatrixData.Entities.Frame.Relations;
            IKMatrixFrameMultiplexerRelations KFrameMultiplexerRelations = kMatrixData.Entities.FrameMultiplexer.Relations;
            IKMatrixSubFrameRelations KSubFrameRelations = kMatrixData.Entities.SubFrame.Relations;
            IDataAccessor<UInt32?> KLPDUPayloadLengthAccessor = kMatrixData.Entities.LPDU.Data.PayloadLength;
            IDataAccessor<int?> KLPDUBaseCycleAccessor = kMatrixData.Entities.LPDU.Data.BaseCycle;
            IDataAccessor<int?> KLPDUCycleRepetitionAccessor = kMatrixData.Entities.LPDU.Data.CycleRepetition;
            IDataAccessor<bool?> CommonTXBufferModeAccessor = busCfgData.Entities.LPDU.Data.CommonTXBufferMode;
            IDataAccessor<EFrameTriggeringType?> KFTTAccessor = kMatrixData.Entities.Frame.Data.FrameTriggeringType;
            IDataAccessor<EFrameTriggeringType?> KFTCh2TAccessor = kMatrixData.Entities.Frame.Data.FrameTriggeringTypeCh2;
            IDataAccessor<bool?> IsRXPayloadLengthManipulableAccessor = busCfgData.Entities.Frame.Data.IsRXPayloadLengthManipulable;
            // Declared outside the LPDU loop, so a value read for one LPDU carries over to later
            // LPDUs whose frame has none.
            bool IsRXPayloadLengthManipulable = false;
            EFrameVSTaskDirection FrameVSTaskDirection;
            IObjectBase containerOfHILFrames = null;

            // The controller type bounds the payload used for access time; an unknown type takes
            // the largest of the three controller limits.
            switch (CCType)
            {
                case ESupportedCCType.CC4300:
                case ESupportedCCType.CC4300OnCC7070:
                    MaxFramePayload = MFR4300Memory.MaxFramePayload;
                    break;
                case ESupportedCCType.CC4200:
                    MaxFramePayload = MFR4200Memory.MaxFramePayload;
                    break;
                case ESupportedCCType.CCE5:
                case ESupportedCCType.CCE5OnCC7070:
                    MaxFramePayload = ERayMemory.MaxFramePayload;
                    break;
                default:
                    MaxFramePayload = Math.Max(Math.Max(MFR4300Memory.MaxFramePayload, MFR4200Memory.MaxFramePayload), ERayMemory.MaxFramePayload);
                    break;
            }

            foreach (IObjectBase HILLPDU in CommTaskRelations.IsParentOfBusCfgLPDU.Children(task))
            {
                // Maps the configuration LPDU to its K-matrix LPDU, whose base cycle and
                // repetition place it in the 64-cycle table; First() throws if the mapping is
                // missing.
                KLPDU = LPDURelations.ECULPDURef.Children(HILLPDU).First();
                BaseCycleLPDU = Convert.ToUInt32(KLPDUBaseCycleAccessor.GetValue(KLPDU), formatProvider);
                CycleRepetitionLPDU = Convert.ToUInt32(KLPDUCycleRepetitionAccessor.GetValue(KLPDU), formatProvider);
                FrameVSTaskDirection = GetFrameVSTaskDirection(busCfgData, kMatrixData, task, HILLPDU);
                // For sending directions, a common-TX-buffer LPDU registers its second-channel
                // partner. An LPDU already registered this way is skipped entirely with continue,
                // before any of its times are computed.
                switch (FrameVSTaskDirection)
                {
                    case EFrameVSTaskDirection.TX:
                    case EFrameVSTaskDirection.TX_RX_EXTERNAL:
                    case EFrameVSTaskDirection.TX_RX_INTERNAL:
                    case EFrameVSTaskDirection.TX_RX_INTERNAL_EXTERNAL:
                        if (taskToEvaluate.Contains(HILLPDU))
                        {
                            continue;
                        }
                        // .Value throws InvalidOperationException when CommonTXBufferMode is unset
                        // for a sending LPDU.
                        if (CommonTXBufferModeAccessor.GetValue(HILLPDU).Value)
                        {
                            containerOfHILFrames = LPDURelations.RelatedHILLPDUOnTheSecondChannel.Children(HILLPDU).First();
                            if (!taskToEvaluate.Contains(containerOfHILFrames))
                            {
                                taskToEvaluate.Add(containerOfHILFrames);
                            }
                        }
                        break;
                }

                // The result is passed to the board's frame overhead functions as the XCPFrame
                // flag.
                IsXCPFrame = IsXCPFrameUsedForXCP(busCfgData, kMatrixData, task, HILLPDU);
                allSignalInstancesCount = 0;
                staticSE = 0;
                framesNumber = 0;
                // Counts signals per bus frame of the LPDU. Multiplexed instances are summed
                // across all subframes, but the RX count charges only the largest subframe, and
                // the TX count keeps only the non-multiplexed instances. Example: a frame with 10
                // signal instances and subframes of 3 and 4 adds 3 to staticSE and 3 + 4 = 7 to
                // allSignalInstancesCount.
                foreach (IObjectBase HILFrame in LPDURelations.IsParentOfBusCfgFrame.Children(HILLPDU))
                {
                    IObjectBase KFrameRef = frameRelations.ECUFrameRef.Children(HILFrame).First();
                    signalInstancesCount = 0;
                    int biggestSE = 0;
                    foreach (IObjectBase KFMux in KframeRelations.IsParentOfKMatrixFrameMultiplexer.Children(KFrameRef))
                    {
                        foreach (IObjectBase KSubFrame in KFrameMultiplexerRelations.IsParentOfKMatrixSubFrame.Children(KFMux))
                        {
                            int sefmux = KSubFrameRelations.IsParentOfKMatrixSignalInstance.Children(KSubFrame).Count();
                            signalInstancesCount += sefmux;
                            if (sefmux > biggestSE)
                            {
                                biggestSE = sefmux;
                            }
                        }
                    }
                    // Subtracting the count found under the subframes leaves the frame's
                    // non-multiplexed signal instances.
                    int frameStaticSE = KframeRelations.IsParentOfKMatrixSignalInstance.Children(KFrameRef).Count() - signalInstancesCount;
                    staticSE += frameStaticSE;
                    allSignalInstancesCount += frameStaticSE + biggestSE;
                    framesNumber++;
                }
                // A payload above the controller limit is clamped to it, so an oversize LPDU is
                // costed at the limit.
                HILFramePayload = Convert.ToUInt32(KLPDUPayloadLengthAccessor.GetValue(KLPDU), formatProvider);
                if (HILFramePayload > MaxFramePayload)
                {
                    HILFramePayload = MaxFramePayload;
                }
                // The triggering type comes from the first K-matrix frame of the LPDU; a Mixed
                // type is replaced by the channel-2 type.
                IObjectBase KAbsTask = KLPDURelations.IsParentOfKMatrixFrame.Children(KLPDU).First();
                EFrameTriggeringType RXFT = KFTTAccessor.GetValue(KAbsTask).Value;
                if (RXFT == EFrameTriggeringType.Mixed)
                {
                    RXFT = KFTCh2TAccessor.GetValue(KAbsTask).Value;
                }
                // The manipulable-payload flag is read from the first bus frame of the LPDU, and
                // only for directions that include receiving.
                IObjectBase LPduApp = LPDURelations.IsParentOfBusCfgFrame.Children(HILLPDU).First();

                switch (FrameVSTaskDirection)
                {
                    case EFrameVSTaskDirection.TX:
                    case EFrameVSTaskDirection.NOT_CONNECTED:

                        break;
                    default:
                        {
                            if (IsRXPayloadLengthManipulableAccessor.GetValue(LPduApp).HasValue)
                            {
                                IsRXPayloadLengthManipulable = (bool)IsRXPayloadLengthManipulableAccessor.GetValue(LPduApp);
                            }
                            break;
                        }
                }
                // Both per-LPDU times start at 0, so a NOT_CONNECTED LPDU adds nothing to the
                // cycle table.
                double RXXCPFactorUnpackHIL = 0, TXXCPFactorUnpackHIL = 0;
                // Each direction sums the matching parts: external reads pass internalFrame false,
                // internal reads pass true, and a mixed receive pays both. Writes use staticSE
                // while reads use allSignalInstancesCount, and the write time uses the same
                // triggering type RXFT.
                switch (FrameVSTaskDirection)
                {
                    case EFrameVSTaskDirection.RX_EXTERNAL:
                        {
                            RXXCPFactorUnpackHIL = RXXCPFactorUnpackHIL + GetCCRXAccessTime(HILFramePayload, allSignalInstancesCount, framesNumber, boardType, IOBoardType, CCType, RXFT, false, IsXCPFrame, IsRXPayloadLengthManipulable, IsPreparedForMultipleBussesOnCNAndIsSlave);

                            break;
                        }
                    case EFrameVSTaskDirection.RX_INTERNAL:
                        {
                            RXXCPFactorUnpackHIL = RXXCPFactorUnpackHIL + GetCCRXAccessTime(HILFramePayload, allSignalInstancesCount, framesNumber, boardType, IOBoardType, CCType, RXFT, true, IsXCPFrame, IsRXPayloadLengthManipulable, IsPreparedForMultipleBussesOnCNAndIsSlave);

                            break;
                        }
                    case EFrameVSTaskDirection.RX_INTERNAL_EXTERNAL:
                        {
                            RXXCPFactorUnpackHIL = RXXCPFactorUnpackHIL + GetCCRXAccessTime(HILFramePayload, allSignalInstancesCount, framesNumber, boardType, IOBoardType, CCType, RXFT, false, IsXCPFrame, IsRXPayloadLengthManipulable, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            RXXCPFactorUnpackHIL = RXXCPFactorUnpackHIL + GetCCRXAccessTime(HILFramePayload, allSignalInstancesCount, framesNumber, boardType, IOBoardType, CCType, RXFT, true, IsXCPFrame, IsRXPayloadLengthManipulable, IsPreparedForMultipleBussesOnCNAndIsSlave);

                            break;
                        }
                    case EFrameVSTaskDirection.TX:
                        {
                            TXXCPFactorUnpackHIL = TXXCPFactorUnpackHIL + GetCCTXAccessTime(HILFramePayload, staticSE, framesNumber, boardType, IOBoardType, CCType, RXFT, IsXCPFrame, IsPreparedForMultipleBussesOnCNAndIsSlave);

                            break;
                        }

                    case EFrameVSTaskDirection.TX_RX_EXTERNAL:
                        {
                            TXXCPFactorUnpackHIL = TXXCPFactorUnpackHIL + GetCCTXAccessTime(HILFramePayload, staticSE, framesNumber, boardType, IOBoardType, CCType, RXFT, IsXCPFrame, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            RXXCPFactorUnpackHIL = RXXCPFactorUnpackHIL + GetCCRXAccessTime(HILFramePayload, allSignalInstancesCount, framesNumber, boardType, IOBoardType, CCType, RXFT, false, IsXCPFrame, IsRXPayloadLengthManipulable, IsPreparedForMultipleBussesOnCNAndIsSlave);

                            break;
                        }
                    case EFrameVSTaskDirection.TX_RX_INTERNAL:
                        {
                            TXXCPFactorUnpackHIL = TXXCPFactorUnpackHIL + GetCCTXAccessTime(HILFramePayload, staticSE, framesNumber, boardType, IOBoardType, CCType, RXFT, IsXCPFrame, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            RXXCPFactorUnpackHIL = RXXCPFactorUnpackHIL + GetCCRXAccessTime(HILFramePayload, allSignalInstancesCount, framesNumber, boardType, IOBoardType, CCType, RXFT, true, IsXCPFrame, IsRXPayloadLengthManipulable, IsPreparedForMultipleBussesOnCNAndIsSlave);

                            break;
                        }

                    case EFrameVSTaskDirection.TX_RX_INTERNAL_EXTERNAL:
                        {
                            TXXCPFactorUnpackHIL = TXXCPFactorUnpackHIL + GetCCTXAccessTime(HILFramePayload, staticSE, framesNumber, boardType, IOBoardType, CCType, RXFT, IsXCPFrame, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            RXXCPFactorUnpackHIL = RXXCPFactorUnpackHIL + GetCCRXAccessTime(HILFramePayload, allSignalInstancesCount, framesNumber, boardType, IOBoardType, CCType, RXFT, false, IsXCPFrame, IsRXPayloadLengthManipulable, IsPreparedForMultipleBussesOnCNAndIsSlave);
                            RXXCPFactorUnpackHIL = RXXCPFactorUnpackHIL + GetCCRXAccessTime(HILFramePayload, allSignalInstancesCount, framesNumber, boardType, IOBoardType, CCType, RXFT, true, IsXCPFrame, IsRXPayloadLengthManipulable, IsPreparedForMultipleBussesOnCNAndIsSlave);

                            break;
                        }
                }

                // Adds this LPDU's times to every cycle whose distance from the base is a multiple
                // of the repetition: base 1 with repetition 4 hits cycles 1, 5, 9 and so on up to
                // 61. The int minus UInt32 subtraction is done in long, so a cycle below the base
                // matches only at an exact multiple. A repetition of 0 throws
                // DivideByZeroException.
                for (int i = 0; i < 64; i++)
                {
                    if (((i - BaseCycleLPDU) % CycleRepetitionLPDU) == 0)
                    {
                        rfactor[i] = rfactor[i] + RXXCPFactorUnpackHIL;
                        tfactor[i] = tfactor[i] + TXXCPFactorUnpackHIL;
                    }
                }
            }

            // The heaviest single cycle is the result when the task runs every cycle.
            maxHILtask = 0;
            for (int i = 0; i < 64; i++)
            {
                if ((rfactor[i] + tfactor[i]) > maxHILtask)
                {
                    maxHILtask = (rfactor[i] + tfactor[i]);
                }
            }

            // Convert.ToUInt32 throws OverflowException on a negative repetition.
            UInt32 actualCycleRepetition = Convert.ToUInt32(CycleRepetition, formatProvider);

            // For a task repeating every n cycles, 64 consecutive cycles from the task's base
            // cycle are cut into windows of n. Each window sums the TX time of its own cycles and
            // the RX time of the cycles n earlier, wrapping at 64, and the heaviest window
            // replaces the single-cycle maximum.
            if (actualCycleRepetition > 1)
            {
                int SOTFirstPosition = Convert.ToInt32(BaseCycle, formatProvider);
                maxHILtask = 0;
                UInt32 cycleRepetitionCounter = 0;
                double rfactorsum = 0;

                for (int cycle = SOTFirstPosition; cycle < (SOTFirstPosition + 64); cycle++)
                {
                    rfactorsum = rfactorsum + tfactor[cycle % 64];
                    if (cycle < actualCycleRepetition)
                    {
                        // For cycles below n the RX slot would fall before 0, so it wraps to the
                        // end: with n 4, cycle 1 reads rfactor[61].
                        rfactorsum = rfactorsum + rfactor[(64 + cycle) - (int)actualCycleRepetition];
                    }
                    else
                    {
                        // Otherwise the RX slot is n cycles earlier, modulo 64: with n 4, cycle 66
                        // reads rfactor[62].
                        rfactorsum = rfactorsum + rfactor[((int)(cycle - actualCycleRepetition)) % 64];
                    }
                    cycleRepetitionCounter++;
                    // The counter runs from 1 to n − 1 and then back to 0, closing a window every
                    // n cycles: with n 4 and base 1, windows end at cycles 4, 8 and so on up to
                    // 64.
                    cycleRepetitionCounter = cycleRepetitionCounter % actualCycleRepetition;
                    if (cycleRepetitionCounter == 0)
                    {
                        if (rfactorsum > maxHILtask)
                        {
                            maxHILtask = rfactorsum;
                        }
                        rfactorsum = 0;
                    }
                }
            }
            // The initial WCET is added before rounding; the factor is then applied and the result
            // rounded again, each Convert.ToUInt32 rounding to the nearest integer with ties to
            // even. Example: a maximum of 37.6, an initial WCET of 20 and a factor of 1.25 give
            // 58, then 72.5, which rounds to 72.
            result = Convert.ToUInt32(maxHILtask + InitialWCET(boardType), formatProvider);
            result = Convert.ToUInt32(result * WCETAdjustmentFactor, formatProvider);
            return result;
        }

        /// <summary>
        /// Sets the ground-state task offset to gdCycle minus the board's cycle-end free space
        /// scaled by gdMacrotick, when that fits and the node is not prepared for multiple buses;
        /// otherwise the offset is 0. Example: gdCycle 5000, a free space of 100 and gdMacrotick
        /// 1.5 give 5000 − 150 = 4850.
        /// </summary>
        internal static UInt32 GSTTaskInitialOffsetCalculation(double gdCycle, double gdMacrotick, ESupportedBoardType boardType, bool preparedForMultipleBusses)
        {
            UInt32 result;

            // This guard keeps the unsigned conversion from ever seeing a negative value.
            if (gdCycle >= FreeSpaceBeforeCycleEnd(boardType) * gdMacrotick)
            {
                if (!preparedForMultipleBusses)
                {
                    result = Convert.ToUInt32(gdCycle - (FreeSpaceBeforeCycleEnd(boardType) * gdMacrotick), formatProvider);
                }
                else
                {
                    result = 0;
                }
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Returns true only when the cluster of the task's ECU has a non-null XCP master node id
        /// and the first K-matrix frame of the LPDU has content type XCPRuntimeConfigured.
        /// GetFrameVSTaskDirection uses it to skip the membership comparison, and each First()
        /// lookup throws if its link is missing.
        /// </summary>
        private static bool IsLPDUXCPRuntimeConfiguredAndIsUsedForXCP(IBusCfgData busCfgData, IKMatrixData kMatrixData, IObjectBase task, IObjectBase HILLPDU)
        {
            bool result = false;
            IBusCfgLPDURelations LPDURelations = busCfgData.Entities.LPDU.Relations;
            IKMatrixLPDURelations KLPDURelations = kMatrixData.Entities.LPDU.Relations;
            IObjectBase KLPDU = LPDURelations.ECULPDURef.Children(HILLPDU).First();
            IBusCfgAbstractTaskRelations taskRelations = busCfgData.Entities.AbstractTask.Relations;
            IObjectBase taskECU = taskRelations.IsChildOfBusCfgECU.Children(task).First();
            IBusCfgECURelations ECURelations = busCfgData.Entities.ECU.Relations;
            IObjectBase cluster = ECURelations.IsChildOfBusCfgCluster.Children(taskECU).First();
            IDataAccessor<string> XCPMasterNodeIdAccessor = busCfgData.Entities.Cluster.Data.XCPMasterNodeId;
            IDataAccessor<EFrameContentType?> FrameContentTypeAccessor = kMatrixData.Entities.LPDU.Data.FrameContentType;

            if (XCPMasterNodeIdAccessor.GetValue(cluster) != null)
            {
                // .Value throws if the frame has no content type, but only after the master id
                // check has passed.
                if (FrameContentTypeAccessor.GetValue(KLPDURelations.IsParentOfKMatrixFrame.Children(KLPDU).First()).Value == EFrameContentType.XCPRuntimeConfigured)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Works like IsLPDUXCPRuntimeConfiguredAndIsUsedForXCP but also accepts content type XCP.
        /// ComTaskWCETEstimation passes the result to the access-time functions as the XCPFrame
        /// flag.
        /// </summary>
        private static bool IsXCPFrameUsedForXCP(IBusCfgData busCfgData, IKMatrixData kMatrixData, IObjectBase task, IObjectBase HILLPDU)
        {
            bool result = false;
            IBusCfgLPDURelations LPDURelations = busCfgData.Entities.LPDU.Relations;
            IKMatrixLPDURelations KLPDURelations = kMatrixData.Entities.LPDU.Relations;
            IObjectBase KLPDU = LPDURelations.ECULPDURef.Children(HILLPDU).First();
            IBusCfgAbstractTaskRelations taskRelations = busCfgData.Entities.AbstractTask.Relations;
            IObjectBase taskECU = taskRelations.IsChildOfBusCfgECU.Children(task).First();
            IBusCfgECURelations ECURelations = busCfgData.Entities.ECU.Relations;
            IObjectBase cluster = ECURelations.IsChildOfBusCfgCluster.Children(taskECU).First();
            IDataAccessor<string> XCPMasterNodeIdAccessor = busCfgData.Entities.Cluster.Data.XCPMasterNodeId;
            IDataAccessor<EFrameContentType?> FrameContentTypeAccessor = kMatrixData.Entities.LPDU.Data.FrameContentType;
            // The K-matrix frame is looked up before the master id check, so a missing frame
            // throws even when the cluster has no master id.
            IObjectBase KFrame = KLPDURelations.IsParentOfKMatrixFrame.Children(KLPDU).First();

            if (XCPMasterNodeIdAccessor.GetValue(cluster) != null)
            {
                EFrameContentType frameContentType = FrameContentTypeAccessor.GetValue(KFrame).Value;
                if ((frameContentType == EFrameContentType.XCPRuntimeConfigured) || (frameContentType == EFrameContentType.XCP))
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// This margin and FreeSpaceBeforeGST below are public, static and mutable, so a change by
        /// any caller affects every later reader in the process.
        /// </summary>
        public static int FreeSpaceBeforeDynamicPartEnd = 10;
        public static int FreeSpaceBeforeGST = 10;       
        /// <summary>
        /// The en-US culture is handed to every Convert call here and decides the number format
        /// whenever a converted value arrives as text. Static initialisation sets it before any
        /// method of the class can read it.
        /// </summary>
        private static IFormatProvider formatProvider = System.Globalization.CultureInfo.GetCultureInfo("en-US");
    }
}
