/*
 * Fills in a coding object's missing physical minimum and maximum from its coded bounds. How it
 * does so depends on the coded-to-physical conversion type. For Factor, each bound becomes coded *
 * N1 + N0, then CastValue clamps and rounds it to the physical integer type. Linear and Identical
 * copy the coded bounds over unchanged. Every filled value is flagged as deduced, so
 * ClearDeducedPhysicalMinMaxValues can later remove exactly those values and leave entered ones
 * alone. HasPDUAnUpdateBit separately scans the PDU timings under a frame's first ECU frame
 * reference for a set update bit position.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
    using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
    using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
    using TorneTec.Hbc.Data;
    using System;
    using System.Globalization;
    using System.Linq;

    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
    {
        private void DeducePhysicalMinMaxValues(IObjectBase coding)
        {
            var codingData = kMatrixData.Entities.Coding.Data;

            // Deduction runs only when the usable flag compares equal to true and a conversion
            // type is present; otherwise the coding is left untouched.
            if (codingData.IsPhysicalDataTypeUsable.GetValue(coding) == true &&
                codingData.CodedToPhysConversionType.GetValue(coding).HasValue)
            {
                // There is no default case, so any conversion type other than Factor, Linear or
                // Identical deduces nothing.
                switch (codingData.CodedToPhysConversionType.GetValue(coding).Value)
                {
                    // In this branch factor holds the parsed N0 (the offset) and factor2 holds the
                    // parsed N1 (the slope).
                    case ECodedToPhysConversionType.Factor:
                        double factor, factor2;

                        // If either N0 or N1 is null or fails to parse with formatProvider,
                        // neither bound is deduced.
                        if (codingData.N0.GetValue(coding) != null &&
                            codingData.N1.GetValue(coding) != null &&
                            double.TryParse(codingData.N0.GetValue(coding), NumberStyles.Float, formatProvider, out factor) == true &&
                            double.TryParse(codingData.N1.GetValue(coding), NumberStyles.Float, formatProvider, out factor2) == true)
                        {
                            // An existing physical minimum is never overwritten. The coded minimum
                            // is turned into text and re-parsed, so it must format as a
                            // float-style number under formatProvider.
                            if (codingData.PhysicalMinValue.GetValue(coding) == null &&
                                codingData.CodedMinValue.GetValue(coding) != null &&
                                double.TryParse(codingData.CodedMinValue.GetValue(coding).ToString(), NumberStyles.Float, formatProvider, out double codedValue) == true)
                            {
                                // Example: coded 10, N1 0.5, N0 -3 gives 10 * 0.5 + -3 = 2.
                                double physicalValue = codedValue * factor2 + factor;
                                // The result is fitted to the physical data type's range before it
                                // is stored.
                                CastValue(codingData.PhysicalDataType.GetValue(coding).Value, ref physicalValue);

                                // The interval type is copied as is from the coded side; scaling
                                // does not change it.
                                codingData.PhysicalMinValueIntervalType.SetValue(coding, codingData.CodedMinValueIntervalType.GetValue(coding));
                                codingData.PhysicalMinValue.SetValue(coding, physicalValue);
                                // The flag marks this value for removal by
                                // ClearDeducedPhysicalMinMaxValues.
                                codingData.IsPhysicalMinValueDeduced.SetValue(coding, true);
                            }

                            // The maximum is handled independently of the minimum, so one bound
                            // may be deduced while the other is kept or skipped.
                            if (codingData.PhysicalMaxValue.GetValue(coding) == null &&
                                codingData.CodedMaxValue.GetValue(coding) != null && 
                                double.TryParse(codingData.CodedMaxValue.GetValue(coding).ToString(), NumberStyles.Float, formatProvider, out double codedValue2) == true)
                            {
                                double physicalValue2 = codedValue2 * factor2 + factor;
                                CastValue(codingData.PhysicalDataType.GetValue(coding).Value, ref physicalValue2);

                                codingData.PhysicalMaxValueIntervalType.SetValue(coding, codingData.CodedMaxValueIntervalType.GetValue(coding));
                                codingData.PhysicalMaxValue.SetValue(coding, physicalValue2);
                                codingData.IsPhysicalMaxValueDeduced.SetValue(coding, true);
                            }
                        }
                        break;

                    case ECodedToPhysConversionType.Linear:
                    case ECodedToPhysConversionType.Identical:
                        // No scaling is applied here; the coded bound is copied verbatim. The
                        // interval type and the value are copied separately, and either one alone
                        // sets the deduced flag.
                        if (codingData.PhysicalMinValue.GetValue(coding) == null)
                        {
                            // If only the interval type exists, the flag is still set, so a later
                            // clear resets the interval type and nulls the value.
                            if (codingData.CodedMinValueIntervalType.GetValue(coding).HasValue) 
                            {
                                codingData.IsPhysicalMinValueDeduced.SetValue(coding, true);
                                codingData.PhysicalMinValueIntervalType.SetValue(coding, codingData.CodedMinValueIntervalType.GetValue(coding));
                            }

                            if (codingData.CodedMinValue.GetValue(coding) != null)
                            {
                                codingData.IsPhysicalMinValueDeduced.SetValue(coding, true);
                                codingData.PhysicalMinValue.SetValue(coding, codingData.CodedMinValue.GetValue(coding));                                
                            }
                        }

                        // The same rules as for the minimum apply, using the coded maximum fields.
                        if (codingData.PhysicalMaxValue.GetValue(coding) == null)
                        {
                            if (codingData.CodedMaxValueIntervalType.GetValue(coding).HasValue)
                            {
                                codingData.IsPhysicalMaxValueDeduced.SetValue(coding, true);
                                codingData.PhysicalMaxValueIntervalType.SetValue(coding, codingData.CodedMaxValueIntervalType.GetValue(coding));
                            }

                            if (codingData.CodedMaxValue.GetValue(coding) != null) 
                            {
                                codingData.IsPhysicalMaxValueDeduced.SetValue(coding, true);
                                codingData.PhysicalMaxValue.SetValue(coding, codingData.CodedMaxValue.GetValue(coding));
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Clamps value to the bounds that DeduceMinMaxValues returns for each listed integer type.
        /// Values inside the bounds are rounded to a whole number. Values outside are replaced by
        /// the bound itself without further rounding. Types not listed pass through unchanged.
        /// </summary>
        internal static void CastValue(EDataTypes dataType, ref double value)
        {
            switch (dataType)
            {
                case EDataTypes.ETypeInt8:
                    // min and max are declared here and reused by the later cases, because out
                    // variables in a switch are scoped to the whole switch block.
                    DeduceMinMaxValues(EDataTypes.ETypeInt8, 8, out object min, out object max);
                    if (value < Convert.ToDouble(min))
                    {
                        value = Convert.ToDouble(min);
                    }
                    else if (value > Convert.ToDouble(max))
                    {
                        value = Convert.ToDouble(max);
                    }
                    else
                    {
                        // Math.Round defaults to rounding midpoints to even, so 2.5 becomes 2 and
                        // 3.5 becomes 4. The rounded value is then converted and stored back as a
                        // double.
                        value = Convert.ToSByte(Math.Round(value));
                    }
                    break;

                case EDataTypes.ETypeInt16:
                    DeduceMinMaxValues(EDataTypes.ETypeInt16, 16, out min, out max);
                    if (value < Convert.ToDouble(min))
                    {
                        value = Convert.ToDouble(min);
                    }
                    else if (value > Convert.ToDouble(max))
                    {
                        value = Convert.ToDouble(max);
                    }
                    else
                    {
                        // The value was already checked against the bounds above, so this
                        // conversion receives an in-range rounded value.
                        value = Convert.ToInt16(Math.Round(value));
                    }
                    break;

                case EDataTypes.ETypeInt32:
                    DeduceMinMaxValues(EDataTypes.ETypeInt32, 32, out min, out max);
                    if (value < Convert.ToDouble(min))
                    {
                        value = Convert.ToDouble(min);
                    }
                    else if (value > Convert.ToDouble(max))
                    {
                        value = Convert.ToDouble(max);
                    }
                    else
                    {
                        value = Convert.ToInt32(Math.Round(value));
                    }
                    break;

                case EDataTypes.ETypeUInt8:
                    DeduceMinMaxValues(EDataTypes.ETypeUInt8, 8, out min, out max);
                    if (value < Convert.ToDouble(min))
                    {
                        value = Convert.ToDouble(min);
                    }
                    else if (value > Convert.ToDouble(max))
                    {
                        value = Convert.ToDouble(max);
                    }
                    else
                    {
                        // The unsigned cases follow the same clamp-then-round pattern, with bounds
                        // from the unsigned type and bit width passed in.
                        value = Convert.ToByte(Math.Round(value));
                    }
                    break;

                case EDataTypes.ETypeUInt16:
                    DeduceMinMaxValues(EDataTypes.ETypeUInt16, 16, out min, out max);
                    if (value < Convert.ToDouble(min))
                    {
                        value = Convert.ToDouble(min);
                    }
                    else if (value > Convert.ToDouble(max))
                    {
                        value = Convert.ToDouble(max);
                    }
                    else
                    {
                        value = Convert.ToUInt16(Math.Round(value));
                    }
                    break;

                case EDataTypes.ETypeUInt32:
                    DeduceMinMaxValues(EDataTypes.ETypeUInt32, 32, out min, out max);
                    if (value < Convert.ToDouble(min))
                    {
                        value = Convert.ToDouble(min);
                    }
                    else if (value > Convert.ToDouble(max))
                    {
                        value = Convert.ToDouble(max);
                    }
                    else
                    {
                        value = Convert.ToUInt32(Math.Round(value));
                    }
                    break;

                // Floating-point and other non-listed types keep their exact value.
                default:
                    break;
            }

        }

        /// <summary>
        /// Nulls a physical bound and its interval type only when that side is flagged as deduced,
        /// then clears the flag. Values that were not deduced survive.
        /// </summary>
        private void ClearDeducedPhysicalMinMaxValues(IObjectBase coding)
        {
            var codingData = kMatrixData.Entities.Coding.Data;

            // Minimum and maximum are checked separately, matching how DeduceMinMaxValues sets
            // their flags.
            if (codingData.IsPhysicalMinValueDeduced.GetValue(coding) == true)
            {
                codingData.PhysicalMinValue.SetValue(coding, null);
                codingData.PhysicalMinValueIntervalType.SetValue(coding, null);
                codingData.IsPhysicalMinValueDeduced.SetValue(coding, false);
            }

            if (codingData.IsPhysicalMaxValueDeduced.GetValue(coding) == true)
            {
                codingData.PhysicalMaxValue.SetValue(coding, null);
                codingData.PhysicalMaxValueIntervalType.SetValue(coding, null);
                codingData.IsPhysicalMaxValueDeduced.SetValue(coding, false);
            }
        }

        /// <summary>
        /// Returns true as soon as any PDU timing child under the frame's first ECU frame reference
        /// has an update bit position of zero or more. If there are no children, or none has a
        /// position, it returns false.
        /// </summary>
        private bool HasPDUAnUpdateBit(IObjectBase HILFrame)
        {
            Boolean hasUpdateBit = false;
            IKMatrixFrameRelations frameRelations = kMatrixData.Entities.Frame.Relations;
            IBusCfgFrameRelations busCfgFrameRelations = busCfgData.Entities.Frame.Relations;

            var KMatrixAbsolutelyScheduledTiming = kMatrixData.Entities.AbsolutelyScheduledTiming.Data;
            // Only the first ECU frame reference is examined. Enumerable.First throws
            // InvalidOperationException if the frame has none.
            IObjectBase firstECUFrameRef = busCfgFrameRelations.ECUFrameRef.Children(HILFrame).First();
            foreach (var childPDU in frameRelations.IsParentOfKMatrixAbsolutelyScheduledTiming.Children(firstECUFrameRef))
            {
                // -1 stands for no update bit, so a null position never counts as one.
                int tempPosition = -1;
                if (KMatrixAbsolutelyScheduledTiming.PDUUpdateBitPosition.GetValue(childPDU) != null)
                {
                    tempPosition = KMatrixAbsolutelyScheduledTiming.PDUUpdateBitPosition.GetValue(childPDU).Value;
                }

                // A position of 0 counts as a real bit, which is why the test is greater than -1
                // and not greater than 0.
                if (tempPosition > -1)
                {
                    hasUpdateBit = true;
                    // The scan stops at the first PDU found with an update bit, since one is
                    // enough.
                    break;
                }
            }
            return hasUpdateBit;
        }
    }
}
