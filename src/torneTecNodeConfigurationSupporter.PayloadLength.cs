/*
 * Reads a frame's payload length from the K-matrix data and derives the smallest and largest value
 * a signal can hold from its data type and coded bit width. GetPayloadLength follows a
 * bus-configuration relation from a frame to its K-matrix counterpart, then converts the stored
 * length with a fixed en-US culture. DeduceMinMaxValues returns both bounds as boxed objects
 * through out parameters.
 */
using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.ProjectManager.Interfaces;
using System;
using System.Globalization;
using System.Linq;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
  #region Class TorneTecNodeConfigurationSupporter

  partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
  {
    /// <summary>
    /// Fixed culture so numeric conversions do not depend on the machine's regional settings; the
    /// Convert calls in DeduceMinMaxValues use it.
    /// </summary>
    private static IFormatProvider formatProvider = CultureInfo.GetCultureInfo("en-US");

    private static uint GetPayloadLength(torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel.IBusCfgData busCfgData,
                                  torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel.IKMatrixData kMatrixData,
                                  IObjectBase HILFrame)
    {
      uint payloadLength;
      IFormatProvider provider = CultureInfo.GetCultureInfo("en-US");
      var fRelCfg = busCfgData.Entities.Frame.Relations;
      var fDataKM = kMatrixData.Entities.Frame.Data;
      // Follows the ECUFrameRef relation from HILFrame and takes its first child; LINQ First
      // throws InvalidOperationException when there are no children.
      var FrameKM = fRelCfg.ECUFrameRef.Children(HILFrame).First();
      // The stored PayloadLength value is turned into a uint with the en-US provider, so a
      // negative or non-numeric value makes Convert throw.
      payloadLength = Convert.ToUInt32(fDataKM.PayloadLength.GetValue(FrameKM), provider);
      return payloadLength;
    }

    /// <summary>
    /// Signed types get the two's-complement range -2^(n-1) to 2^(n-1)-1 for n coded bits, unsigned
    /// types 0 to 2^n-1. A width at or above the type's full size falls back to that type's own
    /// limits, and floating types ignore the width.
    /// </summary>
    static void DeduceMinMaxValues(EDataTypes dataType, uint codedBitLength, out object MinValue, out object MaxValue)
    {
      // Kept for any data type that no case matches, so such a type reports 0 for both bounds.
      MinValue = 0;
      MaxValue = 0;

      switch (dataType)
      {
        case EDataTypes.ETypeSingle:
          MaxValue = float.MaxValue;
          MinValue = float.MinValue;
          break;
        case EDataTypes.ETypeDouble:
          MaxValue = double.MaxValue;
          MinValue = double.MinValue;
          break;
        case EDataTypes.ETypeInt8:
          if (codedBitLength < 8)
          {
            // Example: codedBitLength 5 gives 2^4 = 16, so MaxValue is 15 and MinValue is -16.
            MaxValue = (Convert.ToSByte(Math.Pow(2, codedBitLength - 1), formatProvider)) - 1;
            MinValue = (Convert.ToSByte(Math.Pow(2, codedBitLength - 1), formatProvider)) * (-1);
          }
          else
          {
            MaxValue = (SByte)127;
            MinValue = (SByte)(-128);
          }
          break;
        case EDataTypes.ETypeInt16:
          if (codedBitLength < 16)
          {
            MaxValue = (Convert.ToInt16(Math.Pow(2, codedBitLength - 1), formatProvider)) - 1;
            MinValue = (Convert.ToInt16(Math.Pow(2, codedBitLength - 1), formatProvider)) * (-1);
          }
          else
          {
            // A width of 16 or more keeps the full Int16 range.
            MaxValue = (Int16)(32_767);
            MinValue = (Int16)(-32_768);
          }
          break;
        case EDataTypes.ETypeInt32:
          if (codedBitLength < 32)
          {
            MaxValue = (Convert.ToInt32(Math.Pow(2, codedBitLength - 1), formatProvider)) - 1;
            MinValue = (Convert.ToInt32(Math.Pow(2, codedBitLength - 1), formatProvider)) * (-1);
          }
          else
          {
            MaxValue = Int32.MaxValue;
            MinValue = Int32.MinValue;
          }
          break;
        case EDataTypes.ETypeInt64:
          if (codedBitLength < 64)
          {
            MaxValue = (Convert.ToInt64(Math.Pow(2, codedBitLength - 1), formatProvider)) - 1;
            MinValue = (Convert.ToInt64(Math.Pow(2, codedBitLength - 1), formatProvider)) * (-1);
          }
          else
          {
            MaxValue = Int64.MaxValue;
            MinValue = Int64.MinValue;
          }
          break;
        case EDataTypes.ETypeUInt8:
          if (codedBitLength < 8)
          {
            MaxValue = (Convert.ToByte(Math.Pow(2, codedBitLength), formatProvider)) - 1;
          }
          else
          {
            MaxValue = (Byte)255;
          }
          // Unsigned types start at zero whatever the width.
          MinValue = (Byte)0;
          break;
        case EDataTypes.ETypeUInt16:
          if (codedBitLength < 16)
          {
            // Example: codedBitLength 12 gives 2^12 = 4096, so MaxValue is 4095.
            MaxValue = (Convert.ToUInt16(Math.Pow(2, codedBitLength), formatProvider)) - 1;
          }
          else
          {
            MaxValue = (UInt16)65_535;
          }
          MinValue = (UInt16)0;
          break;
        case EDataTypes.ETypeUInt32:
          if (codedBitLength < 32)
          {
            MaxValue = (Convert.ToUInt32(Math.Pow(2, codedBitLength), formatProvider)) - 1;
          }
          else
          {
            MaxValue = UInt32.MaxValue;
          }
          MinValue = (UInt32)0;
          break;
        case EDataTypes.ETypeUInt64:
        // String and binary types share the UInt64 bounds rule.
        case EDataTypes.ETypeString:
        case EDataTypes.ETypeBinary:
          if (codedBitLength < 64)
          {
            MaxValue = (Convert.ToUInt64(Math.Pow(2, codedBitLength), formatProvider)) - 1;
          }
          else
          {
            MaxValue = UInt64.MaxValue;
          }
          MinValue = (UInt64)0;
          break;
      }
    }
  }

  #endregion
}
