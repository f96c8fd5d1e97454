/*
 * Checks whether a HIL-side FlexRay cluster and an ECU-side cluster agree on a fixed list of
 * cluster parameters, as one part of a partial node consistency checker class. The single method
 * reads each parameter through accessor objects taken from the shared busCfgData and kMatrixData
 * fields, and passes the two cluster objects it receives as the instances to read from. Values are
 * compared by their string forms, and a parameter that is null on either side is skipped. The
 * first mismatch found in the fixed order clears the result and, unless silenced, sends one
 * information message through m_SendMessage that names that parameter.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    using TorneTec.Hbc.Data;
    using System;
    using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
    using torneTec.FlexRayMM.MessageManager.Interfaces;
    using BusCfgClusterInterface = Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel.IBusCfgClusterData;
    using KMatrixClusterInterface = Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel.IKMatrixClusterData;

    /// <summary>
    /// torneTec-specific node consistency checker for the FlexRayConfigurationManager
    /// </summary>
    internal partial class torneTecNodeConsistencyChecker : IdSPACENodeConsistencyChecker
    {
        /// <summary>
        /// This function compares both clusters and returns a boolean value which specifies their equality
        /// </summary>
        /// <param name="HILCluster">HIL Cluster</param>
        /// <param name="ECUCluster">ECU Cluster</param>
        /// <param name="silentMode">boolean value which decides if a message should be displayed</param>
        /// <returns>Equality state</returns>
        private bool CompareClusterParameters(IObjectBase HILCluster, IObjectBase ECUCluster, bool silentMode)
        {
            // The accessor set comes from the class's bus-configuration data, not from the
            // HILCluster argument; the argument only selects which object GetValue reads. The
            // local hILCluster and the parameter HILCluster differ only in letter case, so edits
            // must keep them apart: the accessor goes before .GetValue and the cluster object goes
            // inside the parentheses.
            BusCfgClusterInterface hILCluster = busCfgData.Entities.Cluster.Data;
            // The ECU side is split the same way: the accessors come from kMatrixData and
            // ECUCluster is the instance that is read. Both accessor sets expose properties with
            // the same names, and each block below pairs them by those names.
            KMatrixClusterInterface eCUCluster = kMatrixData.Entities.Cluster.Data;
            // Starts true, so a pair with nothing comparable (every parameter null on one side or
            // the other) counts as equal. It only ever moves from true to false; nothing sets it
            // back to true.
            bool FlexRayClusterIsEqual = true;
            // A null HIL value skips the whole block, so the parameter neither passes nor fails.
            // Example: if BitCountingPolicy is null on the HIL cluster but set on the ECU cluster,
            // the result is unaffected and no message is sent.
            if (hILCluster.BitCountingPolicy.GetValue(HILCluster) != null)
            {
                // The ECU side has the same null guard, so a parameter counts only when both sides
                // hold a value; a value present on one side alone never causes a mismatch.
                if (eCUCluster.BitCountingPolicy.GetValue(ECUCluster) != null)
                {
                    // Both values are turned into strings and compared with string.Equals, which
                    // compares ordinally, so the match depends on the text and not on the runtime
                    // type. Example: a boxed int 64 and a boxed long 64 both give "64" and match,
                    // even though object.Equals would treat them as different. GetValue is called
                    // again here for each side, after the null check above.
                    if (FlexRayClusterIsEqual && !hILCluster.BitCountingPolicy.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.BitCountingPolicy.GetValue(ECUCluster).ToString()))
                    {
                        // The flag is cleared before the message is sent, so the method returns
                        // false whether or not a message goes out.
                        FlexRayClusterIsEqual = false;
                        // silentMode only suppresses the message; the returned value is the same
                        // either way, so a caller can make a silent call just to get the boolean.
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.BitCountingPolicy));
                    }
                }
            }
            // From here on, each block repeats the same guard, compare and report steps for the
            // next parameter. Because the comparison first tests FlexRayClusterIsEqual, the order
            // of the blocks decides which parameter is reported. If both BitCountingPolicy and
            // DynamicPartLength differ, only BitCountingPolicy is named and the call still returns
            // false.
            if (hILCluster.DynamicPartLength.GetValue(HILCluster) != null)
            {
                if (eCUCluster.DynamicPartLength.GetValue(ECUCluster) != null)
                {
                    // Once an earlier block has cleared the flag, this condition is false before
                    // either string is built, so ToString is not called on these values. The null
                    // guards above still run their GetValue reads, though.
                    if (FlexRayClusterIsEqual && !hILCluster.DynamicPartLength.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.DynamicPartLength.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.DynamicPartLength));
                    }
                }
            }
            // There is no numeric tolerance: values whose ToString forms differ in any character
            // count as different, even if they differ by one unit.
            if (hILCluster.GColdStartAttempts.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GColdStartAttempts.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GColdStartAttempts.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GColdStartAttempts.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        // The message carries MessageIDList.FlexRayClusterNotEqual at Information
                        // priority, with this checker as the sender. The accessor handed to
                        // GetParameterName is the only argument that changes between blocks, so a
                        // copied block must change it as well or the message will name the wrong
                        // parameter.
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GColdStartAttempts));
                    }
                }
            }
            // GListenNoise follows the same rule: it is reported only if every comparable
            // parameter above it matched.
            if (hILCluster.GListenNoise.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GListenNoise.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GListenNoise.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GListenNoise.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GListenNoise));
                    }
                }
            }
            // GMacroInitialOffset and GMacroPerCycle below are checked independently. The method
            // computes nothing from one value to check another; it only compares the same named
            // parameter across the two sides.
            if (hILCluster.GMacroInitialOffset.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GMacroInitialOffset.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GMacroInitialOffset.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GMacroInitialOffset.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GMacroInitialOffset));
                    }
                }
            }
            // A mismatch here also stops every later block from comparing or reporting, even when
            // those later parameters differ too.
            if (hILCluster.GMacroPerCycle.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GMacroPerCycle.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GMacroPerCycle.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GMacroPerCycle.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GMacroPerCycle));
                    }
                }
            }
            // The fatal and passive limits are separate accessors with separate blocks. A mismatch
            // in GMaxWithoutClockCorrectionFatal stops GMaxWithoutClockCorrectionPassive from
            // being compared or reported in the same call.
            if (hILCluster.GMaxWithoutClockCorrectionFatal.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GMaxWithoutClockCorrectionFatal.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GMaxWithoutClockCorrectionFatal.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GMaxWithoutClockCorrectionFatal.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GMaxWithoutClockCorrectionFatal));
                    }
                }
            }
            if (hILCluster.GMaxWithoutClockCorrectionPassive.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GMaxWithoutClockCorrectionPassive.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GMaxWithoutClockCorrectionPassive.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GMaxWithoutClockCorrectionPassive.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GMaxWithoutClockCorrectionPassive));
                    }
                }
            }
            // A null GNetworkManagementVectorLength on either side is skipped, so a cluster that
            // leaves it unset can still pass as equal.
            if (hILCluster.GNetworkManagementVectorLength.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GNetworkManagementVectorLength.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GNetworkManagementVectorLength.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GNetworkManagementVectorLength.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GNetworkManagementVectorLength));
                    }
                }
            }
            // GNumberOfMinislots, GNumberOfStaticSlots, GdStaticSlot and StaticPartLength are each
            // compared on their own. A match on one of them implies nothing here about the others.
            if (hILCluster.GNumberOfMinislots.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GNumberOfMinislots.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GNumberOfMinislots.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GNumberOfMinislots.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GNumberOfMinislots));
                    }
                }
            }
            if (hILCluster.GNumberOfStaticSlots.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GNumberOfStaticSlots.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GNumberOfStaticSlots.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GNumberOfStaticSlots.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GNumberOfStaticSlots));
                    }
                }
            }
            // Each block reads the HIL accessor first and the ECU accessor second. Swapping the
            // two sides would not change the boolean result, because string equality is symmetric,
            // but the message always names the parameter through the HIL accessor.
            if (hILCluster.GOffsetCorrectionStart.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GOffsetCorrectionStart.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GOffsetCorrectionStart.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GOffsetCorrectionStart.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GOffsetCorrectionStart));
                    }
                }
            }
            // GPayloadLengthStatic is handled like the rest. A leading zero or a different number
            // format in the string form would count as a mismatch, because the text and not the
            // number is compared.
            if (hILCluster.GPayloadLengthStatic.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GPayloadLengthStatic.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GPayloadLengthStatic.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GPayloadLengthStatic.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GPayloadLengthStatic));
                    }
                }
            }
            // A value that is only whitespace still takes part in the comparison, because only
            // null skips a parameter; an empty string on one side against text on the other is a
            // mismatch.
            if (hILCluster.GSyncNodeMax.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GSyncNodeMax.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GSyncNodeMax.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GSyncNodeMax.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GSyncNodeMax));
                    }
                }
            }
            // The parameters starting with Gd follow below in the same pattern. Adding a parameter
            // means adding a full block in the position where it should be reported, because that
            // position sets its priority against earlier mismatches.
            if (hILCluster.GdActionPointOffset.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdActionPointOffset.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdActionPointOffset.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdActionPointOffset.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdActionPointOffset));
                    }
                }
            }
            // For GdBit, both sides are again read twice: once for the null check and once for the
            // string comparison.
            if (hILCluster.GdBit.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdBit.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdBit.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdBit.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdBit));
                    }
                }
            }
            // GdCASRxLowMax is checked only if every comparable parameter above it matched;
            // otherwise the comparison is skipped after the null checks.
            if (hILCluster.GdCASRxLowMax.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdCASRxLowMax.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdCASRxLowMax.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdCASRxLowMax.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdCASRxLowMax));
                    }
                }
            }
            // Example trace: if GdCycle is the first differing parameter, the flag turns false
            // here, one message names GdCycle, and every later block only runs its null checks.
            if (hILCluster.GdCycle.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdCycle.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdCycle.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdCycle.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdCycle));
                    }
                }
            }
            if (hILCluster.GdDynamicSlotIdlePhase.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdDynamicSlotIdlePhase.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdDynamicSlotIdlePhase.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdDynamicSlotIdlePhase.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdDynamicSlotIdlePhase));
                    }
                }
            }
            // GdMacrotick is compared by string like the others, so the two sides must produce the
            // same text, not merely values of the same size.
            if (hILCluster.GdMacrotick.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdMacrotick.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdMacrotick.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdMacrotick.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdMacrotick));
                    }
                }
            }
            if (hILCluster.GdMinislot.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdMinislot.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdMinislot.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdMinislot.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdMinislot));
                    }
                }
            }
            // GdMinislotActionPointOffset is its own accessor, separate from GdActionPointOffset
            // above; the two blocks do not affect each other beyond the shared flag.
            if (hILCluster.GdMinislotActionPointOffset.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdMinislotActionPointOffset.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdMinislotActionPointOffset.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdMinislotActionPointOffset.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdMinislotActionPointOffset));
                    }
                }
            }
            // GdNIT and GdSampleClockPeriod below keep the same rule: null on either side means
            // skip, and a difference means false plus at most one message.
            if (hILCluster.GdNIT.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdNIT.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdNIT.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdNIT.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdNIT));
                    }
                }
            }
            if (hILCluster.GdSampleClockPeriod.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdSampleClockPeriod.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdSampleClockPeriod.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdSampleClockPeriod.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdSampleClockPeriod));
                    }
                }
            }
            // GdStaticSlot and GNumberOfStaticSlots above both reach the result only through the
            // shared flag.
            if (hILCluster.GdStaticSlot.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdStaticSlot.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdStaticSlot.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdStaticSlot.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdStaticSlot));
                    }
                }
            }
            if (hILCluster.GdSymbolWindow.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdSymbolWindow.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdSymbolWindow.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdSymbolWindow.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdSymbolWindow));
                    }
                }
            }
            // GdTSSTransmitter is the last of the parameters before the wakeup symbol group.
            if (hILCluster.GdTSSTransmitter.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdTSSTransmitter.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdTSSTransmitter.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdTSSTransmitter.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdTSSTransmitter));
                    }
                }
            }
            // The five wakeup symbol parameters are compared in a fixed order: RxIdle, RxLow,
            // RxWindow, TxIdle, TxLow. If an Rx parameter differs, no Tx parameter is compared or
            // reported in that call.
            if (hILCluster.GdWakeupSymbolRxIdle.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdWakeupSymbolRxIdle.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdWakeupSymbolRxIdle.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdWakeupSymbolRxIdle.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdWakeupSymbolRxIdle));
                    }
                }
            }
            if (hILCluster.GdWakeupSymbolRxLow.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdWakeupSymbolRxLow.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdWakeupSymbolRxLow.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdWakeupSymbolRxLow.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdWakeupSymbolRxLow));
                    }
                }
            }
            // GdWakeupSymbolRxWindow is compared only when GdWakeupSymbolRxIdle and
            // GdWakeupSymbolRxLow above matched or were skipped.
            if (hILCluster.GdWakeupSymbolRxWindow.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdWakeupSymbolRxWindow.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdWakeupSymbolRxWindow.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdWakeupSymbolRxWindow.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdWakeupSymbolRxWindow));
                    }
                }
            }
            if (hILCluster.GdWakeupSymbolTxIdle.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdWakeupSymbolTxIdle.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdWakeupSymbolTxIdle.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdWakeupSymbolTxIdle.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdWakeupSymbolTxIdle));
                    }
                }
            }
            // GdWakeupSymbolTxLow closes the wakeup group. The blocks after it compare parameters
            // that are not named with the G or Gd prefix.
            if (hILCluster.GdWakeupSymbolTxLow.GetValue(HILCluster) != null)
            {
                if (eCUCluster.GdWakeupSymbolTxLow.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.GdWakeupSymbolTxLow.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.GdWakeupSymbolTxLow.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.GdWakeupSymbolTxLow));
                    }
                }
            }
            // NumberOfCycles is compared by its string form. If the two sides store it as types
            // that print the same number, they match.
            if (hILCluster.NumberOfCycles.GetValue(HILCluster) != null)
            {
                if (eCUCluster.NumberOfCycles.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.NumberOfCycles.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.NumberOfCycles.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.NumberOfCycles));
                    }
                }
            }
            // Physical, PhysicalLayer and PhysicalVersion are three separate accessors. The
            // ordinal comparison makes letter case matter, so text values that differ only in case
            // count as a mismatch.
            if (hILCluster.Physical.GetValue(HILCluster) != null)
            {
                if (eCUCluster.Physical.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.Physical.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.Physical.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.Physical));
                    }
                }
            }
            if (hILCluster.PhysicalLayer.GetValue(HILCluster) != null)
            {
                if (eCUCluster.PhysicalLayer.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.PhysicalLayer.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.PhysicalLayer.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.PhysicalLayer));
                    }
                }
            }
            // PhysicalVersion is compared as text, so two values that print differently do not
            // match even if they mean the same thing.
            if (hILCluster.PhysicalVersion.GetValue(HILCluster) != null)
            {
                if (eCUCluster.PhysicalVersion.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.PhysicalVersion.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.PhysicalVersion.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.PhysicalVersion));
                    }
                }
            }
            // SingleChannelCRCSelection is compared through the text of its value, whatever type
            // GetValue returns for it.
            if (hILCluster.SingleChannelCRCSelection.GetValue(HILCluster) != null)
            {
                if (eCUCluster.SingleChannelCRCSelection.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.SingleChannelCRCSelection.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.SingleChannelCRCSelection.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.SingleChannelCRCSelection));
                    }
                }
            }
            // Speed is compared by its ToString form as well. If the two sides store it in ways
            // that print differently, they do not match.
            if (hILCluster.Speed.GetValue(HILCluster) != null)
            {
                if (eCUCluster.Speed.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.Speed.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.Speed.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.Speed));
                    }
                }
            }
            // StaticPartLength is the last parameter checked, so it can only be reported when
            // every earlier comparable parameter matched.
            if (hILCluster.StaticPartLength.GetValue(HILCluster) != null)
            {
                if (eCUCluster.StaticPartLength.GetValue(ECUCluster) != null)
                {
                    if (FlexRayClusterIsEqual && !hILCluster.StaticPartLength.GetValue(HILCluster).ToString().Equals(
                        eCUCluster.StaticPartLength.GetValue(ECUCluster).ToString()))
                    {
                        FlexRayClusterIsEqual = false;
                        if (!silentMode)
                            m_SendMessage(MessageIDList.FlexRayClusterNotEqual,
                                MessagePriority.Information, this, GetParameterName(hILCluster.StaticPartLength));
                    }
                }
            }
            // Returns false if at least one parameter is set on both sides with different text,
            // and true otherwise; at most one message is sent per call. Example: if every
            // parameter matches except GdCycle and Speed, the result is false and only GdCycle is
            // reported, because its block runs first.
            return FlexRayClusterIsEqual;
        }
    }
}
