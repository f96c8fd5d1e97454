/*
 * Migrates the parameters of a node data structure to a newer layout by recomputing each affected
 * parameter's value and whether it stays configurable. UpdateVersion2_0Parameters runs three
 * passes: TRC-generation flags on HIL in-ports and out-ports, PDU-concept parameters on HIL
 * signals and ECU mappings, and then alignment of the RX payload length flag across in-ports that
 * share a mapping. Every write goes through SetParameter, which sets both the value and the
 * Configurable flag. The helpers index the first ECUMapping, SignalCoding or FlexRayCfg element
 * and cast raw parameter values directly, so those elements and typed values must exist.
 */
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    public partial class ProjectMigrator
    {
        /// <summary>
        /// Applies the three migration passes to the whole node data structure. No pass reads a
        /// parameter that another pass writes.
        /// </summary>
        public static void UpdateVersion2_0Parameters(IDataStructureSuperUser torneTecNodeData)
        {
            UpdateTRCGenerationParameters(torneTecNodeData);
            UpdatePDUConceptParameters(torneTecNodeData);
            SynchronizePayloadLengthPortParameterOfRxPDUs(torneTecNodeData);
        }

        private static void UpdatePDUConceptParameters(IDataStructureSuperUser torneTecNodeData)
        {
            // Every HIL signal gets its physical initial and default values recomputed.
            foreach (IElementSuperUser hilSignal in torneTecNodeData.GetElements(EElementType.HILSignal))
            {
                SetPhysicalValueParameters(hilSignal);
            }

            // The ECU mapping elements are treated as frames by the helpers below, which read
            // frame-level parameters such as the triggering type and the raw data generation flags
            // from them.
            foreach (IElementSuperUser hilExpFrame in torneTecNodeData.GetElements(EElementType.ECUMapping))
            {
                SetMaxNumberOfSLRawDataBytesParameter(hilExpFrame);
                SetInitSLModelStartEnableParameters(hilExpFrame);
            }
        }

        /// <summary>
        /// Sets DefaultSLDataType to PhysicalValue only when the caller asks for physical defaults
        /// and the signal's coding allows it. The parameter stays configurable only when physical
        /// types are usable, so signals without that option are locked to RawValue. For example,
        /// with usePhysicalDataTypesAsDefault false and a usable coding, the value is RawValue and
        /// the user can still change it.
        /// </summary>
        public static void UpdateDefaultSLDataTypeParameters(IDataStructureSuperUser torneTecNodeData, bool usePhysicalDataTypesAsDefault)
        {
            EDataTypeTypes activationValue;
            foreach (IElementSuperUser hilSignal in torneTecNodeData.GetElements(EElementType.HILSignal))
            {
                if (usePhysicalDataTypesAsDefault && IsPhysicalDataTypeUsable(hilSignal))
                {
                    activationValue = EDataTypeTypes.PhysicalValue;
                }
                else
                {
                    activationValue = EDataTypeTypes.RawValue;
                }
                SetParameter(hilSignal, "DefaultSLDataType", activationValue, IsPhysicalDataTypeUsable(hilSignal));
            }
        }

        /// <summary>
        /// Dynamic frames are left untouched. For static frames, both start enables are set to
        /// true. The hardware enable is locked for key frames, while the software enable always
        /// stays configurable.
        /// </summary>
        private static void SetInitSLModelStartEnableParameters(IElementSuperUser hilFrame)
        {
            if (IsStatic(hilFrame))
            {
                SetParameter(hilFrame, "InitSLModelStartHWEnable", true, !IsKeyFrame(hilFrame));
                SetParameter(hilFrame, "InitSLModelStartSWEnable", true, true);
            }
        }

        /// <summary>
        /// The maximum raw data byte count is copied from the referenced ECU frame's PayloadLength
        /// when TX or RX raw data generation is on. Otherwise it is cleared to null and locked.
        /// </summary>
        private static void SetMaxNumberOfSLRawDataBytesParameter(IElementSuperUser hilFrame)
        {
            if (IsTXOrRXRawDataAccess(hilFrame))
            {
                SetParameter(hilFrame, "MaxNumberOfSLRawDataBytes", GetPayloadLength(hilFrame), true);
            }
            else
            {
                SetParameter(hilFrame, "MaxNumberOfSLRawDataBytes", null, false);
            }
        }

        /// <summary>
        /// The physical values are derived from the coded initial and default values through
        /// GetPhysicalValue. When the coding has no physical type, they are cleared and locked so
        /// they stay out of use.
        /// </summary>
        private static void SetPhysicalValueParameters(IElementSuperUser hilSignal)
        {
            if (IsPhysicalDataTypeUsable(hilSignal))
            {
                SetParameter(hilSignal, "PhysicalInitialValue", GetPhysicalValue(hilSignal.GetParameter("CodedInitialValue").Value), true);
                SetParameter(hilSignal, "PhysicalDefaultValue", GetPhysicalValue(hilSignal.GetParameter("CodedDefaultValue").Value), true);
            }
            else
            {
                SetParameter(hilSignal, "PhysicalInitialValue", null, false);
                SetParameter(hilSignal, "PhysicalDefaultValue", null, false);
            }
        }

        /// <summary>
        /// In-ports and out-ports share the common flags. Only in-ports get signal status and PDU
        /// receive status flags, and only out-ports get alive counter and TX control flags.
        /// </summary>
        private static void UpdateTRCGenerationParameters(IDataStructureSuperUser torneTecNodeData)
        {
            foreach (IElementSuperUser hilInPort in GetAllHilInPorts(torneTecNodeData))
            {
                SetCommonGenerateTRCVariables(hilInPort, torneTecNodeData);
                SetGenerateTRCSignalStatusVariables(hilInPort, torneTecNodeData);
                SetGenerateTRCPDUReceiveStatusVariables(hilInPort, torneTecNodeData);
            }
            foreach (IElementSuperUser hilOutPort in GetAllHilOutPorts(torneTecNodeData))
            {
                SetCommonGenerateTRCVariables(hilOutPort, torneTecNodeData);
                SetGenerateTRCSignalAliveCounterVariables(hilOutPort, torneTecNodeData);
                SetGenerateTRCPDUTXControlVariables(torneTecNodeData, hilOutPort);
            }
        }

        /// <summary>
        /// Each of these helpers works on the port's first ECUMapping child or on port-level
        /// parameters, so a port with no mapping fails here.
        /// </summary>
        private static void SetCommonGenerateTRCVariables(IElementSuperUser hilPort, IDataStructureSuperUser torneTecNodeData)
        {
            SetGenerateTRCSignalValueVariables(hilPort, torneTecNodeData);
            SetGenerateTRCSignalValidityVariables(hilPort);
            SetGenerateTRCPDUUpdateBitVariables(hilPort, torneTecNodeData);
            SetGenerateTRCPDURawDataVariables(hilPort);
            SetGenerateTRCPDUCRCVariables(hilPort);
        }

        private static void SetGenerateTRCPDUTXControlVariables(IDataStructureSuperUser torneTecNodeData, IElementSuperUser hilPort)
        {
            // TX control generation is reset to false. It is locked whenever the port's frame
            // carries XCP content and an XCP master is defined.
            SetParameter(hilPort, "GenerateTRCPDUTXControlVariables", false, !IsHilPortUsedForXCP(hilPort, torneTecNodeData));
        }

        private static void SetGenerateTRCPDUReceiveStatusVariables(IElementSuperUser hilPort, IDataStructureSuperUser torneTecNodeData)
        {
            // Receive status generation follows the same XCP rule as TX control: it is reset to
            // false and locked for XCP frames.
            SetParameter(hilPort, "GenerateTRCPDUReceiveStatusVariables", false, !IsHilPortUsedForXCP(hilPort, torneTecNodeData));
        }

        private static void SetGenerateTRCSignalAliveCounterVariables(IElementSuperUser hilPort, IDataStructureSuperUser torneTecNodeData)
        {
            // The value is true only when signal variable generation and the alive counter role
            // are both set. It is configurable only for alive counter ports that are not used for
            // XCP.
            SetParameter(hilPort, "GenerateTRCSignalAliveCounterVariables", (GetGenerateTRCSignalVariable(hilPort) && GetIsUsedAsAliveCounter(hilPort)), GetIsUsedAsAliveCounter(hilPort) && !IsHilPortUsedForXCP(hilPort, torneTecNodeData));
        }

        private static void SetGenerateTRCSignalStatusVariables(IElementSuperUser hilPort, IDataStructureSuperUser torneTecNodeData)
        {
            // Status variables are generated only if both signal variable generation and the read
            // status port are enabled.
            SetParameter(hilPort, "GenerateTRCSignalStatusVariables", GetGenerateTRCSignalVariable(hilPort) && GetGenerateReadStatusPort(hilPort), !IsHilPortUsedForXCP(hilPort, torneTecNodeData));
        }

        private static void SetGenerateTRCPDUCRCVariables(IElementSuperUser hilPort)
        {
            // CRC generation is reset to false. It is offered for configuration only when the
            // mapped frame has a CRC algorithm id for the port's direction.
            SetParameter(hilPort, "GenerateTRCPDUCRCVariables", false, IsUsedForCRC(hilPort));
        }

        private static void SetGenerateTRCPDURawDataVariables(IElementSuperUser hilPort)
        {
            // The value copies the port's frame variable flag. Configurability mirrors the
            // Configurable flag of the mapped frame's TX or RX raw data generation parameter, so
            // the two stay in step.
            SetParameter(hilPort, "GenerateTRCPDURawDataVariables", GetGenerateTRCFrameVariable(hilPort), GetRawDataAccessParameter(hilPort).Configurable);
        }

        private static void SetGenerateTRCPDUUpdateBitVariables(IElementSuperUser hilPort, IDataStructureSuperUser torneTecNodeData)
        {
            // The update bit flag is reset to false. It is configurable only if some PDU in the
            // port's first mapped frame has an update bit position and the frame is not used for
            // XCP.
            SetParameter(hilPort, "GenerateTRCPDUUpdateBitVariables", false, HasPDUAnUpdateBit(hilPort.GetChildren(EElementType.ECUMapping)[0]) && !IsHilPortUsedForXCP(hilPort, torneTecNodeData));
        }

        private static void SetGenerateTRCSignalValidityVariables(IElementSuperUser hilPort)
        {
            // A port without a signal mapping has no validity port, so the value becomes false and
            // is locked.
            SetParameter(hilPort, "GenerateTRCSignalValidityVariables", (GetGenerateTRCSignalVariable(hilPort) && GetGenerateValidityPort(hilPort)), GetGenerateValidityPort(hilPort));
        }

        private static void SetGenerateTRCSignalValueVariables(IElementSuperUser hilPort, IDataStructureSuperUser torneTecNodeData)
        {
            SetParameter(hilPort, "GenerateTRCSignalValueVariables", GetGenerateTRCSignalVariable(hilPort), !IsHilPortUsedForXCP(hilPort, torneTecNodeData));
        }

        /// <summary>
        /// For each ECU mapping, if any parent HIL in-port has RXPayloadLengthPort enabled, all of
        /// its parent in-ports are enabled. For example, three in-ports with false, true, false all
        /// end up true. The pass only raises the flag and never clears it.
        /// </summary>
        private static void SynchronizePayloadLengthPortParameterOfRxPDUs(IDataStructureSuperUser torneTecNodeData)
        {
            IEnumerable<IElement> hilInFrames;
            foreach (IElementSuperUser hilRxPDU in torneTecNodeData.GetElements(EElementType.ECUMapping))
            {
                hilInFrames = hilRxPDU.GetParents(EElementType.HILInPort);
                if (IsAtLeastOneParameterOfHilInPortsTrue(hilInFrames, "RXPayloadLengthPort"))
                {
                    foreach (IElement hilInFrame in hilInFrames)
                    {
                        hilInFrame.GetParameter("RXPayloadLengthPort").Value = true;
                    }
                }
            }
        }

        private static bool IsAtLeastOneParameterOfHilInPortsTrue(IEnumerable<IElement> hilInPorts, string parameterName)
        {
            foreach (IElement hilPort in hilInPorts)
            {
                // A null or non-boolean value counts as false instead of throwing.
                if (hilPort.GetParameter(parameterName).Value as bool? ?? false)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsPhysicalDataTypeUsable(IElementSuperUser hilSignal)
        {
            // The signal must reference an ECU signal that has at least one SignalCoding child.
            // Only the first coding is consulted.
            IElement ecuSignal = hilSignal.GetParameter("ECUSignalRef").Value as IElement;
            IElement sigCoding = ecuSignal.GetChildren(EElementType.SignalCoding)[0];
            return (bool)sigCoding.GetParameter("IsPhysicalDataTypeUsable").Value;
        }

        private static Object GetPayloadLength(IElementSuperUser hilFrame)
        {
            // The payload length is returned as the raw object and is not converted, so its stored
            // type carries straight into MaxNumberOfSLRawDataBytes.
            IElement ecuFrame = hilFrame.GetParameter("ECUFrameRef").Value as IElement;
            return ecuFrame.GetParameter("PayloadLength").Value;
        }

        private static bool IsTXOrRXRawDataAccess(IElementSuperUser hilFrame)
        {
            // Both flags must hold boolean values, because the direct casts throw on null.
            return (bool)hilFrame.GetParameter("TXRawDataSLGeneration").Value || (bool)hilFrame.GetParameter("RXRawDataSLGeneration").Value;
        }

        private static bool IsKeyFrame(IElementSuperUser hilFrame)
        {
            EFlexRayKeySlotType keySlotType = (EFlexRayKeySlotType)hilFrame.GetParameter("FlexRayKeyFrameType").Value;
            // Any key slot type other than None marks a key frame.
            return keySlotType != EFlexRayKeySlotType.None;
        }

        private static bool IsStatic(IElementSuperUser hilFrame)
        {
            // Only the StaticSingle and StaticDouble triggering types count as static.
            return (EFrameTriggeringType)hilFrame.GetParameter("FrameTriggeringType").Value == EFrameTriggeringType.StaticSingle || (EFrameTriggeringType)hilFrame.GetParameter("FrameTriggeringType").Value == EFrameTriggeringType.StaticDouble;
        }

        private static bool IsUsedForCRC(IElementSuperUser hilPort)
        {
            // The direction is chosen by port type: out-ports use the TX algorithm id, and every
            // other port type uses the RX one. A null id means no CRC.
            string parameterName = hilPort.Type == EElementType.HILOutPort ? "TXCRCAlgorithmId" : "RXCRCAlgorithmId";
            return hilPort.GetChildren(EElementType.ECUMapping)[0].GetParameter(parameterName).Value != null;
        }

        private static IParameter GetRawDataAccessParameter(IElementSuperUser hilPort)
        {
            IElement ecuFrame = hilPort.GetChildren(EElementType.ECUMapping)[0];
            // The same direction rule as in IsUsedForCRC selects between the TX and RX raw data
            // generation parameter.
            if (hilPort.Type == EElementType.HILOutPort)
            {
                return ecuFrame.GetParameter("TXRawDataSLGeneration");
            }
            else
            {
                return ecuFrame.GetParameter("RXRawDataSLGeneration");
            }
        }

        private static bool IsHilPortUsedForXCP(IElementSuperUser hilPort, IDataStructureSuperUser torneTecNodeData)
        {
            return IsFrameUsedForXCP(hilPort.GetChildren(EElementType.ECUMapping)[0], torneTecNodeData);
        }

        private static bool IsFrameUsedForXCP(IElement ECUFrame, IDataStructureSuperUser torneTecNodeData)
        {
            // A frame counts as XCP only when an XCP master node id is set on the first FlexRayCfg
            // element and the frame's content type is an XCP type.
            return IsXCPMasterDefined(torneTecNodeData) && IsXCPContentType(ECUFrame);
        }

        private static bool IsXCPContentType(IElement ECUFrame)
        {
            EFrameContentType containedPDUsContentType = (EFrameContentType)ECUFrame.GetParameter("FrameContentType").Value;
            // Only XCPInAndXCPOut and XCPOut count as XCP here, and every other content type
            // returns false.
            return containedPDUsContentType == EFrameContentType.XCPInAndXCPOut || containedPDUsContentType == EFrameContentType.XCPOut;
        }

        private static bool IsXCPMasterDefined(IDataStructureSuperUser torneTecNodeData)
        {
            return torneTecNodeData.GetElements(EElementType.FlexRayCfg)[0].GetParameter("XCPMasterNodeId").Value != null; 
        }

        private static bool HasPDUAnUpdateBit(IElement HILFrame)
        {
            // The mapping element is followed through ECUFrameRef to the ECU frame, whose PDU
            // mappings hold the update bit positions.
            IElement ecuFrame = (IElement)HILFrame.GetParameter("ECUFrameRef").Value;
            foreach (IElement pdu in ecuFrame.GetChildren(EElementType.PDUMapping))
            {
                if (pdu.GetParameter("PDUUpdateBitPosition").Value != null)
                {
                    // The position is converted with the invariant culture, so a stored string or
                    // number both work. Negative positions mean no update bit: "-1" gives -1 and
                    // is skipped, while "3" returns true.
                    int bitPosition = Convert.ToInt32(pdu.GetParameter("PDUUpdateBitPosition").Value, CultureInfo.InvariantCulture);
                    if (bitPosition > -1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool GetGenerateReadStatusPort(IElementSuperUser hilPort)
        {
            return (bool)hilPort.GetParameter("ReadStatusPort").Value;
        }

        private static bool GetIsUsedAsAliveCounter(IElementSuperUser hilPort)
        {
            return (bool)hilPort.GetParameter("IsUsedAsAliveCounter").Value;
        }

        private static bool GetGenerateValidityPort(IElementSuperUser hilPort)
        {
            IElement hilSignal = GetHilSignal(hilPort);
            // A missing signal yields false without reading ValidityPort.
            return hilSignal != null && (bool)hilSignal.GetParameter("ValidityPort").Value;
        }

        private static IElement GetHilSignal(IElementSuperUser hilPort)
        {
            IList<IElement> signalMappings = hilPort.GetChildren(EElementType.SignalMapping);
            if (signalMappings != null && signalMappings.Count > 0)
            {
                // Only the first signal mapping and its first HILSignal parent are used, even if a
                // port maps several signals.
                return signalMappings[0].GetParents(EElementType.HILSignal)[0];
            }
            return null;
        }

        private static bool GetGenerateTRCSignalVariable(IElementSuperUser hilPort)
        {
            return (bool)hilPort.GetParameter("GenerateTRCSignalVariable").Value;
        }

        private static bool GetGenerateTRCFrameVariable(IElementSuperUser hilPort)
        {
            return (bool)hilPort.GetParameter("GenerateTRCFrameVariable").Value;
        }

        private static IEnumerable<IElementSuperUser> GetAllHilOutPorts(IDataStructureSuperUser torneTecNodeData)
        {
            return torneTecNodeData.GetElements(EElementType.HILOutPort);
        }

        private static IEnumerable<IElementSuperUser> GetAllHilInPorts(IDataStructureSuperUser torneTecNodeData)
        {
            return torneTecNodeData.GetElements(EElementType.HILInPort);
        }

        /// <summary>
        /// The value is written before the Configurable flag. The parameter is expected to exist on
        /// the element, since neither step checks for null.
        /// </summary>
        private static void SetParameter(IElementSuperUser element, string parameterName, object value, bool configurable)
        {
            IParameter parameter = element.GetParameter(parameterName);
            parameter.Value = value;
            parameter.Configurable = configurable;
        }
    }
}
