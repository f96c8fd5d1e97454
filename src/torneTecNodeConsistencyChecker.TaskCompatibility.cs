namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
    using torneTec.Common.Foundation.BasicDataStructureInterfaces;
    using TorneTec.Hbc.Data;
    using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
    using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;

    /// <summary>
    /// Contains the <see cref="torneTecNodeConsistencyChecker"/> class.
    /// This class contains the functions for the global consistency check of the ECUs, custom ECUs, HIL-Ports and HIL-Frames in a bus configuration cluster.
    /// </summary>
    internal partial class torneTecNodeConsistencyChecker : IdSPACENodeConsistencyChecker
    {
        /// <summary>
        /// Method checks, if all signal parameters within an <see cref="IObjectBase"/> are compatible with a <see cref="IObjectBase"/>.
        /// In this case, a FlexRay frame containing the signal instance could be simulated by the given communication Task.
        /// </summary>
        /// <param name="signalInstance">
        /// <see cref="IObjectBase"/> of the Signal Instance.
        /// </param>
        /// <param name="task">
        /// <see cref="IObjectBase"/> of the Communication Task.
        /// </param>
        /// <param name="HILPort">
        /// HIL Port of the simulted FlexRay frame.
        /// </param>
        /// <returns>
        /// Returns true, if all parameters are compatible, else it returns false.
        /// </returns>
        private bool AreSignalParametersWithTaskCompatible(IObjectBase signalInstance, IObjectBase task, IObjectBase HILPort)
        {
            IBusCfgSignalInstanceRelations busCfgSignalInstanceRelations = this.busCfgData.Entities.SignalInstance.Relations;
            IBusCfgFrameRelations busCfgFrameRelations = this.busCfgData.Entities.Frame.Relations;
            IKMatrixFrameData kMatrixFrameData = this.kMatrixData.Entities.Frame.Data;
            IBusCfgCommunicationTaskData busCfgCommunicationTaskData = this.busCfgData.Entities.CommunicationTask.Data;

            bool compatible = true;
            bool simulateECUFrame;
            bool taskOfFrameCanHandlePayload = false;
            // An in-port HIL port means the ECU frame is not simulated. Every other port kind
            // counts as simulating it. This flag only feeds the timing check.
            if (this.busCfgData.Entities.InPort.CanHandleEntity(HILPort))
            {
                simulateECUFrame = false;
            }
            else
            {
                simulateECUFrame = true;
            }

            // Ground-state tasks are never compatible, whatever the frame.
            if (this.busCfgData.Entities.GroundStateTask.CanHandleEntity(task))
            {
                compatible = false;
            }
            else
            {
                // Both First() calls throw if the signal instance has no bus-config frame, or if
                // that frame has no ECU frame reference. Only the first of each is used.
                IObjectBase ECUFrame = busCfgFrameRelations.ECUFrameRef.Children(busCfgSignalInstanceRelations.IsChildOfBusCfgFrame.Children(signalInstance).First()).First();
                EFrameTriggeringType frameTriggeringType = (EFrameTriggeringType)kMatrixFrameData.FrameTriggeringType.GetValue(ECUFrame);
                // For a combined-channel frame the channel-2 triggering type decides. Reading
                // Value throws when that type is unset.
                if (frameTriggeringType == EFrameTriggeringType.Combined_Channel)
                {
                    frameTriggeringType = kMatrixFrameData.FrameTriggeringTypeCh2.GetValue(ECUFrame).Value;
                }

                // These six triggering types mark a frame as payload-capable; every other type
                // counts as not. The frame overload holds the same list, and both must stay
                // identical or frame and signal checks disagree.
                switch (frameTriggeringType)
                {
                    case EFrameTriggeringType.STATIC:
                    case EFrameTriggeringType.Inhibited_In_SYNC_Frames:
                    case EFrameTriggeringType.Reserved_in_Wakeup_missing_NullFrame:
                    case EFrameTriggeringType.Transmit_Every_Cycle:
                    case EFrameTriggeringType.Transmit_Even_Cycle:
                    case EFrameTriggeringType.Not_Supported_OR_Inhibited:
                        taskOfFrameCanHandlePayload = true;
                        break;
                    default:
                        taskOfFrameCanHandlePayload = false;
                        break;
                }

                // An application task accepts only payload-capable frames, and then only if the
                // timing also fits.
                if (this.busCfgData.Entities.ApplicationTask.CanHandleEntity(task))
                {
                    if (taskOfFrameCanHandlePayload)
                    {
                        // The signal instance is passed so timing is judged for this signal; the
                        // frame overload passes null here instead.
                        compatible = this.AreTimingCompatible(task, signalInstance, ECUFrame, simulateECUFrame, taskOfFrameCanHandlePayload);
                    }
                    else
                    {
                        compatible = false;
                    }
                }
                else
                {
                    // FT, StaticDeliverTask and StaticFetchTask need a payload-capable frame, and
                    // every other communication task type needs one that is not. Timing is checked
                    // only once the kinds match.
                    if (busCfgCommunicationTaskData.TaskType.GetValue(task).Value == ECommunciationTaskType.FT ||
                        busCfgCommunicationTaskData.TaskType.GetValue(task).Value == ECommunciationTaskType.StaticDeliverTask ||
                        busCfgCommunicationTaskData.TaskType.GetValue(task).Value == ECommunciationTaskType.StaticFetchTask)
                    {
                        if (!taskOfFrameCanHandlePayload)
                        {
                            compatible = false;
                        }
                    }
                    else if (taskOfFrameCanHandlePayload)
                    {
                        compatible = false;
                    }

                    if (compatible)
                    {
                        compatible = this.AreTimingCompatible(task, signalInstance, ECUFrame, simulateECUFrame, taskOfFrameCanHandlePayload);
                    }
                }
            }

            return compatible;
        }
        
        /// <summary>
        /// Method checks, if all frame parameters within an <see cref="IObjectBase"/> are compatible with a <see cref="IObjectBase"/>.
        /// In this case, a FlexRay frame could be simulated by the given communication Task.
        /// </summary>
        /// <param name="frame">
        /// <see cref="IObjectBase"/> of the HIL FlexRay frame.
        /// </param>
        /// <param name="task">
        /// <see cref="IObjectBase"/> of the Communication Task.
        /// </param>
        /// <param name="HILPort">
        /// HIL Port of the simulted FlexRay frame.
        /// </param>
        /// <returns>
        /// Returns true, if all parameters are compatible, else it returns false.
        /// </returns>
        private bool AreFrameParametersWithTaskCompatible(IObjectBase frame, IObjectBase task, IObjectBase HILPort)
        {
            // Null for the ECU frame and the K-Matrix entities makes the full overload look the
            // frame up in the bus configuration and use the checker's own K-Matrix data.
            return this.AreFrameParametersWithTaskCompatible(frame, task, HILPort, null, null);
        }

        /// <summary>
        /// Method checks, if all frame parameters within an <see cref="IObjectBase"/> are compatible with a <see cref="IObjectBase"/>.
        /// In this case, a FlexRay frame could be simulated by the given communication Task.
        /// </summary>
        /// <param name="frame">
        /// <see cref="IObjectBase"/> of the HIL FlexRay frame.
        /// </param>
        /// <param name="task">
        /// <see cref="IObjectBase"/> of the Communication Task.
        /// </param>
        /// <param name="HILPort">
        /// HIL Port of the simulted FlexRay frame.
        /// </param>
        /// <param name="ECUFrame">
        /// <see cref="IObjectBase"/> of the ECU FlexRay frame.
        /// If set to null, the bus configuration data will be used to get the corresponding ECU FlexRay frame.
        /// </param>
        /// <param name="kMatrixEntitiesIfc">
        /// <see cref="IKMatrixEntities"/> of the "new" KMatrix.
        /// If set to null, the KMatrix data of the bus configuration will be used to get the data about the corresponding K-Matrix FlexRay frame.
        /// Otherwise, the data of the standard KMatrix will replace the data of the bus configuration, since this data is not up to date.
        /// </param>
        /// <returns>
        /// Returns true, if all parameters are compatible, else it returns false.
        /// </returns>
        private bool AreFrameParametersWithTaskCompatible(IObjectBase frame, IObjectBase task, IObjectBase HILPort, IObjectBase ECUFrame, IKMatrixEntities kMatrixEntitiesIfc)
        {
            IBusCfgFrameRelations busCfgFrameRelations = this.busCfgData.Entities.Frame.Relations;
            // A supplied K-Matrix replaces the checker's own only for frame data. Relations and
            // task data still come from the bus configuration.
            IKMatrixFrameData kMatrixFrameData = kMatrixEntitiesIfc != null ? kMatrixEntitiesIfc.Frame.Data : this.kMatrixData.Entities.Frame.Data;
            IBusCfgCommunicationTaskData busCfgCommunicationTaskData = this.busCfgData.Entities.CommunicationTask.Data;

            bool compatible = true;
            bool simulateECUFrame;
            bool taskOfFrameCanHandlePayload = false;
            if (ECUFrame == null)
            {
                // First() throws if the frame has no ECU frame reference.
                ECUFrame = busCfgFrameRelations.ECUFrameRef.Children(frame).First();
            }

            if (this.busCfgData.Entities.InPort.CanHandleEntity(HILPort))
            {
                simulateECUFrame = false;
            }
            else
            {
                simulateECUFrame = true;
            }

            if (this.busCfgData.Entities.GroundStateTask.CanHandleEntity(task))
            {
                compatible = false;
            }
            else
            {
                EFrameTriggeringType frameTriggeringType = (EFrameTriggeringType)kMatrixFrameData.FrameTriggeringType.GetValue(ECUFrame);
                if (frameTriggeringType == EFrameTriggeringType.Combined_Channel)
                {
                    frameTriggeringType = kMatrixFrameData.FrameTriggeringTypeCh2.GetValue(ECUFrame).Value;
                }

                // This classification mirrors AreSignalParametersWithTaskCompatible. Keep both
                // lists in step so frame and signal checks agree.
                switch (frameTriggeringType)
                {
                    case EFrameTriggeringType.STATIC:
                    case EFrameTriggeringType.Inhibited_In_SYNC_Frames:
                    case EFrameTriggeringType.Reserved_in_Wakeup_missing_NullFrame:
                    case EFrameTriggeringType.Transmit_Every_Cycle:
                    case EFrameTriggeringType.Transmit_Even_Cycle:
                    case EFrameTriggeringType.Not_Supported_OR_Inhibited:
                        taskOfFrameCanHandlePayload = true;
                        break;
                    default:
                        taskOfFrameCanHandlePayload = false;
                        break;
                }

                if (this.busCfgData.Entities.ApplicationTask.CanHandleEntity(task))
                {
                    if (!taskOfFrameCanHandlePayload)
                    {
                        compatible = false;
                    }
                    else
                    {
                        // A null signal instance makes the timing check judge the whole frame.
                        compatible = this.AreTimingCompatible(task, null, ECUFrame, simulateECUFrame, taskOfFrameCanHandlePayload);
                    }
                }
                else
                {
                    if (busCfgCommunicationTaskData.TaskType.GetValue(task).Value == ECommunciationTaskType.FT ||
                        busCfgCommunicationTaskData.TaskType.GetValue(task).Value == ECommunciationTaskType.StaticDeliverTask ||
                        busCfgCommunicationTaskData.TaskType.GetValue(task).Value == ECommunciationTaskType.StaticFetchTask)
                    {
                        if (!taskOfFrameCanHandlePayload)
                        {
                            compatible = false;
                        }
                    }
                    else if (taskOfFrameCanHandlePayload)
                    {
                        compatible = false;
                    }

                    if (compatible)
                    {
                        compatible = this.AreTimingCompatible(task, null, ECUFrame, simulateECUFrame, taskOfFrameCanHandlePayload);
                    }
                }
            }
            
            return compatible;
        }
        
        /// <summary>
        /// Method checks, if two <see cref="IObjectBase"/> objects are overlapped.
        /// </summary>
        /// <param name="Task1">
        /// First Communication Task object.
        /// </param>
        /// <param name="Task2">
        /// Second Communication Task object.
        /// </param>
        /// <returns>
        /// Returns true, if the second task is overlapping the first one, else it returns false.
        /// </returns>
        private bool AreTasksOverlapped(IObjectBase Task1, IObjectBase Task2)
        {
            IDataAccessor<string> elementIdAccessor = this.busCfgData.Entities.Element.Data.Id;
            IBusCfgAbstractTaskData taskData = this.busCfgData.Entities.AbstractTask.Data;
            IBusCfgApplicationTaskData appTaskData = this.busCfgData.Entities.ApplicationTask.Data;
            bool overlapped = false;

            //// cycle repetition of Task 1.
            int BC = Convert.ToInt32(taskData.CycleRepetition.GetValue(Task1), this.formatProvider);

            //// base cycle of Task 1.
            int CR = Convert.ToInt32(taskData.BaseCycle.GetValue(Task1), this.formatProvider);

            //// list containing all offsets of Task 1.
            IList<uint> listOffsetTask1 = new List<uint>();

            // Reading Value throws when a task has no WCET set.
            uint wcet = taskData.WCET.GetValue(Task1).Value;
            int BC2 = Convert.ToInt32(taskData.CycleRepetition.GetValue(Task2), this.formatProvider);
            int CR2 = Convert.ToInt32(taskData.BaseCycle.GetValue(Task2), this.formatProvider);
            IList<uint> listOffsetTask2 = new List<uint>();
            uint wcet2 = taskData.WCET.GetValue(Task2).Value;
            // Each task's offset list starts with its main offset. Application tasks then add
            // every entry of their offsets vector.
            listOffsetTask1.Add(Convert.ToUInt32(taskData.Offset.GetValue(Task1), this.formatProvider));
            if (this.busCfgData.Entities.ApplicationTask.CanHandleEntity(Task1))
            {
                foreach (uint item in appTaskData.OffsetsVector.GetValue(Task1))
                {
                    listOffsetTask1.Add(item);
                }
            }

            listOffsetTask2.Add(Convert.ToUInt32(taskData.Offset.GetValue(Task2), this.formatProvider));
            // Task 2 is recognised as an application task by id lookup, while Task 1 is recognised
            // by entity type.
            if (this.busCfgData.Entities.ApplicationTask.ContainsEntity(elementIdAccessor.GetValue(Task2)))
            {
                foreach (uint item in appTaskData.OffsetsVector.GetValue(Task2))
                {
                    listOffsetTask2.Add(item);
                }
            }

            // Offsets are compared only when the base-cycle difference, taken modulo the smaller
            // cycle repetition (Task 1's on a tie), is zero. Example: base cycles 1 and 5 with
            // repetitions 4 and 8 give |1-5| % 4 = 0, so offsets are compared. A base cycle of 6
            // instead of 5 gives 1, and the result is false. A cycle repetition of 0 makes the
            // modulo throw DivideByZeroException.
            int CRn;
            if (BC > BC2)
            {
                CRn = Math.Abs(CR - CR2) % BC2;
            }
            else
            {
                CRn = Math.Abs(CR - CR2) % BC;
            }

            if (CRn == 0)
            {
                // An earlier offset plus its own task's WCET that reaches the later offset counts
                // as overlap, touching included. Example: offsets 10 and 15 with a WCET of 5
                // overlap because 10 + 5 >= 15. Equal offsets always overlap. The flag is never
                // reset, so a single hit decides.
                foreach (uint item1 in listOffsetTask1)
                {
                    foreach (uint item2 in listOffsetTask2)
                    {
                        // Tasks with the same id skip this cross check, so a task compared with
                        // itself only gets the self-check below.
                        if (elementIdAccessor.GetValue(Task1).CompareTo(elementIdAccessor.GetValue(Task2)) != 0)
                        {
                            if (item1 < item2)
                            {
                                if (item1 + wcet >= item2)
                                {
                                    overlapped = true;
                                }
                            }
                            else
                            {
                                if (item2 + wcet2 >= item1)
                                {
                                    overlapped = true;
                                }
                            }
                        }
                    }
                }

                // Task 1's own offsets must also lie more than its WCET apart. Equal offsets are
                // skipped, so duplicates in its list never count. Task 2's offsets are not checked
                // against each other.
                foreach (uint item1 in listOffsetTask1)
                {
                    foreach (uint item2 in listOffsetTask1)
                    {
                        if (item1 != item2)
                        {
                            if (item1 < item2)
                            {
                                if (item1 + wcet >= item2)
                                {
                                    overlapped = true;
                                }
                            }
                            else
                            {
                                if (item2 + wcet >= item1)
                                {
                                    overlapped = true;
                                }
                            }
                        }
                    }
                }
            }

            return overlapped;
        }
        
        /// <summary>
        /// Checks the correctness of a signal value. In addition, generates an object of the value and returns it.
        /// </summary>
        /// <param name="value">
        /// String of the value, whose correctness shall be checked.
        /// </param>
        /// <param name="dataType">
        /// Data type of the signal. It is needed to determine, if the signal value is of right type.
        /// </param>
        /// <param name="codedBitLength">
        /// Length of the signal in bits, which is needed to determine, if the signal value fits into the codedSignalwidth.
        /// </param>
        /// <returns>
        /// Returns an object containing the value.
        /// </returns>
        private object CheckValueCorrectness(string value, EDataTypes dataType, uint codedBitLength)
        {
            bool valueCorrect;

            object trueValue = null;
            // Returns null whenever the text does not parse, the coded width does not suit the
            // type, the value does not fit the width, or the type is not handled. Otherwise it
            // returns the boxed value of the parsed type.
            switch (dataType)
            {
                case EDataTypes.ETypeSingle:
                    float floatValue;
                    // Single needs a coded width of exactly 32 bits, and Double below exactly 64.
                    valueCorrect = float.TryParse(value, System.Globalization.NumberStyles.Float, this.formatProvider, out floatValue);
                    if (codedBitLength != 32)
                    {
                        valueCorrect = false;
                    }

                    if (valueCorrect)
                    {
                        trueValue = floatValue;
                    }

                    break;
                case EDataTypes.ETypeDouble:
                    double doubleValue;
                    valueCorrect = double.TryParse(value, System.Globalization.NumberStyles.Float, this.formatProvider, out doubleValue);
                    if (codedBitLength != 64)
                    {
                        valueCorrect = false;
                    }

                    if (valueCorrect)
                    {
                        trueValue = doubleValue;
                    }

                    break;
                case EDataTypes.ETypeInt16:
                    short shortValue = 0;
                    // NumberStyles.Float lets integer text carry whitespace, a sign, an exponent
                    // or a zero fraction, so "1e2" parses as 100. A non-zero fraction such as
                    // "1.5" fails.
                    valueCorrect = short.TryParse(value, System.Globalization.NumberStyles.Float, this.formatProvider, out shortValue);
                    // The width is checked before the mask is built, because codedBitLength - 1 on
                    // a uint of 0 would wrap around.
                    if (codedBitLength > 16 || codedBitLength < 1)
                    {
                        valueCorrect = false;
                    }

                    if (valueCorrect)
                    {
                        // The signed mask covers the bits below the sign bit. A negative value
                        // fits when setting every bit above the mask leaves it unchanged, and a
                        // non-negative one fits when clearing them does. Example for 4 bits: the
                        // mask is 7, so -8 to 7 pass while -9 and 8 fail.
                        ushort bitmask = Convert.ToUInt16(Math.Pow(2, codedBitLength - 1) - 1, this.formatProvider);
                        if (shortValue < 0)
                        {
                            if (shortValue != Convert.ToDecimal(shortValue & bitmask | ~bitmask, this.formatProvider))
                            {
                                valueCorrect = false;
                            }
                        }
                        else
                        {
                            if (shortValue != Convert.ToDecimal(shortValue & bitmask, this.formatProvider))
                            {
                                valueCorrect = false;
                            }
                        }
                    }

                    if (valueCorrect)
                    {
                        trueValue = shortValue;
                    }

                    break;
                case EDataTypes.ETypeInt32:
                    int intValue = 0;
                    valueCorrect = int.TryParse(value, System.Globalization.NumberStyles.Float, this.formatProvider, out intValue);
                    if (codedBitLength > 32 || codedBitLength < 1)
                    {
                        valueCorrect = false;
                    }

                    if (valueCorrect)
                    {
                        uint bitmask = Convert.ToUInt32(Math.Pow(2, codedBitLength - 1) - 1, this.formatProvider);
                        if (intValue < 0)
                        {
                            if (intValue != Convert.ToDecimal(intValue & (int)bitmask | ~(int)bitmask, this.formatProvider))
                            {
                                valueCorrect = false;
                            }
                        }
                        else
                        {
                            if (intValue != Convert.ToDecimal(intValue & (int)bitmask, this.formatProvider))
                            {
                                valueCorrect = false;
                            }
                        }
                    }

                    if (valueCorrect)
                    {
                        trueValue = intValue;
                    }

                    break;
                case EDataTypes.ETypeInt64:
                    long longValue = 0;
                    valueCorrect = long.TryParse(value, System.Globalization.NumberStyles.Float, this.formatProvider, out longValue);
                    if (codedBitLength > 64 || codedBitLength < 1)
                    {
                        valueCorrect = false;
                    }

                    if (valueCorrect)
                    {
                        ulong bitmask = 0;
                        // The 64-bit mask is built bit by bit because a double cannot hold 2^63 -
                        // 1 exactly.
                        for (int i = 0; i < codedBitLength - 1; i++)
                        {
                            bitmask |= (((ulong)1) << i);
                        }

                        if (longValue < 0)
                        {
                            if (longValue != Convert.ToDecimal(longValue & (long)bitmask | ~(long)bitmask, this.formatProvider))
                            {
                                valueCorrect = false;
                            }
                        }
                        else
                        {
                            if (longValue != Convert.ToDecimal(longValue & (long)bitmask, this.formatProvider))
                            {
                                valueCorrect = false;
                            }
                        }
                    }

                    if (valueCorrect)
                    {
                        trueValue = longValue;
                    }

                    break;
                case EDataTypes.ETypeInt8:
                    sbyte sbyteValue = 0;
                    valueCorrect = sbyte.TryParse(value, System.Globalization.NumberStyles.Float, this.formatProvider, out sbyteValue);
                    if (codedBitLength > 8 || codedBitLength < 1)
                    {
                        valueCorrect = false;
                    }

                    if (valueCorrect)
                    {
                        byte bitmask = Convert.ToByte(Math.Pow(2, codedBitLength - 1) - 1, this.formatProvider);
                        if (sbyteValue < 0)
                        {
                            if (sbyteValue != Convert.ToDecimal(sbyteValue & (sbyte)bitmask | ~bitmask, this.formatProvider))
                            {
                                valueCorrect = false;
                            }
                        }
                        else
                        {
                            if (sbyteValue != Convert.ToDecimal(sbyteValue & (sbyte)bitmask, this.formatProvider))
                            {
                                valueCorrect = false;
                            }
                        }
                    }

                    if (valueCorrect)
                    {
                        trueValue = sbyteValue;
                    }

                    break;
                case EDataTypes.ETypeUInt16:
                    ushort ushortValue = 0;
                    valueCorrect = ushort.TryParse(value, System.Globalization.NumberStyles.Float, this.formatProvider, out ushortValue);
                    if (codedBitLength > 16 || codedBitLength < 1)
                    {
                        valueCorrect = false;
                    }

                    if (valueCorrect)
                    {
                        // The unsigned mask is 2^n - 1, and the value must have no bit above it.
                        // Example for 4 bits: 15 passes and 16 fails.
                        ushort bitmask = Convert.ToUInt16(Math.Pow(2, codedBitLength) - 1, this.formatProvider);
                        if (ushortValue != Convert.ToDecimal(ushortValue & bitmask, this.formatProvider))
                        {
                            valueCorrect = false;
                        }
                    }

                    if (valueCorrect)
                    {
                        trueValue = ushortValue;
                    }

                    break;
                case EDataTypes.ETypeUInt32:
                    uint uintValue = 0;
                    valueCorrect = uint.TryParse(value, System.Globalization.NumberStyles.Float, this.formatProvider, out uintValue);
                    if (codedBitLength > 32 || codedBitLength < 1)
                    {
                        valueCorrect = false;
                    }

                    if (valueCorrect)
                    {
                        uint bitmask = Convert.ToUInt32(Math.Pow(2, codedBitLength) - 1, this.formatProvider);
                        if (uintValue != Convert.ToDecimal(uintValue & bitmask, this.formatProvider))
                        {
                            valueCorrect = false;
                        }
                    }

                    if (valueCorrect)
                    {
                        trueValue = uintValue;
                    }

                    break;
                case EDataTypes.ETypeUInt64:
                    ulong ulongValue = 0;
                    valueCorrect = ulong.TryParse(value, System.Globalization.NumberStyles.Float, this.formatProvider, out ulongValue);
                    if (codedBitLength > 64 || codedBitLength < 1)
                    {
                        valueCorrect = false;
                    }

                    if (valueCorrect)
                    {
                        ulong bitmask = 0;
                        // Built bit by bit because a double cannot hold 2^64 - 1 exactly.
                        for (int i = 0; i < codedBitLength; i++)
                        {
                            bitmask |= (((ulong)1) << i);
                        }

                        if (ulongValue != Convert.ToDecimal(ulongValue & bitmask, this.formatProvider))
                        {
                            valueCorrect = false;
                        }
                    }

                    if (valueCorrect)
                    {
                        trueValue = ulongValue;
                    }

                    break;
                case EDataTypes.ETypeUInt8:
                    byte byteValue = 0;
                    valueCorrect = byte.TryParse(value, System.Globalization.NumberStyles.Float, this.formatProvider, out byteValue);
                    if (codedBitLength > 8 || codedBitLength < 1)
                    {
                        valueCorrect = false;
                    }

                    if (valueCorrect)
                    {
                        byte bitmask = Convert.ToByte(Math.Pow(2, codedBitLength) - 1, this.formatProvider);
                        if (byteValue != Convert.ToDecimal(byteValue & bitmask, this.formatProvider))
                        {
                            valueCorrect = false;
                        }
                    }

                    if (valueCorrect)
                    {
                        trueValue = byteValue;
                    }

                    break;
                case EDataTypes.U64:
                    ulong u64Value = 0;
                    valueCorrect = ulong.TryParse(value, System.Globalization.NumberStyles.Float, this.formatProvider, out u64Value);
                    if (codedBitLength > 64 || codedBitLength < 1)
                    {
                        valueCorrect = false;
                    }

                    if (valueCorrect)
                    {
                        ulong bitmask = 0;
                        for (int i = 0; i < codedBitLength; i++)
                        {
                            bitmask |= (((ulong)1) << i);
                        }

                        if (u64Value != Convert.ToDecimal(u64Value & bitmask, this.formatProvider))
                        {
                            valueCorrect = false;
                        }
                    }

                    if (valueCorrect)
                    {
                        trueValue = u64Value;
                    }

                    break;
                case EDataTypes.U32:
                    ulong u32Value = 0;
                    // U32 is handled exactly like U64: parsed as ulong, with widths up to 64 bits.
                    valueCorrect = ulong.TryParse(value, System.Globalization.NumberStyles.Float, this.formatProvider, out u32Value);
                    if (codedBitLength > 64 || codedBitLength < 1)
                    {
                        valueCorrect = false;
                    }

                    if (valueCorrect)
                    {
                        ulong bitmask = 0;
                        for (int i = 0; i < codedBitLength; i++)
                        {
                            bitmask |= (((ulong)1) << i);
                        }

                        if (u32Value != Convert.ToDecimal(u32Value & bitmask, this.formatProvider))
                        {
                            valueCorrect = false;
                        }
                    }

                    if (valueCorrect)
                    {
                        trueValue = u32Value;
                    }

                    break;
                // Unhandled data types always yield null.
                default:
                    valueCorrect = false;
                    trueValue = null;
                    break;
            }

            return trueValue;
        }
        
        /// <summary>
        /// This method gets the Description-Attribute of the given enum value.
        /// </summary>
        /// <param name="e">
        /// enum.
        /// </param>
        /// <returns>
        /// Returns a string, containing this description.
        /// </returns>
        private string EnumToString(object e)
        {
            // e must be a non-null value that names an enum member. A value without its own field,
            // such as an undefined number, makes GetField return null, and the next line then
            // throws.
            FieldInfo fi = e.GetType().GetField(e.ToString());
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            // Only the first Description attribute is used. Without one, the member name is
            // returned.
            if (attributes.Length > 0)
            {
                return attributes[0].Description;
            }
            else
            {
                return e.ToString();
            }
        }
        
        /// <summary>
        /// Method checks, if a Frame can be used with the given ECU or ECUPort and type of simulation. This is done, to avoid simulation of a Frame, that an ECU is already sending and the other way around.
        /// In this case it should not be possible to use the ECU or ECUPort.
        /// </summary>
        /// <param name="ECUFrame">
        /// The ECU Frame, which shall be checked to used.
        /// </param>
        /// <param name="ECU">
        /// The ECU, which is used on that point, where the ECU Frame is tried to use.
        /// </param>
        /// <param name="ECUPort">
        /// The ECUPort, which is used on that point, where the ECU Frame is tried to use.
        /// </param>
        /// <param name="ShallBeSimulated">
        /// It must be checked, if the ECU Frame is going to be simulated (true) or not (false).
        /// </param>
        /// <returns>
        /// Returns true it the ECU Frame can be used, else false.
        /// </returns>
        private bool CanFrameBeUsed(IObjectBase ECUFrame, IObjectBase ECU, IObjectBase ECUPort, bool ShallBeSimulated)
        {
            IBusCfgClusterData busCfgClusterData = this.busCfgData.Entities.Cluster.Data;
            IBusCfgFrameRelations busCfgFrameRelations = this.busCfgData.Entities.Frame.Relations;
            IKMatrixFrameData kMatrixFrameData = this.kMatrixData.Entities.Frame.Data;
            bool canBeUsed = false;
            bool ECUWillSendFrame = false;
            // The XCP master node id comes from the first cluster top node. First() throws when
            // there is none.
            object masterNodeID = busCfgClusterData.XCPMasterNodeId.GetValue(this.busCfgData.Entities.Cluster.TopNodes.First());

            EFrameContentType frameType = kMatrixFrameData.FrameContentType.GetValue(ECUFrame).Value;
            // Every content type except NULL_Frame and NotUsed_Invalid is usable outright. The
            // checks below concern only those two.
            if ((frameType != EFrameContentType.NULL_Frame) && (frameType != EFrameContentType.NotUsed_Invalid))
            {
                canBeUsed = true;
            }

            if (!canBeUsed)
            {
                // A configured XCP master node id alone marks the frame as sent by the ECU.
                if (masterNodeID != null)
                {
                    ECUWillSendFrame = true;
                }

                //// check, if ECU is sending same frame concurrently.
                if (ShallBeSimulated)
                {
                    if (ECUWillSendFrame)
                    {
                        uint isIn;
                        if (this.busCfgData.Entities.InPort.CanHandleEntity(ECUPort))
                        {
                            isIn = 0;
                        }
                        else
                        {
                            isIn = 1;
                        }

                        // With a master node, the frame can be used only at the ECU whose id
                        // equals that node id. Any other ECU gets false.
                        if (this.IdAccessor.GetValue(ECU).Equals(masterNodeID.ToString()))
                        {
                            // A frame unknown to the bus configuration is usable. A known one is
                            // usable only if it is not yet attached to a port of the kind opposite
                            // the given ECU port: an in-port checks out ports, and any other port
                            // checks in ports.
                            if (this.busCfgData.Entities.Frame.ContainsEntity(this.IdAccessor.GetValue(ECUFrame)))
                            {
                                if (isIn == 0)
                                {
                                    if (!busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(this.busCfgData.Entities.Frame.GetEntity(this.IdAccessor.GetValue(ECUFrame))).Any())
                                    {
                                        canBeUsed = true;
                                    }
                                }
                                else
                                {
                                    if (!busCfgFrameRelations.IsChildOfBusCfgInPort.Children(this.busCfgData.Entities.Frame.GetEntity(this.IdAccessor.GetValue(ECUFrame))).Any())
                                    {
                                        canBeUsed = true;
                                    }
                                }
                            }
                            else
                            {
                                canBeUsed = true;
                            }
                        }
                    }
                    else
                    {
                        // Without a master node, simulation allows only NULL_Frame, not
                        // NotUsed_Invalid.
                        if (frameType == EFrameContentType.NULL_Frame)
                        {
                            canBeUsed = true;
                        }
                    }
                }
                else
                {
                    // Unsimulated use likewise needs no master node and a NULL_Frame.
                    if (!ECUWillSendFrame && (frameType == EFrameContentType.NULL_Frame))
                    {
                        canBeUsed = true;
                    }
                }
            }

            return canBeUsed;
        }
    }
}
