/*
 * Checks FlexRay protocol parameter values against fixed inclusive bounds and reports each failure
 * as an error message. Each entry point builds one RangeCheck that holds the message callback, the
 * silent flag, the sender, the CC type and the element whose values are read. It then runs the
 * accessor of every parameter through Range. Range reads the value, compares it as a double and
 * sends a message only when the value lies outside the bounds. Nothing is returned, so the
 * messages sent are the only outcome.
 */
using System;
using System.Globalization;
using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// Checks the protocol parameters of the cluster and of a communication controller against the ranges
    /// of the FlexRay Protocol Specification 2.1, which the AC1/AC2 controllers implement.
    /// </summary>
    internal static class FlexRayProtocol2_1ParametersCheck
    {
        /// <summary>
        /// Sends one message for each global (cluster) protocol parameter out of its range, none in silent mode.
        /// </summary>
        internal static void CheckGlobalProtocolParameters(IBusCfgData busCfgData, SendMessage sendMessage, bool silentMode,
            torneTecNodeConfigurationSupporter sender, string ccType, IObjectBase cluster)
        {
            IBusCfgClusterData data = busCfgData.Entities.Cluster.Data;
            // The cluster object is the element every accessor below reads from; one RangeCheck
            // serves all checks of this call.
            var check = new RangeCheck { SendMessage = sendMessage, SilentMode = silentMode, Sender = sender, CCType = ccType, Element = cluster };

            // Bounds are inclusive, and each check runs on its own, so one call can send several
            // messages: GColdStartAttempts of 2 or 31 passes, while 1 or 32 sends one message.
            check.Range(data.GColdStartAttempts, 2, 31);
            check.Range(data.GdActionPointOffset, 1, 63);
            check.Range(data.GdCASRxLowMax, 67, 99);
            check.Range(data.GdDynamicSlotIdlePhase, 0, 2);
            check.Range(data.GdMinislot, 2, 63);
            check.Range(data.GdMinislotActionPointOffset, 1, 31);
            check.Range(data.GdStaticSlot, 4, 661);
            check.Range(data.GdSymbolWindow, 0, 142);
            check.Range(data.GdTSSTransmitter, 3, 15);
            check.Range(data.GdWakeupSymbolRxIdle, 14, 59);
            check.Range(data.GdWakeupSymbolRxLow, 11, 59);
            check.Range(data.GdWakeupSymbolRxWindow, 76, 301);
            check.Range(data.GdWakeupSymbolTxIdle, 45, 180);
            check.Range(data.GdWakeupSymbolTxLow, 15, 60);
            check.Range(data.GListenNoise, 2, 16);
            check.Range(data.GMacroPerCycle, 10, 16000);
            check.Range(data.GMaxWithoutClockCorrectionPassive, 1, 15);
            // The lower bound is this cluster's own GMaxWithoutClockCorrectionPassive, or 1 when
            // that is unset. With passive 5, a fatal value of 3 is reported. With passive 20,
            // which is already out of range, the bounds become 20..15, so every set fatal value is
            // reported as well.
            check.Range(data.GMaxWithoutClockCorrectionFatal, Convert.ToDouble(data.GMaxWithoutClockCorrectionPassive.GetValue(cluster) ?? 1u, CultureInfo.InvariantCulture), 15);
            check.Range(data.GNetworkManagementVectorLength, 0, 12);
            check.Range(data.GNumberOfMinislots, 0, 7986);
            check.Range(data.GNumberOfStaticSlots, 2, 1023);
            check.Range(data.GOffsetCorrectionStart, 9, 15999);
            check.Range(data.GPayloadLengthStatic, 0, 127);
            check.Range(data.GSyncNodeMax, 2, 15);
            check.Range(data.GdNIT, 2, 805);
            check.Range(data.GdCycle, 0, 16000);
            check.Range(data.GdMacrotick, 1, 6);
        }

        /// <summary>
        /// Sends one message for each local protocol parameter of the communication controller out of its
        /// range, none in silent mode; the parameters of channel B only on a dual channel cluster.
        /// </summary>
        internal static void CheckLocalProtocolParameter(IBusCfgData busCfgData, SendMessage sendMessage, bool silentMode,
            torneTecNodeConfigurationSupporter sender, string ccType, IObjectBase cc, bool isDualChannelCluster)
        {
            IBusCfgCommunicationControllerData data = busCfgData.Entities.CommunicationController.Data;
            // The same check as for the cluster, but every value is read from the communication
            // controller object.
            var check = new RangeCheck { SendMessage = sendMessage, SilentMode = silentMode, Sender = sender, CCType = ccType, Element = cc };

            check.Range(data.PClusterDriftDamping, 0, 20);
            check.Range(data.PdAcceptedStartupRange, 0, 1875);
            check.Range(data.PDecodingCorrection, 14, 143);
            check.Range(data.PDelayCompensationA, 0, 200);
            check.Range(data.PdListenTimeout, 1284, 1283846);
            check.Range(data.PdMaxDrift, 2, 1923);
            check.Range(data.PExternOffsetCorrection, 0, 7);
            check.Range(data.PExternRateCorrection, 0, 7);
            check.Range(data.PKeySlotId, 0, 1023);
            check.Range(data.PLatestTx, 0, 7980);
            check.Range(data.PMacroInitialOffsetA, 2, 68);
            check.Range(data.PMicroInitialOffsetA, 0, 239);
            check.Range(data.PMicroPerCycle, 640, 640000);
            check.Range(data.POffsetCorrectionOut, 5, 15266);
            check.Range(data.PPayloadLengthDynMax, 0, 127);
            check.Range(data.PRateCorrectionOut, 2, 1923);
            check.Range(data.PWakeupPattern, 2, 63);
            // On a single-channel cluster the channel B values are not read at all, so
            // out-of-range B values give no message there.
            if (isDualChannelCluster)
            {
                check.Range(data.PDelayCompensationB, 0, 200);
                check.Range(data.PMacroInitialOffsetB, 2, 68);
                check.Range(data.PMicroInitialOffsetB, 0, 239);
            }
        }

        /// <summary>
        /// Sends the message for a parameter value out of its range.
        /// </summary>
        private class RangeCheck
        {
            internal SendMessage SendMessage;
            internal bool SilentMode;
            internal object Sender;
            internal string CCType;
            /// <summary>
            /// The object whose parameter values the accessors read.
            /// </summary>
            internal IObjectBase Element;

            internal void Range<T>(IDataAccessor<T> parameter, double min, double max)
            {
                object value = parameter.GetValue(this.Element);
                // Silent mode suppresses every message, and an unset (null) value is skipped
                // rather than reported, so only set values are ever checked.
                if (this.SilentMode || value == null)
                {
                    return;
                }
                // Converting to double lets one comparison serve every numeric value type.
                // InvariantCulture matters only for string values, so "1.5" reads the same on any
                // machine. A value that cannot be converted throws instead of being reported.
                double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (number < min || number > max)
                {
                    // The message carries the CC type, the parameter name taken from the
                    // accessor's "Name" information, the value as read (not the converted double)
                    // and both bounds.
                    this.SendMessage(MessageIDList.FlexRayProtocol2_1ParameterOutOfRange, MessagePriority.Error, this.Sender,
                        this.CCType, parameter.AdditionalInformation("Name"), value, min, max);
                }
            }
        }
    }
}
