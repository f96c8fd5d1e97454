/*
 * Checks a text value against the data type and bit length configured for a signal, and returns
 * the parsed value boxed as the matching numeric type, or null when it doesn't fit.
 * CheckValueCorrectness walks from the given element through bus configuration and matrix
 * relations to the signal's coding entry. It picks either the coded or the physical data type from
 * that entry and hands off to one private parser per type. Every parser reads the text with
 * NumberStyles.Float under the fixed en-US culture, so '.' is the decimal separator whatever the
 * machine culture is. Each parser then applies a bit-width range check.
 */
using System;
using System.Linq;
using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using System.Globalization;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager.ParameterAccessLib
{
    public class ValueChecker
    {

        /// <summary>
        /// Matches the float.TryParse and double.TryParse overloads that take a style and a format
        /// provider, so ParseToFloat and ParseToDouble receive their parser as an argument.
        /// </summary>
        private delegate bool TryParseDelegate<T>(string s, NumberStyles style, IFormatProvider provider, out T value);

        /// <summary>
        /// Checks if the input value has a legal format and can be converted.
        /// In case of a successful value conversion the parsed value will be returned else null.
        /// </summary>
        public static object CheckValueCorrectness(IFlexRayConfigurationManager flexRayConfigManager, IObjectBase element, string value, torneTec.FlexRayMM.FlexRayDataModel.Interfaces.EDataTypeTypes dataTypeType)
        {
            //because we need the physical/coded value we have to get the IElementRef
            var esig_rels = flexRayConfigManager.GetBusCfgData().Entities.Signal.Relations;
            // Relations from both data sets are needed: the bus configuration ones lead from a
            // port or signal to the referenced signal, and the matrix ones lead from that signal
            // to its coding entry.
            var sii_rels = flexRayConfigManager.GetBusCfgData().Entities.SignalInstance.Relations;
            var signal_rels = flexRayConfigManager.GetKMatrixData().Entities.Signal.Relations;
            var cfg_port = flexRayConfigManager.GetBusCfgData().Entities.AbstractPort;

            // These coding columns are read below for the single coding entry that is found; only
            // the coded data type is paired with a bit length.
            var codedDataType = flexRayConfigManager.GetKMatrixData().Entities.Coding.Data.CodedDataType;
            var codedBitLength = flexRayConfigManager.GetKMatrixData().Entities.Coding.Data.CodedBitLength;
            var phyDataType = flexRayConfigManager.GetKMatrixData().Entities.Coding.Data.PhysicalDataType;

            // The lookup starts from element itself unless it is a port, in which case the port is
            // replaced by the entity reached from its first signal instance through
            // IsChildOfBusCfgSignal.
            IObjectBase tmp_element = element;
            if (cfg_port.CanHandleEntity(element))
            {
                // Only the first instance returned is used, so a port with several instances is
                // checked against that one's signal.
                var busSignalInstance = cfg_port.Relations.IsParentOfBusCfgSignalInstance.Children(tmp_element).First();
                tmp_element = sii_rels.IsChildOfBusCfgSignal.Children(busSignalInstance).First();
            }
            // Each step takes the first related entity, and LINQ First throws
            // InvalidOperationException when there is none, so an element without a signal
            // reference or coding entry fails here instead of returning null.
            var esigRef = esig_rels.ECUSignalRef.Children(tmp_element).First();
            var matrixCoding = signal_rels.IsParentOfKMatrixCoding.Children(esigRef).First();

            //get physical and/or coded value related
            var tmp_codedDataType = codedDataType.GetValue(matrixCoding);
            var tmp_codedBitLength = codedBitLength.GetValue(matrixCoding);
            var tmp_physicalDataType = phyDataType.GetValue(matrixCoding);

            EDataTypes dataType;
            uint? bitLength;
            // Coded checks use the stored coded bit length; physical checks pass null, so each
            // parser falls back to the full width of its type (for example 16 for Int16) and
            // accepts that type's whole range.
            if (dataTypeType == EDataTypeTypes.Coded)
            {
                dataType = (EDataTypes)tmp_codedDataType;
                // A stored length outside 1 to the type's width makes the chosen parser return
                // null rather than throw, e.g. a coded UInt8 with length 12.
                bitLength = Convert.ToUInt32(tmp_codedBitLength);
            }
            else
            {
                dataType = (EDataTypes)tmp_physicalDataType;
                bitLength = null;   
            }
            
            //check Datatype
            switch (dataType)
            {
                // Floating-point types need the length to equal the type's width exactly: a coded
                // single with length 32 passes and any other length gives null, while physical
                // values default to 32 and always pass this test.
                case EDataTypes.ETypeSingle:
                    return ParseToFloat(value, bitLength ?? 32, float.TryParse, 32);
                case EDataTypes.ETypeDouble:
                    return ParseToDouble(value, bitLength ?? 64, double.TryParse, 64);
                case EDataTypes.ETypeInt16:
                    return ParseToInt16(value, bitLength ?? 16);
                case EDataTypes.ETypeInt32:
                    return ParseToInt32(value, bitLength ?? 32);
                case EDataTypes.ETypeInt64:
                    return ParseToInt64(value, bitLength ?? 64);
                case EDataTypes.ETypeInt8:
                    return ParseToInt8(value, bitLength ?? 8);
                case EDataTypes.ETypeUInt16:
                    return ParseToUInt16(value, bitLength ?? 16);
                case EDataTypes.ETypeUInt32:
                    return ParseToUInt32(value, bitLength ?? 32);
                case EDataTypes.ETypeUInt8:
                    return ParseToUInt8(value, bitLength ?? 8);
                // BIT and PACKED_BIT share the unsigned 64-bit path, so their value must be a
                // non-negative whole number within the coded length, e.g. length 1 allows only 0
                // and 1.
                case EDataTypes.ETypeUInt64:
                case EDataTypes.BIT:
                case EDataTypes.PACKED_BIT:
                    return ParseToUInt64(value, bitLength ?? 64);
                // Data types without a case here are reported as invalid by returning null, the
                // same as a failed parse.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Accepts the value when it parses as a ulong and has no set bits at or above
        /// codedBitLength. The loop sets bits 0 to n-1, which gives all ones for n = 64 without
        /// shifting by 64. Example: n = 4 gives mask 15, so 9 passes and 20 fails because 20 &amp;
        /// 15 = 4.
        /// </summary>
        private static object ParseToUInt64(string value, uint codedBitLength)
        {
            ulong result;
            // NumberStyles.Float also allows surrounding white space, a sign, a decimal point and
            // an exponent, so '1e3' or '5.0' parse as whole numbers while '5.5' or '1,000' fail;
            // because the length bounds are tested first, a bad length rejects before any parsing.
            if (codedBitLength <= 64 && codedBitLength >= 1 && ulong.TryParse(value, NumberStyles.Float, CultureInfo.GetCultureInfo("en-US"), out result))
            {
                ulong bitlengthMax = 0;
                for (int i = 0; i < codedBitLength; i++)
                {
                    bitlengthMax |= (ulong)1 << i;
                }

                // Both sides go through decimal only so they can be compared; equality means
                // masking removed nothing.
                var valueDecimal = Convert.ToDecimal(result, CultureInfo.GetCultureInfo("en-US"));

                if (valueDecimal == Convert.ToDecimal(result & bitlengthMax, CultureInfo.GetCultureInfo("en-US")))
                {
                    return result;
                }
            }
            return null;
        }

        //Checks if the value is contained by <0;2^BitLength-1>
        private static object ParseToUInt8(string value, uint codedBitLength)
        {
            byte result;
            if (codedBitLength <= 8 && codedBitLength >= 1 && byte.TryParse(value, NumberStyles.Float, CultureInfo.GetCultureInfo("en-US"), out result))
            {
                // For n bits the limit is 2^n - 1: n = 3 gives 7, so 5 passes and 9 fails because
                // 9 & 7 = 1, and n = 8 gives 255, which is byte's full range.
                byte codedBitLengthMax = Convert.ToByte(Math.Pow(2, codedBitLength) - 1, CultureInfo.GetCultureInfo("en-US"));

                if (Convert.ToDecimal(result, CultureInfo.GetCultureInfo("en-US")) ==
                    Convert.ToDecimal(result & codedBitLengthMax, CultureInfo.GetCultureInfo("en-US")))
                {
                    return result;
                }
            }
            return null;
        }

        //Checks if the value is contained by <0;2^BitLength-1>
        private static object ParseToUInt32(string value, uint codedBitLength)
        {
            uint result;
            if (codedBitLength <= 32 && codedBitLength >= 1 && uint.TryParse(value, NumberStyles.Float, CultureInfo.GetCultureInfo("en-US"), out result))
            {
                // The Math.Pow result converts exactly for every allowed n, up to n = 32 where the
                // limit is uint.MaxValue.
                uint codedBitLengthMax = Convert.ToUInt32(Math.Pow(2, codedBitLength) - 1, CultureInfo.GetCultureInfo("en-US"));
                if (Convert.ToDecimal(result, CultureInfo.GetCultureInfo("en-US")) ==
                    Convert.ToDecimal(result & codedBitLengthMax, CultureInfo.GetCultureInfo("en-US")))
                {
                    return result;
                }
            }
            return null;
        }

        //Checks if the value is contained by <0;2^BitLength-1>
        private static object ParseToUInt16(string value, uint codedBitLength)
        {
            ushort result;
            if (codedBitLength <= 16 && codedBitLength >= 1 && ushort.TryParse(value, NumberStyles.Float, CultureInfo.GetCultureInfo("en-US"), out result))
            {
                // Same mask test as the 8- and 32-bit versions, e.g. n = 12 allows 0 to 4095.
                ushort codedBitLengthMax = Convert.ToUInt16(Math.Pow(2, codedBitLength) - 1, CultureInfo.GetCultureInfo("en-US"));
                if (Convert.ToDecimal(result, CultureInfo.GetCultureInfo("en-US")) ==
                    Convert.ToDecimal(result & codedBitLengthMax, CultureInfo.GetCultureInfo("en-US")))
                {
                    return result;
                }
            }
            return null;
        }

        //Checks if the value is contained by <-2^(BitLength-1);2^(BitLength-1)-1>
        private static object ParseToInt8(string value, uint codedBitLength)
        {
            if (codedBitLength <= 8 && codedBitLength >= 1)
            {
                sbyte result = 0;
                if (sbyte.TryParse(value, NumberStyles.Float, CultureInfo.GetCultureInfo("en-US"), out result))
                {
                    // The mask keeps the n - 1 magnitude bits: n = 4 gives 7, so the accepted
                    // range is -8 to 7, and n = 1 gives 0, which leaves only -1 and 0.
                    byte codedBitLengthMax = Convert.ToByte(Math.Pow(2, (codedBitLength - 1)) - 1, CultureInfo.GetCultureInfo("en-US"));
                    // For negatives, result & mask keeps the low bits and | ~mask sets every
                    // higher bit, which gives back result only if all those higher bits were
                    // already 1. With n = 4, -5 maps back to -5 and passes, while -9 becomes -1
                    // and fails. Operands are promoted to int, so ~mask is -(mask + 1).
                    // Non-negative values pass only if they fit in the magnitude bits, e.g. 8
                    // masks to 0 and fails.
                    if (result < 0)
                    {
                        if (Convert.ToDecimal(result, CultureInfo.GetCultureInfo("en-US")) ==
                             Convert.ToDecimal(result & codedBitLengthMax | ~codedBitLengthMax, CultureInfo.GetCultureInfo("en-US")))
                        {
                            return result;
                        }
                    }
                    else if (Convert.ToDecimal(result, CultureInfo.GetCultureInfo("en-US")) ==
                        Convert.ToDecimal(result & codedBitLengthMax, CultureInfo.GetCultureInfo("en-US")))
                    {
                        return result;
                    }
                }
            }
            return null;
        }

        //Checks if the value is contained by <-2^(BitLength-1);2^(BitLength-1)-1>
        private static object ParseToInt64(string value, uint codedBitLength)
        {
            if (codedBitLength <= 64 && codedBitLength >= 1)
            {
                long result = 0;
                if (long.TryParse(value, NumberStyles.Float, CultureInfo.GetCultureInfo("en-US"), out result))
                {
                    ulong codedBitLengthMax = 0;
                    // Builds 2^(n-1) - 1 one bit at a time; codedBitLength - 1 cannot wrap because
                    // n >= 1 is checked above, and n = 64 gives long.MaxValue, so every long
                    // passes.
                    for (int i = 0; i < (codedBitLength - 1); i++)
                    {
                        codedBitLengthMax |= (ulong)1 << i;
                    }

                    // Same sign-extension test as ParseToInt8, done in long arithmetic on the cast
                    // mask.
                    if (result < 0)
                    {
                        if (Convert.ToDecimal(result, CultureInfo.GetCultureInfo("en-US")) ==
                             Convert.ToDecimal(result & (long)codedBitLengthMax | ~(long)codedBitLengthMax, CultureInfo.GetCultureInfo("en-US")))
                        {
                            return result;
                        }
                    }
                    else if (Convert.ToDecimal(result, CultureInfo.GetCultureInfo("en-US")) ==
                        Convert.ToDecimal(result & (long)codedBitLengthMax, CultureInfo.GetCultureInfo("en-US")))
                    {
                        return result;
                    }
                }
            }
            return null;
        }

        //Checks if the value is contained by <-2^(BitLength-1);2^(BitLength-1)-1>
        private static object ParseToInt32(string value, uint codedBitLength)
        {
            if (codedBitLength <= 32 && codedBitLength >= 1)
            {
                int result = 0;
                if (int.TryParse(value, NumberStyles.Float, CultureInfo.GetCultureInfo("en-US"), out result))
                {
                    // The limit 2^(n-1) - 1 fits uint for every allowed n and casts to int
                    // unchanged, e.g. n = 32 gives int.MaxValue.
                    uint codedBitLengthMax = Convert.ToUInt32(Math.Pow(2, codedBitLength - 1) - 1, CultureInfo.GetCultureInfo("en-US"));
                    if (result < 0)
                    {
                        if (Convert.ToDecimal(result, CultureInfo.GetCultureInfo("en-US")) ==
                             Convert.ToDecimal(result & (int)codedBitLengthMax | ~(int)codedBitLengthMax, CultureInfo.GetCultureInfo("en-US")))
                        {
                            return result;
                        }
                    }
                    else if (Convert.ToDecimal(result, CultureInfo.GetCultureInfo("en-US")) ==
                        Convert.ToDecimal(result & (int)codedBitLengthMax, CultureInfo.GetCultureInfo("en-US")))
                    {
                        return result;
                    }
                }
            }
            return null;
        }

        //Checks if the value is contained by <-2^(BitLength-1);2^(BitLength-1)-1>
        private static object ParseToInt16(string value, uint codedBitLength)
        {
            short result;
            if (codedBitLength <= 16 && codedBitLength >= 1 && short.TryParse(value, NumberStyles.Float, CultureInfo.GetCultureInfo("en-US"), out result))
            {
                // Mixed short and ushort operands are promoted to int, so ~codedBitLengthMax is
                // -(mask + 1) and the test works as in ParseToInt8, e.g. n = 10 allows -512 to
                // 511.
                ushort codedBitLengthMax = Convert.ToUInt16(Math.Pow(2, (codedBitLength - 1)) - 1, CultureInfo.GetCultureInfo("en-US"));
                if (result < 0)
                {
                    if (Convert.ToDecimal(result, CultureInfo.GetCultureInfo("en-US")) ==
                         Convert.ToDecimal(result & (short)codedBitLengthMax | ~codedBitLengthMax, CultureInfo.GetCultureInfo("en-US")))
                    {
                        return result;
                    }
                }
                else if (Convert.ToDecimal(result, CultureInfo.GetCultureInfo("en-US")) ==
                    Convert.ToDecimal(result & (short)codedBitLengthMax, CultureInfo.GetCultureInfo("en-US")))
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Parses with the passed parser, rejects any length other than correctBitLength, and
        /// refuses a parse that yields infinity or NaN.
        /// </summary>
        private static object ParseToFloat(string value, uint codedBitLength, TryParseDelegate<float> tryParse, int correctBitLength)
        {
            float result;
            if (codedBitLength == correctBitLength && tryParse(value,
                NumberStyles.Float, CultureInfo.GetCultureInfo("en-US"), out result) && !float.IsInfinity(result) && !float.IsNaN(result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Works the same way as ParseToFloat but for double, e.g. a coded double with length 32
        /// returns null even when the text parses.
        /// </summary>
        private static object ParseToDouble(string value, uint codedBitLength, TryParseDelegate<double> tryParse, int correctBitLength)
        {
            double result;
            if (codedBitLength == correctBitLength && tryParse(value,
                NumberStyles.Float, CultureInfo.GetCultureInfo("en-US"), out result) && !double.IsInfinity(result) && !double.IsNaN(result))
            {
                return result;
            }
            return null;
        }
    }
}
