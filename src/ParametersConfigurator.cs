using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using TorneTec.Hbc.Data;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
  /// <summary>
  /// Static helpers that derive HIL bus configuration parameters from KMatrix data, covering both
  /// their values and whether the user may change them. They also mirror parameters between the
  /// paired elements of two channels.
  /// </summary>
  public class ParametersConfigurator
  {
    #region Fields

    /// 
    /// Dictionary with mapping types to strings. The mapping types are necessary to get the opposed HIL element
    /// on the second channel.
    /// 
    internal static Dictionary<EElementType, string> typeRelationParameterName =
        new Dictionary<EElementType, string>()
      {
        {
          EElementType.OutPortData, "RelatedHILOutPortOnTheSecondChannel"
        },
        {
          EElementType.InPortData, "RelatedHILInPortOnTheSecondChannel"
        },
        {
          EElementType.FrameData, "RelatedHILFrameOnTheSecondChannel"
        },
        {
          EElementType.SignalData, "RelatedHILSignalOnTheSecondChannel"
        },
        {
          EElementType.SignalInstanceData, 
                                                      "RelatedHILSignalInstanceOnTheSecondChannel"
        },
        {
          EElementType.LPDUData, "RelatedHILLPDUOnTheSecondChannel"
        }
      };

    #endregion

    #region Private Static Methods

    /// 
    /// Returns the HIL relation accessor, which is used to hold the HIL element, which is assigned to the 
    /// given KMatrix element.
    /// 
    /// Not null. KMatrix element.
    /// Not null.
    /// 
    /// relation accessor for the opposed element on the second channel.
    /// 

    private static IRelationAccessor GetAccessorForRelatedElementOnTheSecondChannel(
      IObjectBase element,
      IBusCfgData busCfgData)
    {
      // Returns null when the element is none of the six handled types. The first type whose
      // CanHandleEntity matches decides which relation is used.
      IRelationAccessor relatedAccessor = null;
      if (busCfgData.Entities.OutPort.CanHandleEntity(element))
      {
        relatedAccessor = busCfgData.Entities.OutPort.Relations.RelatedHILOutPortOnTheSecondChannel;
      }
      else if (busCfgData.Entities.InPort.CanHandleEntity(element))
      {
        relatedAccessor = busCfgData.Entities.InPort.Relations.RelatedHILInPortOnTheSecondChannel;
      }
      else if (busCfgData.Entities.Frame.CanHandleEntity(element))
      {
        relatedAccessor = busCfgData.Entities.Frame.Relations.RelatedHILFrameOnTheSecondChannel;
      }
      else if (busCfgData.Entities.Signal.CanHandleEntity(element))
      {
        relatedAccessor = busCfgData.Entities.Signal.Relations.RelatedHILSignalOnTheSecondChannel;
      }
      else if (busCfgData.Entities.SignalInstance.CanHandleEntity(element))
      {
        relatedAccessor = busCfgData.Entities.SignalInstance.Relations.RelatedHILSignalInstanceOnTheSecondChannel;
      }
      else if (busCfgData.Entities.LPDU.CanHandleEntity(element))
      {
        relatedAccessor = busCfgData.Entities.LPDU.Relations.RelatedHILLPDUOnTheSecondChannel;
      }

      return relatedAccessor;
    }

    #endregion

    #region Methods

    #region Internal Static Methods

    /// 
    /// Sets the parameters concerning start and stop of the startROMActivationFunction.
    /// 
    /// BusCfgData to access, not null.
    /// KMatrixData to access, not null.
    /// The HIL Frame.
    internal static void SetInitSLModelStartEnableParameters(
      IBusCfgData busCfgData,
      IKMatrixData kMatrixData,
      IObjectBase hilFrame)
    {
      // Only static frames are touched, and both start flags are set to true. The hardware flag
      // stays changeable only for frames that are not key frames; the software flag is always
      // changeable.
      if (IsStatic(busCfgData, kMatrixData, hilFrame))
      {
        SetParameter(
          hilFrame,
          busCfgData.Entities.Frame.Data.InitSLModelStartHWEnable,
          true,
          !IsKeyFrame(busCfgData, hilFrame));
        SetParameter(
          hilFrame,
          busCfgData.Entities.Frame.Data.InitSLModelStartSWEnable,
          true,
          true);
      }
    }

    /// 
    /// Method converts a coded value to a physical value if a coding is defined.
    /// 
    /// The coded value.
    /// The coding relevant for the value.
    /// The KMatrixData.
    /// The physical value or null.
    internal static object GetPhysicalValue(object codedValue, IObjectBase coding, IKMatrixData kMatrixData)
    {
      // Returns null when no usable conversion applies: the conversion type is null or an unlisted
      // value, or a linear coding lacks a parseable N0 or N1. .Value throws
      // InvalidOperationException if IsPhysicalDataTypeUsable is null for the coding.
      IKMatrixCodingData codingData = kMatrixData.Entities.Coding.Data;
      object physicalValue = null;
      if (codingData.IsPhysicalDataTypeUsable.GetValue(coding).Value)
      {
        ECodedToPhysConversionType? conversionType = codingData.CodedToPhysConversionType.GetValue(coding);
        if (conversionType.HasValue)
        {
          switch (codingData.CodedToPhysConversionType.GetValue(coding).Value)
          {
            case ECodedToPhysConversionType.Identical:
            case ECodedToPhysConversionType.FormulaIdentical:
              // Identical codings return the caller's object unchanged.
              physicalValue = codedValue;
              break;
            case ECodedToPhysConversionType.Linear:
              IFormatProvider culture = CultureInfo.GetCultureInfo("en-US");
              double n0, n1;
              // N0 and N1 are turned into text and parsed back with en-US rules, so any stored
              // numeric type is accepted as long as its text parses.
              if ((codingData.N0.GetValue(coding) != null)
                  && (codingData.N1.GetValue(coding) != null)
                  && (double.TryParse(codingData.N0.GetValue(coding).ToString(), NumberStyles.Float, culture, out n0))
                  && (double.TryParse(codingData.N1.GetValue(coding).ToString(), NumberStyles.Float, culture, out n1)))
              {
                // Linear coding computes physical = coded * N1 + N0, so coded 100 with N1 0.5 and
                // N0 -40 gives 10. A null coded value converts to 0 and yields N0.
                double converted = (Convert.ToDouble(codedValue, culture) * n1) + n0;
                EDataTypes physicalDataType = codingData.PhysicalDataType.GetValue(coding).Value;
                // converted is passed by reference, so the stored value is whatever CastValue
                // leaves in it for the physical data type. The result is always a boxed double.
                torneTecNodeConfigurationSupporter.CastValue(physicalDataType, ref converted);

                physicalValue = converted;
              }

              break;
            case ECodedToPhysConversionType.NotDefined:
              physicalValue = codedValue;
              break;
          }
        }
      }

      return physicalValue;
    }

    /// 
    /// Method converts a physical value to a coded value if a coding is defined.
    /// 
    /// The physical value.
    /// The coding relevant for the value.
    /// The KMatrixData.
    /// The coded value or null.
    internal static object GetCodedValue(object physicalValue, IObjectBase coding, IKMatrixData kMatrixData)
    {
      object codedValue = null;
      IKMatrixCodingData codingData = kMatrixData.Entities.Coding.Data;
      if (codingData.IsPhysicalDataTypeUsable.GetValue(coding).Value)
      {
        ECodedToPhysConversionType? conversionType = codingData.CodedToPhysConversionType.GetValue(coding);
        if (conversionType.HasValue)
        {
          switch (codingData.CodedToPhysConversionType.GetValue(coding).Value)
          {
            case ECodedToPhysConversionType.Identical:
            case ECodedToPhysConversionType.FormulaIdentical:
              codedValue = physicalValue;
              break;
            case ECodedToPhysConversionType.Linear:
              IFormatProvider culture = CultureInfo.GetCultureInfo("en-US");
              double n0, n1;
              if ((codingData.N0.GetValue(coding) != null)
                  && (codingData.N1.GetValue(coding) != null)
                  && (double.TryParse(codingData.N0.GetValue(coding).ToString(), NumberStyles.Float, culture, out n0))
                  && (double.TryParse(codingData.N1.GetValue(coding).ToString(), NumberStyles.Float, culture, out n1)))
              {
                // This is the inverse of the linear conversion: coded = (physical - N0) / N1, so
                // physical 10 with N0 -40 and N1 0.5 gives 100. An N1 of 0 gives infinity or NaN,
                // not an exception.
                double converted = (Convert.ToDouble(physicalValue, culture) - n0) / n1;
                EDataTypes codedDataType = codingData.CodedDataType.GetValue(coding).Value;
                torneTecNodeConfigurationSupporter.CastValue(codedDataType, ref converted);

                codedValue = converted;
              }

              break;
            case ECodedToPhysConversionType.NotDefined:
              codedValue = physicalValue;
              break;
          }
        }
      }

      return codedValue;
    }

    /// 
    /// Copy hil lpdu parameters from one channel to other for all relevant elements.
    /// 
    /// Not null.
    /// Not null.
    /// Not null.
    /// Not null.
    /// Not null.
    /// Not null.
    /// Not null.
    /// Not null.
    /// Not null.
    /// Not null.
    /// Not null.
    /// Not null.
    /// Not null.
    internal static void CopyParameterFromAToBForAllRelevanteElements(IObjectBase lPdu, IBusCfgLPDURelations lPduRelations, 
      IBusCfgFrameRelations frameRelations, IBusCfgSignalRelations signalRelations, IBusCfgSignalInstanceRelations signalInstanceRelations, 
      IBusCfgAbstractPortRelations portRelations, IBusCfgOutPortRelations outPortRelations, IBusCfgChannelData channelData, 
      IBusCfgLPDUData lPduData, IBusCfgFrameData frameData, IBusCfgSignalInstanceData signalInstanceData, 
      IBusCfgSignalData signalData, IBusCfgOutPortData outPortData)
    {
      // Copies always run from channel A to channel B, whichever channel's LPDU is passed in. The
      // order is the LPDU, then each frame with its signal instances and their signals, then the
      // out-ports; in-ports are not copied here. A missing partner on channel B makes a First()
      // throw partway through, and the copies made before it stay in place.
      IObjectBase channelAElement = GetChannelALPdu(lPdu, lPduRelations, portRelations, channelData);
      CopyLPduParametersToSecondChannelLPdu(channelAElement, lPduRelations, lPduData);
      // frame
      foreach (IObjectBase hilFrame in lPduRelations.IsParentOfBusCfgFrame.Children(channelAElement))
      {
        CopyFrameParametersToSecondChannelFrame(hilFrame, frameRelations, frameData);
        // signal instance
        foreach (IObjectBase hilSignalInstance in frameRelations.IsParentOfBusCfgSignalInstance.Children(hilFrame))
        {
          CopySignalInstanceParametersToSecondChannelSignalInstance(hilSignalInstance, signalInstanceRelations, signalInstanceData);
          // signal
          CopySignalParametersToSecondChannelSignal(
            signalInstanceRelations.IsChildOfBusCfgSignal.Children(hilSignalInstance).First(), signalRelations, signalData);
        }
      }

      // port
      foreach (IObjectBase hilPort in lPduRelations.IsChildOfBusCfgOutPort.Children(channelAElement))
      {
        CopyOutPortParametersToSecondChannelOutPort(hilPort, outPortRelations, outPortData);
      }
    }

    /// 
    /// Gets the parameter.
    /// 
    /// Kind of  element.
    /// Element to get the parameter for.
    /// Accessor to get the parameter.
    /// The parameter's value.
    /// Is thrown if no matching parameter was found.
    /// Is thrown if the parameter's value is not of type T.
    /// Is thrown if  element is null.
    /// Is thrown if  parameterAccessor is null.
    internal static T GetParameter<T>(IObjectBase element, IDataAccessor<T> parameterAccessor)
    {
      if (element == null)
      {
        throw new ArgumentNullException("element");
      }
      if (parameterAccessor == null)
      {
        throw new ArgumentNullException("parameterAccessor");
      }

      // Only KeyNotFoundException is rewrapped with the accessor and element. The
      // InvalidCastException raised inside passes through as thrown.
      try
      {
        // Value is boxed to prevent that Nullable<T> (T is value type) == null is always false or that T value == null is always true (T is reference type).

        object value = parameterAccessor.GetValue(element);
        if (value != null)
        {
          try
          {
            return (T) value;
          }
          catch (InvalidCastException exception)
          {
            throw new InvalidCastException(
              string.Format("Wrong type of parameter: {0}; Type: {1}; Value: {2}", parameterAccessor,
                            element, value), exception);
          }
        }
        else
        {
          // default(T) is null for reference and Nullable types, and zero or false for other value
          // types.
          return default(T); // Nullable<T> types return null and reference types return a new instance of type T.
        }
      }
      catch (KeyNotFoundException exception)
      {
        throw new KeyNotFoundException(string.Format("Parameter not found: {0}; Type: {1}", 
          parameterAccessor, element), exception);
      }
    }

    /// 
    /// Sets the parameter.
    /// 
    /// Kind of  parameter.
    /// Element to set the parameter for.
    /// Accessor to set the parameter.
    /// Parameter value.
    /// Value indicating whether the parameter is visible (read-only) or not (hidden).

    internal static void SetParameter<T>(
      IObjectBase element, IDataAccessor<T> parameterAccessor, object value, bool configurable)
    {
      // Value will be casted without checking whether it is Nullable type or not.

      parameterAccessor.SetValue(element, (T)value);
      // configurable controls whether the user may change the value afterwards. The (T) cast just
      // above throws NullReferenceException for null when T is a non-nullable value type, and
      // InvalidCastException when the boxed type differs from T, such as a boxed int for T = long.
      parameterAccessor.SetSettable(element, configurable);
    }

    /// 
    /// Sets the parameter.
    /// 
    /// Kind of  parameter.
    /// Element to set the parameter for.
    /// Accessor to set the parameter.
    /// Parameter value.
    internal static void SetParameter<T>(IObjectBase element, IDataAccessor<T> parameterAccessor, object value)
    {
      // Value will be casted without checking whether it is Nullable type or not.

      parameterAccessor.SetValue(element, (T)value);
    }

    /// 
    /// Gets the second channel element.
    /// 
    /// The element whose counter part on the second channel should be determined.
    /// The bus configuration data.
    /// The counter part on the second channel (may be null).
    internal static IObjectBase GetSecondChannelElement(IObjectBase element, IBusCfgData busCfgData)
    {
      // Returns null when the element type is unsupported or the element has no partner. With
      // several partners, the first one wins.
      IRelationAccessor relatedAccessor = GetAccessorForRelatedElementOnTheSecondChannel(element, busCfgData);

      if (relatedAccessor != null && relatedAccessor.Children(element).Any())
      {
        return relatedAccessor.Children(element).First();
      }
      return null;
    }

    /// 
    /// Sets the second channel element.
    /// 
    /// The first element.
    /// The second element.
    /// The bus configuration data.
    /// Throws an ArgumentNullException. if parameter is null.
    internal static void SetSecondChannelElement(IObjectBase element1, IObjectBase element2, IBusCfgData busCfgData)
    {
      // Both elements must be of a type that GetAccessorForRelatedElementOnTheSecondChannel
      // handles, because its accessors are used here without a null check.
      if (element1 == null || element2 == null)
      {
        throw new ArgumentNullException();
      }

      IRelationAccessor relatedAccessorChannel1 = GetAccessorForRelatedElementOnTheSecondChannel(element1, busCfgData);
      IRelationAccessor relatedAccessorChannel2 = GetAccessorForRelatedElementOnTheSecondChannel(element2, busCfgData);

      // Both directions are checked before either is added, so a rejected pair leaves neither
      // element linked. When it succeeds, the relation is symmetric and either side can find its
      // partner.
      if (relatedAccessorChannel1.CanAdd(element2).Succeeded && relatedAccessorChannel2.CanAdd(element1).Succeeded)
      {
        relatedAccessorChannel1.Add(element2, element1);
        relatedAccessorChannel2.Add(element1, element2);
      }
      else
      {
        throw new ArgumentException("relatedElementType");
      }
    }

    #endregion

    #region Private Methods
    
    /// 
    /// Updates the pdu concept parameters.
    /// 
    /// Not null.
    /// Not null.
    private static void UpdatePDUConceptParameters(IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      // Refreshes the derived physical values of every top-level signal, then the raw data limits
      // and start flags of every top-level frame.
      foreach (IObjectBase hilSignal in busCfgData.Entities.Signal.TopNodes)
      {
        SetPhysicalValueParameters(hilSignal, busCfgData, kMatrixData);
      }

      foreach (IObjectBase hilFrame in busCfgData.Entities.Frame.TopNodes)
      {
        SetMaxNumberOfSLRawDataBytesParameter(hilFrame, busCfgData, kMatrixData);
        SetInitSLModelStartEnableParameters(busCfgData, kMatrixData, hilFrame);
      }
    }

    /// 
    /// Updates the default sl data type.
    /// 
    /// Not null.
    /// Not null.
    /// if set to true the physical data types are used as default if possible.
    public static void UpdateDefaultSLDataTypeParameters(IBusCfgData busCfgData, IKMatrixData kMatrixData, bool usePhysicalDataTypesAsDefault)
    {
      foreach (IObjectBase hilSignal in busCfgData.Entities.Signal.TopNodes)
      {
        EDataTypeTypes dataType;
        // Physical is chosen only when it is requested and the coding allows it. The type stays
        // user-changeable only where a physical type exists, so signals without one are locked to
        // Coded.
        if (usePhysicalDataTypesAsDefault && IsPhysicalDataTypeUsable(hilSignal, busCfgData, kMatrixData))
        {
          dataType = EDataTypeTypes.Physical;
        }
        else
        {
          dataType = EDataTypeTypes.Coded;
        }

        SetParameter(hilSignal, busCfgData.Entities.Signal.Data.DefaultSLDataType, dataType, IsPhysicalDataTypeUsable(hilSignal, busCfgData, kMatrixData));
      }
    }

    /// 
    /// Sets the max number of sl raw data bytes parameter.
    /// 
    /// Not null.
    /// Not null.
    /// Not null.
    private static void SetMaxNumberOfSLRawDataBytesParameter(IObjectBase hilFrame, IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      IBusCfgFrameData frameData = busCfgData.Entities.Frame.Data;
      // Both limits always get the ECU frame's payload length. Only whether they can be changed
      // depends on raw data access, and enabling it in either direction unlocks both.
      if (IsTXOrRXRawDataAccess(hilFrame, busCfgData))
      {
        SetParameter(hilFrame, frameData.MaxNumberOfSLTXRawDataBytes, GetPayloadLength(hilFrame, busCfgData, kMatrixData), true);
        SetParameter(hilFrame, frameData.MaxNumberOfSLRXRawDataBytes, GetPayloadLength(hilFrame, busCfgData, kMatrixData), true);
      }
      else
      {
        SetParameter(hilFrame, frameData.MaxNumberOfSLTXRawDataBytes, GetPayloadLength(hilFrame, busCfgData, kMatrixData), false);
        SetParameter(hilFrame, frameData.MaxNumberOfSLRXRawDataBytes, GetPayloadLength(hilFrame, busCfgData, kMatrixData), false);
      }
    }

    /// 
    /// Sets the physical value parameters.
    /// 
    /// The HIL signal, not null.
    /// The BusCfgData, not null.
    /// The KMatrixData, not null.
    private static void SetPhysicalValueParameters(IObjectBase hilSignal, IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      IBusCfgSignalRelations signalRelations = busCfgData.Entities.Signal.Relations;
      IKMatrixSignalRelations kMatrixSignalRelations = kMatrixData.Entities.Signal.Relations;
      IBusCfgSignalData busCfgSignalData = busCfgData.Entities.Signal.Data;

      // Both First() calls throw InvalidOperationException when the HIL signal has no ECU signal
      // or the ECU signal has no coding.
      IObjectBase ecuSignal = signalRelations.ECUSignalRef.Children(hilSignal).First();
      IObjectBase coding = kMatrixSignalRelations.IsParentOfKMatrixCoding.Children(ecuSignal).First();

      if (IsPhysicalDataTypeUsable(hilSignal, busCfgData, kMatrixData))
      {
        // Physical values are derived from the coded ones, so the coded initial and default values
        // must be current before this runs. A null from GetPhysicalValue is stored as is.
        SetParameter(hilSignal, busCfgSignalData.PhysicalInitialValue, GetPhysicalValue(busCfgSignalData.CodedInitialValue.GetValue(hilSignal), coding, kMatrixData), true);
        SetParameter(hilSignal, busCfgSignalData.PhysicalDefaultValue, GetPhysicalValue(busCfgSignalData.CodedDefaultValue.GetValue(hilSignal), coding, kMatrixData), true);
      }
      else
      {
        // Without a usable physical type, both physical values are cleared and locked.
        SetParameter(hilSignal, busCfgSignalData.PhysicalInitialValue, null, false);
        SetParameter(hilSignal, busCfgSignalData.PhysicalDefaultValue, null, false);
      }
    }

    /// 
    /// Updates the trc generation parameters.
    /// 
    /// Not null.
    /// Not null.
    private static void UpdateTRCGenerationParameters(IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      // In-ports and out-ports share the common flags. Receive status is set for in-ports only,
      // while alive counter and TX control are set for out-ports only.
      foreach (IObjectBase hilPort in GetAllHilInPorts(busCfgData))
      {
        SetCommonGenerateTRCVariables(hilPort, busCfgData, kMatrixData);
        SetGenerateTRCSignalStatusVariables(hilPort, busCfgData, kMatrixData);
        SetGenerateTRCPDUReceiveStatusVariables(hilPort, busCfgData, kMatrixData);
      }

      foreach (IObjectBase hilPort in GetAllHilOutPorts(busCfgData))
      {
        SetCommonGenerateTRCVariables(hilPort, busCfgData, kMatrixData);
        SetGenerateTRCSignalAliveCounterVariables(hilPort, busCfgData, kMatrixData);
        SetGenerateTRCPDUTXControlVariables(busCfgData, kMatrixData, hilPort);
      }
    }

    /// 
    /// Sets the common generate trc variables.
    /// 
    /// The hil port.
    /// The bus config data.
    /// The km data.
    private static void SetCommonGenerateTRCVariables(IObjectBase hilPort, IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      SetGenerateTRCSignalValueVariables(hilPort, busCfgData, kMatrixData);
      // This runs for in-ports too, but the setter skips them.
      SetGenerateTRCSignalValidityVariables(hilPort, busCfgData, kMatrixData);
      SetGenerateTRCPDUUpdateBitVariables(hilPort, busCfgData, kMatrixData);
      SetGenerateTRCPDURawDataVariables(hilPort, busCfgData);
      SetGenerateTRCPDUCRCVariables(hilPort, busCfgData);
    }

    /// 
    /// Sets the generate trce pdu tx control variables.
    /// 
    /// The bus config data.
    /// The km data.
    /// The hil port.
    private static void SetGenerateTRCPDUTXControlVariables(IBusCfgData busCfgData, IKMatrixData kMatrixData, IObjectBase hilPort)
    {
      IBusCfgOutPortData outPortData = busCfgData.Entities.OutPort.Data;
      // The flag is reset to false on every run. Only whether the user may enable it depends on
      // the frame, and frames used for XCP lock it.
      SetParameter(hilPort, outPortData.GenerateTRCPDUTXControlVariables, false, !IsHilPortUsedForXCP(hilPort, busCfgData, kMatrixData));
    }

    /// 
    /// Sets the generate trce pdu receive status variables.
    /// 
    /// The hil port.
    /// The bus config data.
    /// The km data.
    private static void SetGenerateTRCPDUReceiveStatusVariables(IObjectBase hilPort, IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      IBusCfgInPortData inPortData = busCfgData.Entities.InPort.Data;
      SetParameter(hilPort, inPortData.GenerateTRCPDUReceiveStatusVariables, false, !IsHilPortUsedForXCP(hilPort, busCfgData, kMatrixData));
    }

    /// 
    /// Sets the generate trc alive counter variables.
    /// 
    /// The hil port.
    /// The bus config data.
    /// The km data.
    private static void SetGenerateTRCSignalAliveCounterVariables(IObjectBase hilPort, IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      IBusCfgOutPortData outPortData = busCfgData.Entities.OutPort.Data;
      // Defaults to on only when signal variables are generated and the port is used as an alive
      // counter. It is changeable only for alive counters outside XCP frames.
      SetParameter(hilPort, outPortData.GenerateTRCSignalAliveCounterVariables,
                   GetGenerateTRCSignalVariable(hilPort, busCfgData) && GetIsUsedAsAliveCounter(hilPort, busCfgData),
                   GetIsUsedAsAliveCounter(hilPort, busCfgData) && !IsHilPortUsedForXCP(hilPort, busCfgData, kMatrixData));
    }

    /// 
    /// Sets the generate status variables.
    /// 
    /// The hil port.
    ///  The bus configuration data.
    /// The km data.
    private static void SetGenerateTRCSignalStatusVariables(IObjectBase hilPort, IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      IBusCfgInPortData inPortData = busCfgData.Entities.InPort.Data;
      // Defaults to on when signal variables are generated and the port has a read status or a
      // validity port.
      SetParameter(hilPort, inPortData.GenerateTRCSignalStatusVariables,
                   (GetGenerateTRCSignalVariable(hilPort, busCfgData)
                    && (GetGenerateReadStatusPort(hilPort, busCfgData) || GetGenerateValidityPort(hilPort, busCfgData))),
                   !IsHilPortUsedForXCP(hilPort, busCfgData, kMatrixData));
    }

    /// 
    /// Sets the generate crc trace variables.
    /// 
    /// The hil port.
    /// The bus config data.
    private static void SetGenerateTRCPDUCRCVariables(IObjectBase hilPort, IBusCfgData busCfgData)
    {
      IBusCfgAbstractPortData busCfgData_AbstractPort = busCfgData.Entities.AbstractPort.Data;
      // Reset to false, and changeable only if the port's first frame has a CRC algorithm id for
      // the port's direction.
      SetParameter(hilPort, busCfgData_AbstractPort.GenerateTRCPDUCRCVariables, false, IsUsedForCRC(hilPort, busCfgData));
    }

    /// 
    /// Sets the generate raw data variables.
    /// 
    /// The hil port.
    /// The bus config data.
    private static void SetGenerateTRCPDURawDataVariables(IObjectBase hilPort, IBusCfgData busCfgData)
    {
      IBusCfgAbstractPortData busCfgData_AbstractPort = busCfgData.Entities.AbstractPort.Data;
      // Defaults to the port's TRC frame variable flag. Whether it can be changed follows the TX
      // or RX raw data generation accessor, chosen by the port's direction.
      SetParameter(hilPort, busCfgData_AbstractPort.GenerateTRCPDURawDataVariables,
                   GetGenerateTRCFrameVariable(hilPort, busCfgData), GetRawDataAccessParameter(hilPort, busCfgData).IsSettable(hilPort));
    }

    /// 
    /// Sets the generate update bit variables.
    /// 
    /// The hil port.
    /// The bus config data.
    /// The km data.
    private static void SetGenerateTRCPDUUpdateBitVariables(IObjectBase hilPort, IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      IBusCfgAbstractPortData busCfgData_AbstractPort = busCfgData.Entities.AbstractPort.Data;
      IBusCfgAbstractPortRelations busCfgRelations_AbstractPort = busCfgData.Entities.AbstractPort.Relations;
      // Reset to false, and changeable only if the port's first frame has a PDU update bit and is
      // not used for XCP. First() throws when the port has no frame.
      SetParameter(hilPort, busCfgData_AbstractPort.GenerateTRCPDUUpdateBitVariables, false,
                   HasPDUAnUpdateBit(busCfgRelations_AbstractPort.IsParentOfBusCfgFrame.Children(hilPort).First(),
                                     busCfgData, kMatrixData) && !IsHilPortUsedForXCP(hilPort, busCfgData, kMatrixData));
    }

    /// 
    /// Sets the generate validity variables.
    /// 
    /// The hil port.
    /// The bus config data.
    /// The km data.
    private static void SetGenerateTRCSignalValidityVariables(IObjectBase hilPort, IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      IBusCfgOutPortData outPortData = busCfgData.Entities.OutPort.Data;
      // In-ports are skipped, because the accessor used here belongs to out-port data.
      if (!busCfgData.Entities.InPort.CanHandleEntity(hilPort))
      {
        // Changeable only where the coding's InvalidValueCorrectness is true. It is on by default
        // only if signal variables and a validity port are also enabled.
        SetParameter(hilPort, outPortData.GenerateTRCSignalValidityVariables,
          (GetGenerateTRCSignalVariable(hilPort, busCfgData)
           && InvalidValueCorrectness(hilPort, busCfgData, kMatrixData)
           && GetGenerateValidityPort(hilPort, busCfgData)), InvalidValueCorrectness(hilPort, busCfgData, kMatrixData));
      }
    }

    /// 
    /// Determines whether the InvalidValueCorrectness parameter of coding corresponding to the signal of the hilport is true. 
    /// 
    /// The hil port.
    /// The bus config data.
    /// The km data.
    /// true if inValidateValueCorrectness parameter is true; otherwise false.
    private static bool InvalidValueCorrectness(IObjectBase hilPort, IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      IBusCfgSignalRelations busCfgSignalRelations = busCfgData.Entities.Signal.Relations;
      IKMatrixSignalRelations kMatrixSignalRelations = kMatrixData.Entities.Signal.Relations;
      IKMatrixCodingData kMatrixCodingData = kMatrixData.Entities.Coding.Data;

      IObjectBase hilSignal = GetHilSignal(hilPort, busCfgData);
      if (hilSignal != null)
      {
        IObjectBase ecuSignal = busCfgSignalRelations.ECUSignalRef.Children(hilSignal).First();
        IObjectBase coding = kMatrixSignalRelations.IsParentOfKMatrixCoding.Children(ecuSignal).First();

        // .Value throws InvalidOperationException when the flag is null for the coding. A port
        // without a signal counts as false.
        return kMatrixCodingData.InvalidValueCorrectness.GetValue(coding).Value;
      }

      return false;
    }

    /// 
    /// Sets the generate signal variables.
    /// 
    /// The hil port.
    /// The bus config data.
    /// The km data.
    private static void SetGenerateTRCSignalValueVariables(IObjectBase hilPort, IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      IBusCfgAbstractPortData busCfgData_AbstractPort = busCfgData.Entities.AbstractPort.Data;
      SetParameter(hilPort, busCfgData_AbstractPort.GenerateTRCSignalValueVariables,
                   GetGenerateTRCSignalVariable(hilPort, busCfgData), !IsHilPortUsedForXCP(hilPort, busCfgData, kMatrixData));
    }

    /// 
    /// Looks for out ports used in frames and synchronizes their payload port parameter.
    /// 
    /// Relevant for all sponsored with payload length or for none.
    /// Not null.
    private static void SynchronizePayloadLengthPortParameterOfRxPDUs(IBusCfgData busCfgData)
    {
      IBusCfgFrameRelations hilFrameRelations = busCfgData.Entities.Frame.Relations;
      IBusCfgInPortData hilInPortData = busCfgData.Entities.InPort.Data;

      // Within a frame, the RX payload length port flag is all or nothing: if any in-port has it,
      // every in-port gets it. The flag is never cleared here, so ports that already had it keep
      // it.
      foreach (IObjectBase hilFrame in busCfgData.Entities.Frame.TopNodes)
      {
        IEnumerable<IObjectBase> hilInPorts = hilFrameRelations.IsChildOfBusCfgInPort.Children(hilFrame);

        if (IsAtLeastOneParameterOfHilInPortsTrue(hilInPorts, hilInPortData.RXPayloadLengthPort))
        {
          foreach (IObjectBase hilInPort in hilInPorts)
          {
            hilInPortData.RXPayloadLengthPort.SetValue(hilInPort, true);
          }
        }
      }
    }

    /// 
    /// Determines whether or not a parameter of hil ports of an hil frame is true.
    /// 
    /// The hil ports.
    /// Gets the parameter.
    /// 
    /// true if [is at least one parameter of hil ports true] [the specified hil ports]; otherwise, false.
    /// 
    private static bool IsAtLeastOneParameterOfHilInPortsTrue<T>(IEnumerable<IObjectBase> hilInPorts, IDataAccessor<T> parameter)
    {
      foreach (IObjectBase hilInPort in hilInPorts)
      {
        // Null, or a value that is not a bool, counts as false. An empty sequence gives false.
        bool isTrue = (parameter.GetValue(hilInPort) as bool?) ?? false;
        if (isTrue)
        {
          return true;
        }
      }

      return false;
    }

    /// 
    /// Determines whether the physical data type is usable.
    /// 
    /// The hil signal.
    /// Not null.
    /// Not null.
    /// 
    ///   true if [is physical data type usable] [the specified hil signal]; otherwise, false.
    /// 
    private static bool IsPhysicalDataTypeUsable(IObjectBase hilSignal, IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      IBusCfgSignalRelations busCfgSignalRelations = busCfgData.Entities.Signal.Relations;
      IKMatrixSignalRelations kMatrixSignalRelations = kMatrixData.Entities.Signal.Relations;
      IKMatrixCodingData kMatrixCodingData = kMatrixData.Entities.Coding.Data;

      IObjectBase ecuSignal = busCfgSignalRelations.ECUSignalRef.Children(hilSignal).First();
      IObjectBase coding = kMatrixSignalRelations.IsParentOfKMatrixCoding.Children(ecuSignal).First();

      // .Value throws when the flag is null, and the First() calls above throw when the signal has
      // no ECU signal or coding.
      return kMatrixCodingData.IsPhysicalDataTypeUsable.GetValue(coding).Value;
    }

    /// 
    /// Gets the length of the payload.
    /// 
    /// The hil frame.
    /// Not null.
    /// Not null.
    /// The payload length.
    private static object GetPayloadLength(IObjectBase hilFrame, IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      IBusCfgFrameRelations busCfgFrameRelations = busCfgData.Entities.Frame.Relations;
      IKMatrixFrameData kMatrixFrameData = kMatrixData.Entities.Frame.Data;

      IObjectBase ecuFrame = busCfgFrameRelations.ECUFrameRef.Children(hilFrame).First();

      // The payload length is returned untyped and may be null. Callers store it directly as both
      // raw data byte limits.
      return kMatrixFrameData.PayloadLength.GetValue(ecuFrame);
    }

    /// 
    /// Determines whether the frame of HIL frame is a tx raw data access frame.
    /// 
    /// The HIL frame.
    /// The bus config data.
    /// 
    ///   true if is tx raw data access; otherwise, false.
    /// 
    private static bool IsTXRawDataAccess(IObjectBase hilFrame, IBusCfgData busCfgData)
    {
      IBusCfgFrameData busCfgFrameData = busCfgData.Entities.Frame.Data;

      return busCfgFrameData.TXRawDataSLGeneration.GetValue(hilFrame).Value;
    }

    /// 
    /// Determines whether the frame of HIL frame is a rx raw data access frame.
    /// 
    /// The HIL frame.
    /// The bus config data.
    /// 
    ///   true if is rx raw data access; otherwise, false.
    /// 
    private static bool IsRXRawDataAccess(IObjectBase hilFrame, IBusCfgData busCfgData)
    {
      IBusCfgFrameData busCfgFrameData = busCfgData.Entities.Frame.Data;

      return busCfgFrameData.RXRawDataSLGeneration.GetValue(hilFrame).Value;
    }

    /// 
    /// Determines whether the specified hil frame is tx or rx raw data access.
    /// 
    /// The HIL frame.
    /// The bus config data.
    /// 
    ///   true if is tx or rx raw data access; otherwise, false.
    /// 
    private static bool IsTXOrRXRawDataAccess(IObjectBase hilFrame, IBusCfgData busCfgData)
    {
      return (IsRXRawDataAccess(hilFrame, busCfgData) || IsTXRawDataAccess(hilFrame, busCfgData));
    }

    /// 
    /// Determines whether the specified hil frame of bus config data is a key slot fram or not a key slot frame.
    /// 
    /// The bus config data.
    /// The HIL frame.
    /// 
    ///   true if is a key slot frame; otherwise, false.
    /// 
    private static bool IsKeyFrame(IBusCfgData busCfgData, IObjectBase hilFrame)
    {
      IBusCfgFrameData frameData = busCfgData.Entities.Frame.Data;
      EFlexRayKeySlotType hilKeySlotUsage =
        frameData.FlexRayKeyFrameType.GetValue(hilFrame).Value;
      // Every key slot type except e_Null counts as a key frame.
      return hilKeySlotUsage != EFlexRayKeySlotType.e_Null;
    }

    /// 
    /// Checks the hil frame whether it is static or not by ecu frame.
    /// 
    /// The bus config data.
    /// Not null.
    /// The HIL frame
    /// 
    /// true if HIL frame is static; otherwise, false.
    /// 
    private static bool IsStatic(IBusCfgData busCfgData, IKMatrixData kMatrixData, IObjectBase hilFrame)
    {
      IBusCfgFrameRelations busCfgFrameRelations = busCfgData.Entities.Frame.Relations;
      IKMatrixFrameData kMatrixFrameData = kMatrixData.Entities.Frame.Data;

      IObjectBase ecuFrame = busCfgFrameRelations.ECUFrameRef.Children(hilFrame).First();

      EFrameTriggeringType frameTriggeringType =
        kMatrixFrameData.FrameTriggeringType.GetValue(ecuFrame).Value;

      // A dual-triggered frame is judged by its channel 2 triggering type only.
      if (frameTriggeringType == EFrameTriggeringType.Dual)
      {
        frameTriggeringType = kMatrixFrameData.FrameTriggeringTypeCh2.GetValue(ecuFrame).Value;
      }

      // Only the seven static variants below count as static; every other triggering type gives
      // false.
      switch (frameTriggeringType)
      {
        case EFrameTriggeringType.STATIC:
        case EFrameTriggeringType.StaticEvenTransmitted:
        case EFrameTriggeringType.SemiStaticOddlyTransmitted:
        case EFrameTriggeringType.OddlyTOEStatic:
        case EFrameTriggeringType.StaticOddTransmitted:
        case EFrameTriggeringType.SemiStaticEvenTransmitted:
        case EFrameTriggeringType.EvenlyTOEStatic:
          return true;
        default:
          return false;
      }
    }

    /// 
    /// Determines whether the CRC properties are to be set.
    /// 
    /// The hil port.
    /// Not null.
    /// 
    ///   true if [is used for CRC] [the specified hil port]; otherwise, false.
    /// 
    private static bool IsUsedForCRC(IObjectBase hilPort, IBusCfgData busCfgData)
    {
      IBusCfgFrameData busCfgData_Frame = busCfgData.Entities.Frame.Data;

      // Anything that is not an in-port is treated as an out-port, and only the port's first frame
      // is checked.
      if (busCfgData.Entities.InPort.CanHandleEntity(hilPort))
      {
        IBusCfgInPortRelations busCfgData_InPort = busCfgData.Entities.InPort.Relations;

        return busCfgData_Frame.RXCRCAlgorithmId.GetValue(busCfgData_InPort.IsParentOfBusCfgFrame.Children(hilPort).First())
               .HasValue;
      }
      else
      {
        IBusCfgOutPortRelations busCfgData_OutPort = busCfgData.Entities.OutPort.Relations;

        return busCfgData_Frame.TXCRCAlgorithmId.GetValue(busCfgData_OutPort.IsParentOfBusCfgFrame.Children(hilPort).First())
               .HasValue;
      }
    }

    /// 
    /// Gets the raw data access parameter.
    /// 
    /// The hil port.
    /// Not null.
    /// 
    ///   [true] if a hil port is a tx port, otherwise [false].
    /// 
    private static IDataAccessor<bool?> GetRawDataAccessParameter(IObjectBase hilPort, IBusCfgData busCfgData)
    {
      IBusCfgFrameData busCfgData_Frame = busCfgData.Entities.Frame.Data;

      // Out-ports map to the TX accessor; anything else, including in-ports, maps to RX.
      if (busCfgData.Entities.OutPort.CanHandleEntity(hilPort))
      {
        return busCfgData_Frame.TXRawDataSLGeneration;
      }
      else
      {
        return busCfgData_Frame.RXRawDataSLGeneration;
      }
    }

    /// 
    /// Determines whether the frame of the port is used for transmitting the classic calibration protocol.
    /// 
    /// The hil port.
    /// Not null.
    /// 
    ///   true if [is used for transmitting the classic calibration protocol]; otherwise, false.
    /// 
    private static bool IsHilPortUsedForXCP(IObjectBase hilPort, IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      IBusCfgAbstractPortRelations busCfgRelations_AbstractPort = busCfgData.Entities.AbstractPort.Relations;
      IBusCfgFrameRelations busCfgFrameRelations = busCfgData.Entities.Frame.Relations;
      // Only the port's first frame and its ECU frame are considered.
      IObjectBase hilFrame = busCfgRelations_AbstractPort.IsParentOfBusCfgFrame.Children(hilPort).First();

      IObjectBase ecuFrame = busCfgFrameRelations.ECUFrameRef.Children(hilFrame).First();

      return IsFrameUsedForXCP(ecuFrame, busCfgData, kMatrixData);
    }

    /// 
    /// Determines whether the specified ECU frame is used for XCP.
    /// 
    /// The ECU frame.
    /// The bus config data.
    /// Not null.
    /// 
    ///   true if the ECU frame is used for XCP; otherwise, false.
    /// 
    private static bool IsFrameUsedForXCP(IObjectBase ECUFrame, IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      // Requires both an XCP master in the cluster and an XCP content type. Without a master, the
      // frame's content type is not read.
      return IsXCPMasterDefined(busCfgData) && IsXCPContentType(ECUFrame, kMatrixData);
    }

    /// 
    /// Determines whether the specified HIL frame has the content type used for XCP.
    /// 
    /// The ECU frame.
    /// The KMatrixData, not null.
    /// 
    ///   true if the HIL frame has the content type used for XCP; otherwise, false.
    /// 
    private static bool IsXCPContentType(IObjectBase ECUFrame, IKMatrixData kMatrixData)
    {
      IKMatrixFrameData kMatrixFrameData = kMatrixData.Entities.Frame.Data;
      EFrameContentType contentType = kMatrixFrameData.FrameContentType.GetValue(ECUFrame).Value;

      return (contentType == EFrameContentType.XCPonFlexRay) ||
             (contentType == EFrameContentType.XCPonFlexRayLargeDLC);
    }

    /// 
    /// Determines whether the XCP master is defined.
    /// 
    /// 
    ///   true if XCP master is defined; otherwise, false.
    /// 
    private static bool IsXCPMasterDefined(IBusCfgData busCfgData)
    {
      IBusCfgClusterData busCfgData_Cluster = busCfgData.Entities.Cluster.Data;

      // Only the first cluster is checked, and First() throws if there is none.
      return busCfgData_Cluster.XCPMasterNodeId.GetValue(busCfgData.Entities.Cluster.TopNodes.First()) != null;
    }

    /// 
    /// Determines whether [has PDU update bit] [the given Frame].
    /// 
    /// Not null.
    /// Not null.
    /// Not null.
    /// 
    ///   true if [has PDU update bit] [the given Frame]; otherwise, false.
    /// 
    private static bool HasPDUAnUpdateBit(IObjectBase HILFrame, IBusCfgData busCfgData, IKMatrixData kMatrixData)
    {
      IBusCfgFrameRelations busCfgRelations = busCfgData.Entities.Frame.Relations;
      IKMatrixFrameRelations kMatrixRelations = kMatrixData.Entities.Frame.Relations;
      IKMatrixAbsolutelyScheduledTimingData timingData =
        kMatrixData.Entities.AbsolutelyScheduledTiming.Data;

      IObjectBase ECUFrame = busCfgRelations.ECUFrameRef.Children(HILFrame).First();

      // Any timing with a position of 0 or more means the PDU has an update bit. Null and negative
      // positions, such as -1, mean it has none.
      foreach (IObjectBase timing in kMatrixRelations.IsParentOfKMatrixAbsolutelyScheduledTiming.Children(ECUFrame))
      {
        if (timingData.PDUUpdateBitPosition.GetValue(timing) != null)
        {
          int pduUpdateBitPosition = Convert.ToInt32(timingData.PDUUpdateBitPosition.GetValue(timing), CultureInfo.InvariantCulture);
          if (pduUpdateBitPosition > -1)
          {
            return true;
          }
        }
      }
      return false;
    }

    /// 
    /// Gets the generate read status value.
    /// 
    /// The hil in port, not null.
    /// Not null.
    /// 
    ///   true or false.
    /// 
    private static bool GetGenerateReadStatusPort(IObjectBase hilPort, IBusCfgData busCfgData)
    {
      IBusCfgInPortData inPortData = busCfgData.Entities.InPort.Data;

      return inPortData.ReadStatusPort.GetValue(hilPort).Value;
    }

    /// 
    /// Gets the is used as alive counter value.
    /// 
    /// The hil out port.
    /// Not null.
    /// 
    ///   true or false.
    /// 
    private static bool GetIsUsedAsAliveCounter(IObjectBase hilPort, IBusCfgData busCfgData)
    {
      IBusCfgOutPortData outPortData = busCfgData.Entities.OutPort.Data;

      return outPortData.IsUsedAsAliveCounter.GetValue(hilPort).Value;
    }

    /// 
    /// Gets the generate valitity port value.
    /// 
    /// The hil port, not null.
    /// Not null.
    /// 
    ///   true or false.
    /// 
    private static bool GetGenerateValidityPort(IObjectBase hilPort, IBusCfgData busCfgData)
    {
      IObjectBase hilSignal = GetHilSignal(hilPort, busCfgData);
      if (hilSignal != null)
      {
        return busCfgData.Entities.Signal.Data.ValidityPort.GetValue(hilSignal).Value;
      }

      return false;
    }

    /// 
    /// Gets the HIL signal corresponding with the hil port.
    /// 
    /// The hil port.
    /// Not null.
    /// Th HIL signal.
    private static IObjectBase GetHilSignal(IObjectBase hilPort, IBusCfgData busCfgData)
    {
      IBusCfgSignalRelations busCfgRelations_Signal = busCfgData.Entities.Signal.Relations;
      IBusCfgSignalInstanceRelations busCfgRelations_SignalInstance = busCfgData.Entities.SignalInstance.Relations;

      // Only the first signal instance under the port counts. A port without one has no signal,
      // and the method returns null.
      IList<IObjectBase> list = busCfgRelations_Signal.IsParentOfBusCfgSignalInstance.Children(hilPort).ToList();
      if (list != null && list.Count > 0)
      {
        return busCfgRelations_SignalInstance.IsChildOfBusCfgSignal.Children(list[0]).First();
      }

      return null;
    }

    /// 
    /// Get the generate TRC signal varibale.
    /// 
    /// The hil port.
    /// Not null.
    /// The generate TRC variable.
    private static bool GetGenerateTRCSignalVariable(IObjectBase hilPort, IBusCfgData busCfgData)
    {
      IBusCfgAbstractPortData busCfgData_AbstractPort = busCfgData.Entities.AbstractPort.Data;

      return busCfgData_AbstractPort.GenerateTRCSignalVariable.GetValue(hilPort).Value;
    }

    /// 
    /// Get the generate TRC frame varibale.
    /// 
    /// The hil port.
    /// Not null.
    /// The generate TRC variable.
    private static bool GetGenerateTRCFrameVariable(IObjectBase hilPort, IBusCfgData busCfgData)
    {
      IBusCfgAbstractPortData busCfgData_AbstractPort = busCfgData.Entities.AbstractPort.Data;

      return busCfgData_AbstractPort.GenerateTRCFrameVariable.GetValue(hilPort).Value;
    }

    /// 
    /// Gets all elements of out ports.
    /// 
    /// 
    /// List with all out ports.
    /// 
    private static IEnumerable<IObjectBase> GetAllHilOutPorts(IBusCfgData busCfgData)
    {
      return busCfgData.Entities.OutPort.TopNodes;
    }

    /// 
    /// Gets all  in ports.
    /// 
    ///  
    /// List of ports.
    /// 
    private static IEnumerable<IObjectBase> GetAllHilInPorts(IBusCfgData busCfgData)
    {
      return busCfgData.Entities.InPort.TopNodes;
    }

    /// 
    /// Gets the channel A LPDU.
    /// 
    /// The LPDU.
    /// The bus cfg LPDU relations.
    /// The port relations.
    /// The channel data.
    /// Gets the channel A.
    private static IObjectBase GetChannelALPdu(IObjectBase lPdu, IBusCfgLPDURelations lPduRelations, 
      IBusCfgAbstractPortRelations portRelations, IBusCfgChannelData channelData)
    {
      // The owning port is looked up among out-ports first, then in-ports. First() throws if the
      // LPDU has neither, and the first port's channel decides.
      IEnumerable<IObjectBase> parents = lPduRelations.IsChildOfBusCfgOutPort.Children(lPdu);
      if (!parents.Any())
      {
        parents = lPduRelations.IsChildOfBusCfgInPort.Children(lPdu);
      }

      IObjectBase channel = portRelations.IsChildOfBusCfgChannel.Children(parents.First()).First();

      // The channel name is compared with the character 'A'. For any other channel, the partner
      // LPDU on the other channel is returned as the channel A one.
      if (GetParameter(channel, channelData.FlexRayChannelName).Equals('A'))
      {
        return lPdu;
      }
      else
      {
        return lPduRelations.RelatedHILLPDUOnTheSecondChannel.Children(lPdu).First();
      }
    }

    /// 
    /// Copies the LPDU parameters to second channel LPDU.
    /// 
    /// The LPDU.
    /// The LPDU relations.
    /// The LPDU data.
    private static void CopyLPduParametersToSecondChannelLPdu(IObjectBase hilLPdu, IBusCfgLPDURelations lPduRelations, IBusCfgLPDUData lPduData)
    {
      IObjectBase hilLPduRelatedOnChannelB = lPduRelations.RelatedHILLPDUOnTheSecondChannel.Children(hilLPdu).First();
      // Each copy carries both the value and whether it is settable, so channel B's element ends
      // up exactly as editable as channel A's.
      SetParameter(hilLPduRelatedOnChannelB, lPduData.FillBit, lPduData.FillBit.GetValue(hilLPdu), lPduData.FillBit.IsSettable(hilLPdu));

      SetParameter(hilLPduRelatedOnChannelB, lPduData.IsTXPayloadLengthManipulable, lPduData.IsTXPayloadLengthManipulable.GetValue(hilLPdu), 
        lPduData.IsTXPayloadLengthManipulable.IsSettable(hilLPdu));

      SetParameter(hilLPduRelatedOnChannelB, lPduData.IsRXPayloadLengthManipulable, lPduData.IsRXPayloadLengthManipulable.GetValue(hilLPdu), 
        lPduData.IsRXPayloadLengthManipulable.IsSettable(hilLPdu));
    }

    /// 
    /// Copies the frame parameters to second channel frame.
    /// 
    /// The frame.
    /// The frame relations.
    /// The frame data.
    private static void CopyFrameParametersToSecondChannelFrame(IObjectBase hilFrame, IBusCfgFrameRelations frameRelations, IBusCfgFrameData frameData)
    {
      // First() throws when the frame has no partner on the second channel; the other copy methods
      // behave the same way.
      IObjectBase hilFrameRelatedOnChannelB = frameRelations.RelatedHILFrameOnTheSecondChannel.Children(hilFrame).First();

      SetParameter(hilFrameRelatedOnChannelB, frameData.FillBit, frameData.FillBit.GetValue(hilFrame), frameData.FillBit.IsSettable(hilFrame));
      
      SetParameter(hilFrameRelatedOnChannelB, frameData.FlexRayKeyFrameType, frameData.FlexRayKeyFrameType.GetValue(hilFrame),
        frameData.FlexRayKeyFrameType.IsSettable(hilFrame));

      // Start flags are copied from A, not recomputed for B.
      SetParameter(hilFrameRelatedOnChannelB, frameData.InitSLModelStartHWEnable, frameData.InitSLModelStartHWEnable.GetValue(hilFrame), 
                   frameData.InitSLModelStartHWEnable.IsSettable(hilFrame));
      SetParameter(hilFrameRelatedOnChannelB, frameData.InitSLModelStartSWEnable, frameData.InitSLModelStartSWEnable.GetValue(hilFrame),
                   frameData.InitSLModelStartSWEnable.IsSettable(hilFrame));

      SetParameter(hilFrameRelatedOnChannelB, frameData.IsTXPayloadLengthManipulable, frameData.IsTXPayloadLengthManipulable.GetValue(hilFrame), 
        frameData.IsTXPayloadLengthManipulable.IsSettable(hilFrame));

      SetParameter(hilFrameRelatedOnChannelB, frameData.MaxNumberOfSLTXRawDataBytes, frameData.MaxNumberOfSLTXRawDataBytes.GetValue(hilFrame), 
        frameData.MaxNumberOfSLTXRawDataBytes.IsSettable(hilFrame));
      
      SetParameter(hilFrameRelatedOnChannelB, frameData.TXCRCAlgorithmId, frameData.TXCRCAlgorithmId.GetValue(hilFrame), 
        frameData.TXCRCAlgorithmId.IsSettable(hilFrame));
      SetParameter(hilFrameRelatedOnChannelB, frameData.TXCRCCalculationEnabled, frameData.TXCRCCalculationEnabled.GetValue(hilFrame), 
        frameData.TXCRCCalculationEnabled.IsSettable(hilFrame));

      SetParameter(hilFrameRelatedOnChannelB, frameData.TXRawDataSLGeneration, frameData.TXRawDataSLGeneration.GetValue(hilFrame), 
        frameData.TXRawDataSLGeneration.IsSettable(hilFrame));
      SetParameter(hilFrameRelatedOnChannelB, frameData.UserDefinedId, frameData.UserDefinedId.GetValue(hilFrame), 
        frameData.UserDefinedId.IsSettable(hilFrame));

      SetParameter(hilFrameRelatedOnChannelB, frameData.CommitAPIFunctionGeneration, frameData.CommitAPIFunctionGeneration.GetValue(hilFrame), 
        frameData.CommitAPIFunctionGeneration.IsSettable(hilFrame));
      SetParameter(hilFrameRelatedOnChannelB, frameData.DefaultCyclicSwitchCode, frameData.DefaultCyclicSwitchCode.GetValue(hilFrame),
        frameData.DefaultCyclicSwitchCode.IsSettable(hilFrame));
      SetParameter(hilFrameRelatedOnChannelB, frameData.DefaultCyclicSwitchCode_IsUserModified, frameData.DefaultCyclicSwitchCode_IsUserModified.GetValue(hilFrame),
        frameData.DefaultCyclicSwitchCode_IsUserModified.IsSettable(hilFrame));
      SetParameter(hilFrameRelatedOnChannelB, frameData.DefaultEventSwitchCode, frameData.DefaultEventSwitchCode.GetValue(hilFrame),
        frameData.DefaultEventSwitchCode.IsSettable(hilFrame));
      SetParameter(hilFrameRelatedOnChannelB, frameData.DefaultEventSwitchCode_IsUserModified, frameData.DefaultEventSwitchCode_IsUserModified.GetValue(hilFrame),
        frameData.DefaultEventSwitchCode_IsUserModified.IsSettable(hilFrame));
      SetParameter(hilFrameRelatedOnChannelB, frameData.DefaultTransmissionModeTimingId, frameData.DefaultTransmissionModeTimingId.GetValue(hilFrame),
        frameData.DefaultTransmissionModeTimingId.IsSettable(hilFrame));
        SetParameter(hilFrameRelatedOnChannelB, frameData.OverrideDefaultTransmissionMode, frameData.OverrideDefaultTransmissionMode.GetValue(hilFrame),
        frameData.OverrideDefaultTransmissionMode.IsSettable(hilFrame));
      SetParameter(hilFrameRelatedOnChannelB, frameData.EnableTXTransmissionModesSLInterface, frameData.EnableTXTransmissionModesSLInterface.GetValue(hilFrame),
        frameData.EnableTXTransmissionModesSLInterface.IsSettable(hilFrame));

      // Clearing first leaves B with exactly A's first timing. Further timings under A are not
      // carried over.
      frameRelations.DefaultTransmissionModeTiming.Clear(hilFrameRelatedOnChannelB);
      frameRelations.DefaultTransmissionModeTiming.Add(
        frameRelations.DefaultTransmissionModeTiming.Children(hilFrame).FirstOrDefault(), hilFrameRelatedOnChannelB);
    }

    /// 
    /// Copies the signal instance parameters to second channel signal instance.
    /// 
    /// The signal instance.
    /// Related to the signal instance.
    /// The signal instance data.
    private static void CopySignalInstanceParametersToSecondChannelSignalInstance(
      IObjectBase hilSignalInstance, 
      IBusCfgSignalInstanceRelations signalInstanceRelations,
      IBusCfgSignalInstanceData signalInstanceData)
    {
      IObjectBase hilSignalInstanceRelatedOnChannelB = 
        signalInstanceRelations.RelatedHILSignalInstanceOnTheSecondChannel.Children(hilSignalInstance).First();

      SetParameter(hilSignalInstanceRelatedOnChannelB,
                   signalInstanceData.IsUsedForTXCRCCalculation, signalInstanceData.IsUsedForTXCRCCalculation.GetValue(hilSignalInstance),
                   signalInstanceData.IsUsedForTXCRCCalculation.IsSettable(hilSignalInstance));
    }

    /// 
    /// Copies the signal parameters to second channel signal.
    /// 
    /// The signal.
    /// The signal relations.
    /// The signal data.
    private static void CopySignalParametersToSecondChannelSignal(IObjectBase hilSignal, 
      IBusCfgSignalRelations signalRelations, IBusCfgSignalData signalData)
    {
      IObjectBase hilSignalRelatedOnChannelB = signalRelations.RelatedHILSignalOnTheSecondChannel.Children(hilSignal).First();

      // Only these four values are copied; initial values are not.
      SetParameter(hilSignalRelatedOnChannelB, signalData.CodedDefaultValue, signalData.CodedDefaultValue.GetValue(hilSignal), 
        signalData.CodedDefaultValue.IsSettable(hilSignal));
      SetParameter(hilSignalRelatedOnChannelB, signalData.DefaultSLDataType, signalData.DefaultSLDataType.GetValue(hilSignal), 
        signalData.DefaultSLDataType.IsSettable(hilSignal));
      SetParameter(hilSignalRelatedOnChannelB, signalData.PhysicalDefaultValue, signalData.PhysicalDefaultValue.GetValue(hilSignal), 
        signalData.PhysicalDefaultValue.IsSettable(hilSignal));

      SetParameter(hilSignalRelatedOnChannelB, signalData.ValidityPort, signalData.ValidityPort.GetValue(hilSignal), signalData.ValidityPort.IsSettable(hilSignal));

    }

    /// 
    /// Copies the out port parameters to second channel out port.
    /// 
    /// The hil out port.
    /// The out port data relations.
    /// The out port data.
    private static void CopyOutPortParametersToSecondChannelOutPort(IObjectBase hilOutPort, 
      IBusCfgOutPortRelations outPortDataRelations, IBusCfgOutPortData outPortData)
    {
      IObjectBase hilOutPortRelatedOnChannelB = outPortDataRelations.RelatedHILOutPortOnTheSecondChannel.Children(hilOutPort).First();

      SetParameter(hilOutPortRelatedOnChannelB, outPortData.AliveCounterIncrement, outPortData.AliveCounterIncrement.GetValue(hilOutPort), 
        outPortData.AliveCounterIncrement.IsSettable(hilOutPort));
      SetParameter(hilOutPortRelatedOnChannelB, outPortData.AliveCounterStart, outPortData.AliveCounterStart.GetValue(hilOutPort), 
        outPortData.AliveCounterStart.IsSettable(hilOutPort));
      SetParameter(hilOutPortRelatedOnChannelB, outPortData.AliveCounterStop, outPortData.AliveCounterStop.GetValue(hilOutPort), 
        outPortData.AliveCounterStop.IsSettable(hilOutPort));

      SetParameter(hilOutPortRelatedOnChannelB, outPortData.CCMembership, outPortData.CCMembership.GetValue(hilOutPort), 
        outPortData.CCMembership.IsSettable(hilOutPort));

      SetParameter(hilOutPortRelatedOnChannelB, outPortData.GenerateTRCPDUCRCVariables, outPortData.GenerateTRCPDUCRCVariables.GetValue(hilOutPort), 
        outPortData.GenerateTRCPDUCRCVariables.IsSettable(hilOutPort));
      SetParameter(hilOutPortRelatedOnChannelB, outPortData.GenerateTRCPDURawDataVariables, outPortData.GenerateTRCPDURawDataVariables.GetValue(hilOutPort), 
        outPortData.GenerateTRCPDURawDataVariables.IsSettable(hilOutPort));
      SetParameter(hilOutPortRelatedOnChannelB, outPortData.GenerateTRCPDUTXControlVariables, outPortData.GenerateTRCPDUTXControlVariables.GetValue(hilOutPort), 
        outPortData.GenerateTRCPDUTXControlVariables.IsSettable(hilOutPort));
      SetParameter(hilOutPortRelatedOnChannelB, outPortData.GenerateTRCPDUUpdateBitVariables, outPortData.GenerateTRCPDUUpdateBitVariables.GetValue(hilOutPort), 
        outPortData.GenerateTRCPDUUpdateBitVariables.IsSettable(hilOutPort));
      SetParameter(hilOutPortRelatedOnChannelB, outPortData.GenerateTRCSignalAliveCounterVariables, outPortData.GenerateTRCSignalAliveCounterVariables.GetValue(hilOutPort), 
        outPortData.GenerateTRCSignalAliveCounterVariables.IsSettable(hilOutPort));
      SetParameter(hilOutPortRelatedOnChannelB, outPortData.GenerateTRCSignalValidityVariables, outPortData.GenerateTRCSignalValidityVariables.GetValue(hilOutPort), 
        outPortData.GenerateTRCSignalValidityVariables.IsSettable(hilOutPort));
      SetParameter(hilOutPortRelatedOnChannelB, outPortData.GenerateTRCSignalValueVariables, outPortData.GenerateTRCSignalValueVariables.GetValue(hilOutPort), 
        outPortData.GenerateTRCSignalValueVariables.IsSettable(hilOutPort));
      SetParameter(hilOutPortRelatedOnChannelB, outPortData.IsUsedAsAliveCounter, outPortData.IsUsedAsAliveCounter.GetValue(hilOutPort), 
        outPortData.IsUsedAsAliveCounter.IsSettable(hilOutPort));
      SetParameter(hilOutPortRelatedOnChannelB, outPortData.SLBlockGeneration, outPortData.SLBlockGeneration.GetValue(hilOutPort), 
        outPortData.SLBlockGeneration.IsSettable(hilOutPort));

      SetParameter(hilOutPortRelatedOnChannelB, outPortData.TXPayloadLengthPort, outPortData.TXPayloadLengthPort.GetValue(hilOutPort),
        outPortData.TXPayloadLengthPort.IsSettable(hilOutPort));
    }

    /// <summary>
    /// Copies value and settability for each accessor in the given order. An empty list copies
    /// nothing.
    /// </summary>
    private static void CopyParameters(IObjectBase sourceElement, IObjectBase destElement, params IDataAccessor<object>[] parameterAccessors)
    {
      foreach (IDataAccessor<object> accessor in parameterAccessors)
      {
        SetParameter(destElement, accessor, accessor.GetValue(sourceElement), accessor.IsSettable(sourceElement));
      }
    }

    #endregion

    #endregion
  }
}
