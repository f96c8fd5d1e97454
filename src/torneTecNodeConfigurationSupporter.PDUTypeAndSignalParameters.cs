/*
 * Fills in FlexRay settings on bus-configuration (HIL) objects from K-matrix data: the key slot
 * type of a PDU and whether the user may change it, the initial coded and physical values of a
 * signal, and the ignore-update-bit flag of a frame. Each public method reads K-matrix frame,
 * signal or coding data and writes values and settable flags into `this.busCfgData`. The K-matrix
 * side comes from a caller-supplied `IKMatrixEntities` when one is given and otherwise from
 * `this.kMatrixData`. `ConfigureFlexRayPDUType` relies on `IsKeySlotUsagePossible` to decide
 * whether sync or startup types may be assigned at all.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    using System;
    using System.Linq;
    using TorneTec.Hbc.Data;
    using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
    using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
    using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;

    /// <summary>
    /// A class that supports the node configuration.
    /// </summary>
    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
    {
        #region IdSPACENodeConfigurationSupporter implementation

        /// <summary>
        /// Configures the FlexRay key slot type of a PDU from <see cref="IObjectBase"/>.
        /// </summary>
        /// <param name="ECUFrame">A K Matrix frame as <see cref="IObjectBase"/>.</param>
        /// <param name="HILPDU">A Bus Configuration frame as <see cref="IObjectBase"/></param>
        /// <param name="kMatrixEntityIfc">K matrix data IKMatrixEntities interface as <see cref="IKMatrixEntities"/></param>
        public void ConfigureFlexRayPDUType(IObjectBase ECUFrame, IObjectBase HILPDU, IKMatrixEntities kMatrixEntityIfc)
        {
            #region Variables

            // A null `kMatrixEntityIfc` falls back to the instance's own K-matrix data, so the
            // frame may come from a different K-matrix than the one held by this object.
            IKMatrixFrameData kMatrixFrameData = kMatrixEntityIfc?.Frame.Data ?? this.kMatrixData.Entities.Frame.Data;
            IBusCfgLPDUData busCfgLPDUData = this.busCfgData.Entities.LPDU.Data;

            // Computed once up front because it gates both the startup and the sync branch below.
            bool isKeyOrCouplingFramePossible = this.IsKeySlotUsagePossible(HILPDU);

            #endregion

            #region Content

            // Comparing the nullable flags with `== true` makes a null flag count as false.
            // Startup is tested before sync, so a frame that is both sync and startup gets
            // `e_Startup`. Example: sync=true and startup=null gives `e_Sync`.
            if (kMatrixFrameData.IsSyncFrame.GetValue(ECUFrame) == true && kMatrixFrameData.IsStartUpFrame.GetValue(ECUFrame) == true && isKeyOrCouplingFramePossible)
            {
                busCfgLPDUData.FlexRayKeyFrameType.SetValue(HILPDU, EFlexRayKeySlotType.e_Startup);
            }
            else if (kMatrixFrameData.IsSyncFrame.GetValue(ECUFrame) == true && isKeyOrCouplingFramePossible)
            {
                busCfgLPDUData.FlexRayKeyFrameType.SetValue(HILPDU, EFlexRayKeySlotType.e_Sync);
            }
            else
            {
                // Reached for frames that are not sync frames, and for sync frames whose key slot
                // usage is not possible.
                busCfgLPDUData.FlexRayKeyFrameType.SetValue(HILPDU, EFlexRayKeySlotType.e_Null);
            }

            // Only the first top node and its first cluster are used, and `First` throws if either
            // is missing.
            IObjectBase topNode = this.busCfgData.Entities.Root.TopNodes.First();
            IBusCfgRootRelations busCfgRootRelations = this.busCfgData.Entities.Root.Relations;

            IObjectBase hilCluster = busCfgRootRelations.IsParentOfBusCfgCluster.Children(topNode).First();

            // Check if Static SlotId appropriate or part of not key frame explicitly defined to be on static segment
            uint totalStaticSlots = Convert.ToUInt32(this.busCfgData.Entities.Cluster.Data.GNumberOfStaticSlots.GetValue(hilCluster), formatProvider);
            // `.Value` throws `InvalidOperationException` when the frame has no slot id. In the
            // comparison below, the `int` and the `uint` are both widened to `long`.
            int frameSlotId = kMatrixFrameData.SlotId.GetValue(ECUFrame).Value;

            // Example: with 60 static slots, slot 42 lies in the static segment and may stay
            // settable, while slot 61 falls through to the non-settable case.
            if (frameSlotId <= totalStaticSlots)
            {
                EFrameContentType? frameType = kMatrixFrameData.FrameContentType.GetValue(ECUFrame);
                // A frame with no content type also passes this test, so in the static segment
                // only a coupling message is left unsettable.
                if (frameType != EFrameContentType.e_CouplingMessage
                    || frameType == null)
                {
                    busCfgLPDUData.FlexRayKeyFrameType.SetSettable(HILPDU, true);
                    return;
                }
            }

            // Reached for frames in the dynamic segment and for coupling messages in the static
            // segment.
            busCfgLPDUData.FlexRayKeyFrameType.SetSettable(HILPDU, false);
            #endregion
        }

        /// <summary>
        /// Key Slot usage is possible or not
        /// </summary>
        /// <param name="HILPDU">HILPDU as <see cref="IObjectBase"/></param>
        /// <returns>Key Slot usage as bool</returns>
        private bool IsKeySlotUsagePossible(IObjectBase HILPDU)
        {
            IBusCfgOutPortRelations cfgOutPortRelations = this.busCfgData.Entities.OutPort.Relations;
            IBusCfgAbstractPortData CfgAbstractPortData = this.busCfgData.Entities.AbstractPort.Data;
            IBusCfgPortMembershipData CfgPortMembershipData = this.busCfgData.Entities.PortMembership.Data;
            IBusCfgFrameRelations busCfgFrameRelations = this.busCfgData.Entities.Frame.Relations;
            IBusCfgECUMembershipRelations busCfgECUMembershipRelations = this.busCfgData.Entities.ECUMembership.Relations;
            IBusCfgECUMembershipData busCfgECUMembershipData = this.busCfgData.Entities.ECUMembership.Data;

            // A PDU with no out port, or an out port with no ECU membership, falls through to the
            // final `return true`.
            IObjectBase outPort = busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(HILPDU)
                                                       .FirstOrDefault();

            if (outPort != null)
            {
                IObjectBase ECUMembership = cfgOutPortRelations.IsChildOfBusCfgECUMembership.Children(outPort)
                                                                .FirstOrDefault();

                if (ECUMembership != null)
                {
                    var abstractPorts = busCfgECUMembershipRelations.IsParentOfBusCfgPortMembership.Children(ECUMembership);
                    // True when any port membership under the ECU membership carries a `HilPortID`
                    // equal to the out port's `Id`.
                    var matchingPort = abstractPorts.Any(el => CfgPortMembershipData.HilPortID.GetValue(el).Equals(CfgAbstractPortData.Id.GetValue(outPort)));

                    // Key slots are allowed either through a matching port or when the ECU
                    // membership's disable mode is `e_ECUAndChannel`.
                    return matchingPort == true ||
                        (busCfgECUMembershipData.ECUDisableMode.GetValue(ECUMembership).Equals(EECUDisableMode.e_ECUAndChannel));
                }
            }

            return true;
        }

        /// <summary>
        /// Set initial signal parameters
        /// </summary>
        /// <param name="ECUFrame">ECUFrame as <see cref="IObjectBase"/></param>
        /// <param name="HILSignal">HILSignal as <see cref="IObjectBase"/></param>
        public void SetInitialSignalParameters(IObjectBase ECUFrame, IObjectBase HILSignal)
        {
            // Passing nulls makes the full overload take the signal from the HIL signal's
            // `ECUSignalRef` and use the instance's own K-matrix data.
            this.SetInitialSignalParameters(ECUFrame, HILSignal, null, null);
        }

        /// <summary>
        /// Set initial signal parameters
        /// </summary>
        /// <param name="ECUFrame">ECU Frame <see cref="IObjectBase"/></param>
        /// <param name="HILSignal">HIL signal <see cref="IObjectBase"/></param>
        /// <param name="EcuSignalToUse">ECU signal to use as <see cref="IObjectBase"/></param>
        /// <param name="kMatrixEntitiesIfc">kMatrixEntitiesIfc as <see cref="IKMatrixEntities"/></param>
        public void SetInitialSignalParameters(IObjectBase ECUFrame, IObjectBase HILSignal, IObjectBase EcuSignalToUse, IKMatrixEntities kMatrixEntitiesIfc)
        {
            // Local Variables
            IBusCfgSignalData busCfgSignalData = this.busCfgData.Entities.Signal.Data;
            IBusCfgSignalRelations busCfgSignalRelations = this.busCfgData.Entities.Signal.Relations;
            // Each K-matrix accessor independently falls back to `this.kMatrixData` when no
            // entities interface is supplied.
            IKMatrixSignalRelations kMatrixSignalRelations = kMatrixEntitiesIfc?.Signal.Relations ?? this.kMatrixData.Entities.Signal.Relations;
            IKMatrixSignalData kMatrixSignalData = kMatrixEntitiesIfc?.Signal.Data ?? this.kMatrixData.Entities.Signal.Data;
            IKMatrixCodingData kMatrixCodingData = kMatrixEntitiesIfc?.Coding.Data ?? this.kMatrixData.Entities.Coding.Data;
            // Get SignalElement of imported signal
            IObjectBase signalElement = EcuSignalToUse ?? busCfgSignalRelations.ECUSignalRef.Children(HILSignal).First();
            // `First` throws if the signal element has no coding child. Both branches below need
            // this coding.
            IObjectBase kMatrixCoding = kMatrixSignalRelations.IsParentOfKMatrixCoding.Children(signalElement).First();

            #region Testing

            // Check if XCP frame
            if (this.IsFrameUsedForXCP(ECUFrame))
            {
                // Set Validity Port to False
                busCfgSignalData.ValidityPort.SetSettable(HILSignal, false);
                // XCP frames get a fixed, locked configuration: no validity port and zero coded
                // values.
                busCfgSignalData.ValidityPort.SetValue(HILSignal, false);

                // Set SignalCodedInitialValue
                busCfgSignalData.CodedInitialValue.SetValue(HILSignal, Convert.ToUInt64(0, formatProvider));
                // The coded values must be written before the physical values below, because those
                // are computed from the coded values read back with `GetValue`.
                busCfgSignalData.CodedInitialValue.SetSettable(HILSignal, false);

                // Set SignalCodedDefaultValue
                busCfgSignalData.CodedDefaultValue.SetValue(HILSignal, Convert.ToUInt64(0, formatProvider));
                busCfgSignalData.CodedDefaultValue.SetSettable(HILSignal, false);

                // Set SignalPhysicalInitialValue
                busCfgSignalData.PhysicalInitialValue.SetValue(HILSignal, ParametersConfigurator.GetPhysicalValue(busCfgSignalData.CodedInitialValue.GetValue(HILSignal), kMatrixCoding, this.kMatrixData));
                // `GetPhysicalValue` is always given `this.kMatrixData`, even when
                // `kMatrixEntitiesIfc` was supplied.
                busCfgSignalData.PhysicalInitialValue.SetSettable(HILSignal, false);

                // Set SignalPhysicalDefaultValue
                busCfgSignalData.PhysicalDefaultValue.SetValue(HILSignal, ParametersConfigurator.GetPhysicalValue(busCfgSignalData.CodedDefaultValue.GetValue(HILSignal), kMatrixCoding, this.kMatrixData));
                busCfgSignalData.PhysicalDefaultValue.SetSettable(HILSignal, false);
            }
            else
            {
                // Set Validity Port
                bool? invalidValueCorrectness = kMatrixCodingData.InvalidValueCorrectness.GetValue(kMatrixCoding);

                // Only an explicit false locks the validity port. A null or true value leaves both
                // its settable flag and its value as they were.
                if (invalidValueCorrectness == false)
                {
                    busCfgSignalData.ValidityPort.SetSettable(HILSignal, false);
                }

                // Set CodedInitialValue and CodedDefaultValue
                if (kMatrixSignalData.CodedDefaultValue.GetValue(signalElement) != null)
                {
                    // Both the initial and the default coded value come from the K-matrix coded
                    // default value. Their settable flags are left unchanged in this branch.
                    busCfgSignalData.CodedInitialValue.SetValue(HILSignal, kMatrixSignalData.CodedDefaultValue.GetValue(signalElement));
                    busCfgSignalData.CodedDefaultValue.SetValue(HILSignal, kMatrixSignalData.CodedDefaultValue.GetValue(signalElement));
                }
                else
                {
                    // Without a K-matrix default, both coded values start at 0.
                    busCfgSignalData.CodedInitialValue.SetValue(HILSignal, Convert.ToUInt64(0, formatProvider));
                    busCfgSignalData.CodedDefaultValue.SetValue(HILSignal, Convert.ToUInt64(0, formatProvider));
                }

                // Set SignalPhysicalInitialValue , SignalPhysicalDefaultValue  SignalDefaultSLDataType
                busCfgSignalData.DefaultSLDataType.SetSettable(HILSignal, (bool)kMatrixCodingData.IsPhysicalDataTypeUsable.GetValue(kMatrixCoding));
                // Reads back the coded initial value written just above, so this step depends on
                // that order.
                busCfgSignalData.PhysicalInitialValue.SetValue(HILSignal, ParametersConfigurator.GetPhysicalValue(busCfgSignalData.CodedInitialValue.GetValue(HILSignal), kMatrixCoding, this.kMatrixData));
                // The `(bool)` cast throws `InvalidOperationException` if
                // `IsPhysicalDataTypeUsable` is null. The same flag controls whether the data type
                // and both physical values are settable.
                busCfgSignalData.PhysicalInitialValue.SetSettable(HILSignal, (bool)kMatrixCodingData.IsPhysicalDataTypeUsable.GetValue(kMatrixCoding));
                busCfgSignalData.PhysicalDefaultValue.SetValue(HILSignal, ParametersConfigurator.GetPhysicalValue(busCfgSignalData.CodedDefaultValue.GetValue(HILSignal), kMatrixCoding, this.kMatrixData));
                busCfgSignalData.PhysicalDefaultValue.SetSettable(HILSignal, (bool)kMatrixCodingData.IsPhysicalDataTypeUsable.GetValue(kMatrixCoding));
            }
            #endregion
        }

        /// <summary>
        /// Set IgnoreUpdateBit parameter based on the hint from KMatrix
        /// </summary>
        /// <param name="HILFrame">HIL frame <see cref="IObjectBase"/></param>
        /// <param name="IgnoreUpdateBit">User hint to ignore updatebit</param>
        public void SetIgnoreUpdateBitParameter(IObjectBase HILFrame, bool IgnoreUpdateBit)
        {
            IBusCfgFrameData busCfgFrameData = this.busCfgData.Entities.Frame.Data;
            // The user's hint is applied only when the PDU has an update bit. Otherwise the flag
            // is locked and cleared to null, so the hint is discarded.
            if (this.HasPDUAnUpdateBit(HILFrame))
            {
                busCfgFrameData.IgnoreUpdateBit.SetSettable(HILFrame, true);
                busCfgFrameData.IgnoreUpdateBit.SetValue(HILFrame, IgnoreUpdateBit);
            }
            else
            {
                busCfgFrameData.IgnoreUpdateBit.SetSettable(HILFrame, false);
                busCfgFrameData.IgnoreUpdateBit.SetValue(HILFrame, null);
            }
        }
        #endregion
    }
}
