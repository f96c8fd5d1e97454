/*
 * Reacts to parameter assignments on configuration elements and carries their effects into the
 * related bus configuration and K-matrix data. Each internal method receives the dynamic parameter
 * that was assigned and the element it was assigned on, and reads the new value with
 * parameter.GetValue(element). It then updates related data, such as coded and physical signal
 * values, configurability of port and frame parameters, key slot types of HIL frames, CC
 * memberships and mux PDU switch codes. The only state shared between calls is the IdAccessor
 * field and the helpers captured by the constructor. Every method returns true unless a CC
 * membership or consistency check reports otherwise. Invalid values are rejected with
 * ArgumentOutOfRangeException, in two handlers only after the stored parameter has been reset to a
 * fallback value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Internal.Handler;
using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Properties;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager.ParameterAccessLib
{
    /// <summary>
    /// Mapping functions: These functions are called as a reaction on parameter assignments on IObjectBase elements.
    /// </summary>
    internal class MappingFunctions
    {

        /// <summary>
        /// Reads an element's string Id. It is reassigned from the current bus configuration data
        /// at the start of each method that reads it, so no method depends on an earlier call
        /// having set it.
        /// </summary>
        private IDataAccessor<string> IdAccessor;

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public MappingFunctions(ParameterAccess owner, IFlexRayConfigurationManager configManager )
        {
            // The supporter is fetched once here and reused by most callbacks. Owner supplies the
            // parameter get/set, configurability, WCET and synchronizer helpers that the callbacks
            // rely on.
            this.FlexRayConfigurationManager = configManager;
            this.Supporter = configManager.GetdSPACENodeConfigurationSupporter();
            this.Owner = owner;
        }
        #region Private Properties

        private IFlexRayConfigurationManager FlexRayConfigurationManager { get; set; }
        private IdSPACENodeConfigurationSupporter Supporter { get; set; }
        private ParameterAccess Owner { get; set; }

        #endregion

        #region Internal Methods

        #region Workaround
        /// <summary>
        /// This method sets the BufferTransmission Mode for the static Buffers of the BusConfig for the currently selected torneTec...
        /// ...Node.
        /// It is a workaround to as a NodeParameter can not be used to return an enumeration.
        /// </summary>
      
        internal Boolean SetBufferTransmissionMode(dynamic parameter, IObjectBase element)
        {
            // The element is only used to read the assigned value; the change is applied to the
            // currently selected node instead.
            this.IdAccessor = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Element.Data.Id;
            var returnvalue = true;
            // The value is turned into text and parsed as an EBufferTransmissionMode member name
            // or numeric value. Enum.Parse throws ArgumentException for text matching neither,
            // before anything is changed.
            var val = (EBufferTransmissionMode)Enum.Parse(typeof(EBufferTransmissionMode), parameter.GetValue(element).ToString());
            // Without a selected node the wizard is not called and the method still reports
            // success; otherwise the node's Id picks whose static TX buffers get the mode.
            if (this.Owner.Synchronizer.TORNETECNode != null)
                this.FlexRayConfigurationManager.GetdSPACENodeConfigurationWizard()
                    .SetStaticTXBuffersTransmissionMode(this.IdAccessor.GetValue(this.Owner.Synchronizer.TORNETECNode), val);
            return returnvalue;
        }

        #endregion

        #region Data Derivation


        /// <summary>
        /// This method handles physical data type check for signals in the BusCfg tree.
        /// </summary>

        internal Boolean PhysicalDataTypesDeduced(dynamic parameter, IObjectBase element)
        {
            var returnvalue = true;
            bool val = false;
            // Text that does not parse as a boolean ("True"/"False", any case) leaves the deduced
            // types and dependent parameters untouched, and the method still returns true.
            if (Boolean.TryParse(parameter.GetValue(element).ToString(), out val))
            {
                if (val)
                {
                    // True deduces physical data types for the signals; false clears any earlier
                    // deduction.
                    this.Supporter.DeducePhysicalDataTypes();
                }
                else
                {
                    this.Supporter.ClearDeducedPhysicalDataTypes();
                }
                // Runs after either branch so the physical value and default Simulink data type
                // parameters follow the types just deduced or cleared.
                Owner.UpdatePhysicalValueAndDefaultSLDataTypeParameters();
            }
            return returnvalue;
        }

        /// <summary>
        /// This method handles the 'CodedDefaultValue' of all Signals and SignalInstances.
        /// </summary>

        internal Boolean CodedDefaultValue(dynamic parameter, IObjectBase element)
        {
            // Converts an assigned coded default value into a physical one and stores it in the
            // signal's PhysicalDefaultValue, keeping both representations in step.
            this.IdAccessor = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Element.Data.Id;
            var returnvalue = true;
            // A null value returns success at once, before any relation is looked up or any value
            // written.
            if (parameter.GetValue(element) == null) // Workaround: Somehow an empty value is set to the BusOM...
                return returnvalue;


            IBusCfgSignalRelations busCfgSignalRel =
                   this.FlexRayConfigurationManager.GetBusCfgData().Entities.Signal.Relations;
            // First() throws InvalidOperationException when the element has no ECU signal
            // reference, so such elements make the assignment fail.
            var signalRef = busCfgSignalRel.ECUSignalRef.Children(element).First();

            IKMatrixSignalRelations kMatrixSignalRel =
                   this.FlexRayConfigurationManager.GetKMatrixData().Entities.Signal.Relations;
            // The K-matrix coding below the referenced signal supplies the Id that the supporter
            // receives together with the value; First() again throws if there is none.
            var kMatrixInstance = kMatrixSignalRel.IsParentOfKMatrixCoding.Children(signalRef).First();

            var defVal = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Signal.Data.PhysicalDefaultValue;
            // The supporter turns the coded value into a physical value for that coding, and the
            // result is written back on the same element.
            object physicalValue = this.Supporter.GetPhysicalValue(parameter.GetValue(element), this.IdAccessor.GetValue(kMatrixInstance));
            defVal.SetValue(element, physicalValue);

            return returnvalue;
        }

        /// <summary>
        /// This method handles the 'CodedInitialValue' of all Signals and SignalInstances.
        /// </summary>

        internal Boolean CodedInitialValue(dynamic parameter, IObjectBase element)
        {
            // Same chain as CodedDefaultValue, but for the initial value: coded input, physical
            // result written to PhysicalInitialValue.
            this.IdAccessor = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Element.Data.Id;
            var returnvalue = true;
            // Null values return early with success and change nothing.
            if (parameter.GetValue(element) == null) // Workaround: Somehow an empty value is set to the BusOM...
                return returnvalue;


            IBusCfgSignalRelations busCfgSignalRel =
                   this.FlexRayConfigurationManager.GetBusCfgData().Entities.Signal.Relations;
            // Throws InvalidOperationException when the element has no ECU signal reference or its
            // signal has no K-matrix coding.
            var signalRef = busCfgSignalRel.ECUSignalRef.Children(element).First();

            IKMatrixSignalRelations kMatrixSignalRel =
                   this.FlexRayConfigurationManager.GetKMatrixData().Entities.Signal.Relations;
            var kMatrixInstance = kMatrixSignalRel.IsParentOfKMatrixCoding.Children(signalRef).First();

            var defVal = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Signal.Data.PhysicalInitialValue;
            // The physical result replaces whatever PhysicalInitialValue held before.
            object physicalValue = this.Supporter.GetPhysicalValue(parameter.GetValue(element), this.IdAccessor.GetValue(kMatrixInstance));
            defVal.SetValue(element, physicalValue);

            return returnvalue;
        }

        /// <summary>
        /// This method handles the 'PhysicalDefaultValue' of all Signals and SignalInstances.
        /// </summary>
        internal Boolean PhysicalDefaultValue(dynamic parameter, IObjectBase element)
        {
            // Opposite direction to CodedDefaultValue: the assigned physical default is turned
            // into a coded value with GetCodedValue and written to CodedDefaultValue.
            this.IdAccessor = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Element.Data.Id;
            var returnvalue = true;
            // Null values return early with success, so an emptied physical value leaves the coded
            // value as it was.
            if (parameter.GetValue(element) == null) // Workaround: Somehow an empty value is set to the BusOM...
                return returnvalue;


            IBusCfgSignalRelations busCfgSignalRel =
                   this.FlexRayConfigurationManager.GetBusCfgData().Entities.Signal.Relations;
            // Both relation lookups use First(), so an element without an ECU signal reference or
            // K-matrix coding makes the call throw.
            var signalRef = busCfgSignalRel.ECUSignalRef.Children(element).First();

            IKMatrixSignalRelations kMatrixSignalRel =
                   this.FlexRayConfigurationManager.GetKMatrixData().Entities.Signal.Relations;
            var kMatrixInstance = kMatrixSignalRel.IsParentOfKMatrixCoding.Children(signalRef).First();

            var defVal = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Signal.Data.CodedDefaultValue;
            defVal.GetValue(element);
            object physicalValue = parameter.GetValue(element);
            // The coded value is computed with the coding instance's Id and stored on the same
            // element.
            defVal.SetValue(element, this.Supporter.GetCodedValue(physicalValue, this.IdAccessor.GetValue(kMatrixInstance)));

            return returnvalue;
        }

        /// <summary>
        /// This method handles the 'PhysicalInitialValue' of all Signals and SignalInstances.
        /// </summary>
        internal Boolean PhysicalInitialValue(dynamic parameter, IObjectBase element)
        {
            // Opposite direction to CodedInitialValue: physical initial value in, coded value out,
            // stored in CodedInitialValue.
            this.IdAccessor = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Element.Data.Id;
            var returnvalue = true;
            // Null values return early with success and leave the coded value unchanged.
            if (parameter.GetValue(element) == null) // Workaround: Somehow an empty value is set to the BusOM...
                return returnvalue;


            IBusCfgSignalRelations busCfgSignalRel =
                   this.FlexRayConfigurationManager.GetBusCfgData().Entities.Signal.Relations;
            // First() throws when the element has no ECU signal reference or the signal has no
            // K-matrix coding.
            var signalRef = busCfgSignalRel.ECUSignalRef.Children(element).First();

            IKMatrixSignalRelations kMatrixSignalRel =
                   this.FlexRayConfigurationManager.GetKMatrixData().Entities.Signal.Relations;
            var kMatrixInstance = kMatrixSignalRel.IsParentOfKMatrixCoding.Children(signalRef).First();

            var defVal = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Signal.Data.CodedInitialValue;
            defVal.GetValue(element);
            object physicalValue = parameter.GetValue(element);
            // The coded value is computed with the coding instance's Id and stored on the same
            // element.
            defVal.SetValue(element, this.Supporter.GetCodedValue(physicalValue, this.IdAccessor.GetValue(kMatrixInstance)));

            return returnvalue;
        }


        #endregion

        #region PDU Manipulation Features

        /// <summary>
        /// This method handles the 'IsUsedAsAliveCounter' parameter of OutPort. 
        /// </summary>

        internal Boolean IsUsedAsAliveCounter(dynamic parameter, IObjectBase element)
        {
            this.IdAccessor = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Element.Data.Id;
            var returnvalue = true;
            // The supporter is told about this outport on every call, before and regardless of
            // whether the assigned value parses as a boolean.
            this.Supporter.SetAliveCounterProperty(this.IdAccessor.GetValue(element));

            bool val = false;
            // Text that is not a boolean skips all parameter updates below but the method still
            // returns true.
            if (Boolean.TryParse(parameter.GetValue(element).ToString(), out val))
            {
                //if the value has been changed then change the corresponding param
                var config = this.FlexRayConfigurationManager.GetBusCfgData().Entities.OutPort.Data.GenerateTRCSignalAliveCounterVariables;
                var trcAlive = this.Owner.GetParameter<bool?>(element, config).Value;
                // GenerateTRCSignalAliveCounterVariables is only touched when it differs from the
                // new value, so assigning the current value again changes nothing.
                if (trcAlive != val)
                {
                    // The order of the two calls differs by direction: enabling unlocks the
                    // parameter before writing true, while disabling writes false first and locks
                    // afterwards. Either way the value is written before locking and after
                    // unlocking.
                    if (val)
                    {
                        this.Owner.SetConfigurable(element, config, val);
                        this.Owner.SetParameterInternal(element, config, val);
                    }

                    else
                    {
                        this.Owner.SetParameterInternal(element, config, val);
                        this.Owner.SetConfigurable(element, config, val);
                    }
                }

                // Enabling the alive counter also switches on the validity variables, but only
                // where that parameter is currently configurable. Disabling leaves the validity
                // setting as it is.
                if (val)
                {
                    var validityVar =
                        this.FlexRayConfigurationManager.GetBusCfgData()
                            .Entities.OutPort.Data.GenerateTRCSignalValidityVariables;
                    if (this.Owner.GetConfigurable(element, validityVar))
                        this.Owner.SetParameterInternal(element, validityVar, true);
                    if (this.Owner.GetConfigurable(element, validityVar))
                        this.Owner.SetParameterInternal(element, validityVar, true);
                }
            }
            return returnvalue;
        }
        #endregion

        #region CRC handling

        /// <summary>
        /// This method handles the 'CRCAlgorithmId' parameter of the frames.
        /// Sets the Configurability of the TRCPDUCRC variables and calls the method to rebuild the CRCAlgorithm list.
        /// </summary>

        internal Boolean CRCAlgorithmId(dynamic parameter, IObjectBase element)
        {
            var returnvalue = true;
            // The parameter's Name picks the direction: a name beginning with "T" selects the
            // transmit side, any other name the receive side. The same rule is used by
            // RawDataSLGeneration and PayloadLengthManipulable.
            string name = parameter.AdditionalInformation("Name").ToString();
            bool tx = name.StartsWith("T");

            IDataAccessor<bool?> data = tx ? this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Data.TXCRCCalculationEnabled
                                           : this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Data.RXCRCCalculationEnabled;

            //set either transmit or receive crc calc to true (default)
            if (parameter.GetValue(element) != null)
            {
                bool? val = data.GetValue(element);
                if (val == null)
                    data.SetValue(element, true);
            }
            else
            {
                data.SetValue(element, null);
            }

            //set crc in-port data to settable

            IDataAccessor<bool?> dat = tx ? this.FlexRayConfigurationManager.GetBusCfgData().Entities.AbstractPort.Data.GenerateTRCPDUCRCVariables
                                          : this.FlexRayConfigurationManager.GetBusCfgData().Entities.AbstractPort.Data.GenerateTRCPDUCRCVariables;

            IBusCfgFrameRelations busCfgFrameRel = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Relations;
            // A transmit frame updates its outports and a receive frame its inports.
            var endpoints = tx ? busCfgFrameRel.IsChildOfBusCfgOutPort.Children(element)
                               : busCfgFrameRel.IsChildOfBusCfgInPort.Children(element);

            foreach (var port in endpoints)
            {
                // With an algorithm the ports' CRC variable parameter becomes settable and keeps
                // its value. Without one it is locked and forced to false.
                if (parameter.GetValue(element) != null)
                {
                    dat.SetSettable(port, true);
                }
                else
                {
                    dat.SetSettable(port, false);
                    dat.SetValue(port, false);
                }
            }

            //set signal instance to settable

            foreach (var instance in busCfgFrameRel.IsParentOfBusCfgSignalInstance.Children(element))
            {
                // Signal instances are made settable for the matching direction whether or not an
                // algorithm is set; this method never locks them.
                IDataAccessor<bool?> instanceData = tx ? this.FlexRayConfigurationManager.GetBusCfgData().Entities.SignalInstance.Data.IsUsedForTXCRCCalculation
                                                       : this.FlexRayConfigurationManager.GetBusCfgData().Entities.SignalInstance.Data.IsUsedForRXCRCCalculation;
                instanceData.SetSettable(instance, true);
            }

            // Rebuilt only after all flags above are updated, so the list reflects the new state.
            CRCHelper.RebuildCRCAlgorithmList(this.FlexRayConfigurationManager);

            return returnvalue;
        }
        #endregion

        #region FlexRay specific callbacks

        /// <summary>
        /// This method handles the configurability of the 'FlexRayKeySlotType' parameter.
        /// </summary>
        internal Boolean FlexRayKeyFrameType(dynamic parameter, IObjectBase element)
        {
            // Validates a new key slot type against the ECU disable modes and then copies the
            // stored type to all HIL frames with the same slot id.
            var returnvalue = true;
            IBusCfgPortMembershipRelations portMemRelations =
                   this.FlexRayConfigurationManager.GetBusCfgData().Entities.PortMembership.Relations;
            IBusCfgFrameRelations frameRelations =
                   this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Relations;

            var type = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Data.FlexRayKeyFrameType;
            var simStart = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Data.InitSLModelStartHWEnable;

            // The range checks only run for an EFlexRayKeySlotType other than e_Null. A null value
            // or e_Null goes straight to the propagation block below.
            if (parameter.GetValue(element) is EFlexRayKeySlotType)
            {
                if ((EFlexRayKeySlotType)parameter.GetValue(element) != EFlexRayKeySlotType.e_Null)
                {
                    #region Range Restrictions

                    IBusCfgOutPortRelations outportrel = this.FlexRayConfigurationManager.GetBusCfgData().Entities.OutPort.Relations;
                    IBusCfgECUMembershipRelations ecuRelations = this.FlexRayConfigurationManager.GetBusCfgData().Entities.ECUMembership.Relations;
                    IDataAccessor<EECUDisableMode?> ecuDisData = this.FlexRayConfigurationManager.GetBusCfgData().Entities.ECUMembership.Data.ECUDisableMode;
                    IDataAccessor<bool?> simula = this.FlexRayConfigurationManager.GetBusCfgData().Entities.OutPort.Data.IsSimulated;
                    IDataAccessor<int?> ccValue = this.FlexRayConfigurationManager.GetBusCfgData().Entities.ECUMembership.Data.TxCCMembership;

                    // check for all own ECU's
                    foreach (var port in frameRelations.IsChildOfBusCfgOutPort.Children(element))
                    {
                        // Each ECU membership of each outport of the frame is checked. Only
                        // memberships in LeaveComplete mode can reject the value.
                        foreach (var ecuMembership in outportrel.IsChildOfBusCfgECUMembership.Children(port))
                        {
                            bool allowChangingOwnType = true;

                            if (this.Owner.GetParameter<EECUDisableMode?>(ecuMembership, ecuDisData).Value == EECUDisableMode.LeaveComplete)
                            {
                                // only allowed to set FlexRayKeyFrameType of Owner to dynamic if static HILFrames of own ECU's are disabled
                                foreach (var porti in ecuRelations.IsParentOfBusCfgPortMembership.Children(ecuMembership))
                                {
                                    // The port is exempt when it appears among the ports of one of
                                    // this ECU membership's port memberships.
                                    if (portMemRelations.IsParentOfBusCfgAbstractPort.Children(porti).Contains(port))
                                    {
                                        allowChangingOwnType = false;
                                    }
                                }

                                if (allowChangingOwnType)
                                {
                                    // Rejection needs all of: LeaveComplete mode, a non-exempt
                                    // port, a simulated port and a Tx CC membership not equal to
                                    // 0. The same rule is applied from the other side by
                                    // ECUDisableModeHandler.
                                    if (simula.GetValue(port) == true)
                                    {
                                        if (this.Owner.GetParameter<int?>(ecuMembership, ccValue) != 0)
                                        {
                                            // The throw sits inside the loop, so rejection happens
                                            // on the port's first frame; a port without frames is
                                            // never rejected.
                                            foreach (var frame in outportrel.IsParentOfBusCfgFrame.Children(port))
                                            {
                                                // -> Throw exception
                                                this.Owner.SetParameter<EFlexRayKeySlotType?>(element, type, EFlexRayKeySlotType.e_Null);

                                                // Before throwing, the frame's type is reset to
                                                // e_Null through the owner, so the refused value is
                                                // not left stored.
                                                throw new ArgumentOutOfRangeException(null, Resources.FlexRayKeyFrameTypeError);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    #endregion
                }
            }
            {

                // This block is not tied to the if above, so it runs after a successful check and
                // also for null or e_Null values.
                IObjectBase ecuFrameRefChild;
                // Only frame elements are handled; anything else returns true without changes.
                if (this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.CanHandleEntity(element))
                {
                    // An outport is preferred over an inport as the reference endpoint. A frame
                    // with neither returns true without propagating anything.
                    if (frameRelations.IsChildOfBusCfgOutPort.Children(element).Any())
                    {
                        ecuFrameRefChild = frameRelations.IsChildOfBusCfgOutPort.Children(element).First();
                    }
                    else if (frameRelations.IsChildOfBusCfgInPort.Children(element).Any())
                    {
                        ecuFrameRefChild = frameRelations.IsChildOfBusCfgInPort.Children(element).First();
                    }
                    else
                        return returnvalue;

                    IObjectBase ecuFrameRef = frameRelations.ECUFrameRef.Children(element).First();
                    IDataAccessor<int?> dat = this.FlexRayConfigurationManager.GetKMatrixData().Entities.Frame.Data.SlotId;
                    // The slot id comes from the K-matrix frame this frame refers to. The key type
                    // is read back from the stored parameter, not from the incoming value.
                    int slotId = this.Owner.GetParameter<int?>(ecuFrameRef, dat).Value;
                    EFlexRayKeySlotType keyType = this.Owner.GetParameter<EFlexRayKeySlotType?>(element, type).Value;
                    // setting type for all HILFrames with same SlotId
                    var hilFrames = this.Owner.Synchronizer.GetAllHilFramesWithSlotId(ecuFrameRefChild, slotId);
                    foreach (var hilframe in hilFrames)
                    {
                        type.SetValue(hilframe, keyType);
                        // The sim-start flag is unlocked, set to true, then locked again unless
                        // the key type is e_Null. For example, a frame set to a real slot type
                        // ends with the flag true and not editable, while an e_Null frame stays
                        // editable.
                        simStart.SetSettable(hilframe, true);
                        this.Owner.SetParameterInternal<bool?>(hilframe, simStart, true, false);
                        simStart.SetSettable(hilframe, keyType == EFlexRayKeySlotType.e_Null);
                        // The key type is also passed down to the LPDUs of each HIL frame.
                        this.Owner.Synchronizer.SetKeyFrameTypeToAllLPDUsOfFrame(keyType, hilframe, ecuFrameRefChild);
                    }
                }
                return returnvalue;
            }
        }


        /// <summary>
        /// This method handles the raw data Simulink generation parameter of a frame. 
        /// </summary>

        internal Boolean RawDataSLGeneration(dynamic parameter, IObjectBase element)
        {
            this.IdAccessor = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Element.Data.Id;
            var returnvalue = true;
            string name = parameter.AdditionalInformation("Name").ToString();
            bool trc = name.StartsWith("T");
            // The value is cast straight to bool, so it must be a boxed boolean.
            bool generateTRC = (bool)parameter.GetValue(element);
  
            IBusCfgFrameRelations busCfgFrameRel = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Relations;
            IEnumerable<IObjectBase> ports = trc ? busCfgFrameRel.IsChildOfBusCfgOutPort.Children(element) : busCfgFrameRel.IsChildOfBusCfgInPort.Children(element);
            
            IDataAccessor<bool?> dat = this.FlexRayConfigurationManager.GetBusCfgData().Entities.AbstractPort.Data.GenerateTRCPDURawDataVariables;
            // For each port the supporter is informed, and the raw-data variable flag is unlocked,
            // reset to false, then locked or left open according to generateTRC. Toggling the
            // frame setting therefore always clears the port flags.
            foreach (var port in ports)
            {
                this.Supporter.SetPayloadLengthManipulationProperty(this.IdAccessor.GetValue(element), this.IdAccessor.GetValue(port));
                this.Owner.SetConfigurable(port, dat, true);
                this.Owner.SetParameterInternal(port, dat, false, false);
                this.Owner.SetConfigurable(port, dat, generateTRC);
            }


            // The maximum raw-data byte count for the matching direction is managed on the frame
            // itself.
            IDataAccessor<uint?> maxValue = trc ? this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Data.MaxNumberOfSLTXRawDataBytes
                                            : this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Data.MaxNumberOfSLRXRawDataBytes;

            // Enabling seeds the maximum with the K-matrix payload length, e.g. a 32-byte payload
            // gives 32. That is the upper bound MaxNumOfRawDataBytes accepts. Disabling clears the
            // value before locking it.
            if (generateTRC)
            {
                IObjectBase ecuRef = busCfgFrameRel.ECUFrameRef.Children(element).First();
                IDataAccessor<int?> payload = this.FlexRayConfigurationManager.GetKMatrixData().Entities.Frame.Data.PayloadLength;
                int payloadValue = this.Owner.GetParameter<int?>(ecuRef, payload).Value;
                this.Owner.SetConfigurable(element, maxValue, true);
                this.Owner.SetParameterInternal(element, maxValue, (uint)payloadValue);
            }
            else
            {
                this.Owner.SetParameterInternal(element, maxValue, null);
                this.Owner.SetConfigurable(element, maxValue, false);
            }
            return returnvalue;
        }

        /// <summary>
        /// This method handles the payload length parameter of a port and passes it to the other ports of the frame. 
        /// </summary>

        internal Boolean PayloadLengthPort(dynamic parameter, IObjectBase element)
        {

            var returnvalue = true;
            IBusCfgAbstractPortRelations outPortRelations = this.FlexRayConfigurationManager.GetBusCfgData().Entities.AbstractPort.Relations;
            IBusCfgFrameRelations busCfgFrameRel = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Relations;
            // The port's frame is its first parent frame; First() throws if the port has none.
            IObjectBase frame = outPortRelations.IsParentOfBusCfgFrame.Children(element).First();
            // A change on an inport is copied to all inports of the same frame, a change on an
            // outport to all its outports.
            var endPoints = this.FlexRayConfigurationManager.GetBusCfgData().Entities.InPort.CanHandleEntity(element)
                ? busCfgFrameRel.IsChildOfBusCfgInPort.Children(frame)
                : busCfgFrameRel.IsChildOfBusCfgOutPort.Children(frame);

            foreach (var endpoint in endPoints)
            {
                // The element that triggered the call is skipped, so only its siblings receive the
                // value.
                if (endpoint != element)
                    parameter.SetValue(endpoint, parameter.GetValue(element));
            }
            return returnvalue;
        }


        /// <summary>
        /// This method handles the 'MaxNumOfRawDataBytes' parameter of a frame. 
        /// </summary>
        internal Boolean MaxNumOfRawDataBytes(dynamic parameter, IObjectBase element)
        {

            // Only checks the assigned value and writes nothing. A null value is accepted without
            // any checks.
            var returnvalue = true;
            if (parameter.GetValue(element) != null)
            {
                IBusCfgFrameRelations frameRelations = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Relations;
                IDataAccessor<int?> payLoad = this.FlexRayConfigurationManager.GetKMatrixData().Entities.Frame.Data.PayloadLength;
                IObjectBase ecuRef = frameRelations.ECUFrameRef.Children(element).First();
                // The upper limit is the K-matrix payload length of the frame this frame refers
                // to.
                int payLoadValue = this.Owner.GetParameter<int?>(ecuRef, payLoad).Value;

                // Convert.ToInt32 throws OverflowException for values above int.MaxValue, so such
                // values fail before the range check.
                int parameterValue = Convert.ToInt32(parameter.GetValue(element));

                // The value must lie in 1..payload length. With a 16-byte payload, 0 and 17 throw,
                // while 1 through 16 pass.
                if (parameterValue == 0 || parameterValue > payLoadValue)
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
            return returnvalue;
        }
        /// <summary>
        /// Registers payload length manipulation for each port of the frame, recomputes WCETs for
        /// the frame's ECU and reverts the boolean if the configuration is no longer consistent.
        /// </summary>
        internal Boolean PayloadLengthManipulable(dynamic parameter, IObjectBase element)
        {
            this.IdAccessor = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Element.Data.Id;
            var returnvalue = true;


            #region compatibility hacks

            // The "T" prefix of the parameter name selects outports, anything else inports.
            string name = parameter.AdditionalInformation("Name").ToString();
            bool tx = name.StartsWith("T");
            IBusCfgFrameRelations busCfgFrameRel = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Relations;
            var ports = tx ? busCfgFrameRel.IsChildOfBusCfgOutPort.Children(element)
                           : busCfgFrameRel.IsChildOfBusCfgInPort.Children(element);

            IBusCfgAbstractPortRelations portRelations = this.FlexRayConfigurationManager.GetBusCfgData().Entities.AbstractPort.Relations;
            foreach (var port in ports)
            {
                this.Supporter.SetPayloadLengthManipulationProperty(this.IdAccessor.GetValue(element), this.IdAccessor.GetValue(port));
            }
            #endregion

            #region WCET Recal

            // The ECU is taken from the first port; ports.First() throws when the frame has no
            // port in the selected direction.
            var ownEcu = portRelations.IsChildOfBusCfgECU.Children(ports.First()).First();

            // WCETs are recomputed with the new value before the consistency check, which needs
            // them up to date.
            this.Owner.RecalculateAllWCETs(ownEcu, parameter);
            // On failure the boolean is inverted back and WCETs recomputed again. The check does
            // not compare with the state before the change, so an inconsistency that already
            // existed also reverts the value. The method returns true either way.
            if (!this.FlexRayConfigurationManager.GetdSPACENodeConsistencyChecker().CheckConfigurationConsistency(false))
            {
                var val = this.Owner.GetParameter<bool?>(element, parameter).Value;
                this.Owner.SetParameterInternal(element, parameter, !val);

                this.Owner.RecalculateAllWCETs(ownEcu, parameter);
            }



            #endregion

            return returnvalue;
        }
        #endregion

        #region ECU callbacks
        /// <summary>
        /// This method handles the 'TxCCMembership' parameter of an ECU. 
        /// </summary>
        internal Boolean TxCCMembershipHandler(dynamic parameter, IObjectBase element)
        {
            var returnvalue = true;
            IDataAccessor<int?> dat = this.FlexRayConfigurationManager.GetBusCfgData().Entities.ECUMembership.Data.RxCCMembership;
            var rxCC = this.Owner.GetParameter<int?>(element, dat).Value;

            var dat2 = this.FlexRayConfigurationManager.GetBusCfgData().Entities.ECUMembership.Data.MonitoringCCMembership;
            var monitoringCC = this.Owner.GetParameter<int?>(element, dat2).Value;

            int parameterValue = Convert.ToInt32(parameter.GetValue(element));
            // The new Tx value also replaces Rx and monitoring memberships that are not -1; those
            // equal to -1 stay -1. For example, Tx 2 with Rx 1 and monitoring -1 calls
            // SetCCMembership(2, 2, -1, …). The handler's result is returned.
            returnvalue = this.FlexRayConfigurationManager.GetCCMembershipHandler()
                .SetCCMembership(parameterValue, rxCC != -1 ? parameterValue : rxCC,
                    monitoringCC != -1 ? parameterValue : monitoringCC,
                    true, element);

            #region disable mode configurability
            var mode = this.FlexRayConfigurationManager.GetBusCfgData().Entities.ECUMembership.Data.ECUDisableMode;
            var cc = this.FlexRayConfigurationManager.GetBusCfgData().Entities.ECUMembership.Data.TxCCMembership;
            // Read after SetCCMembership, so the stored Tx membership decides: the disable mode is
            // locked when it equals 0 and configurable otherwise.
            if (this.Owner.GetParameter<int?>(element, cc) == 0)
            {
                this.Owner.SetConfigurable(element, mode, false);
            }
            else
            {
                this.Owner.SetConfigurable(element, mode, true);
            }
            #endregion

            return returnvalue;
        }


        /// <summary>
        /// This method handles the 'ECUDisableMode'parameter of an ECU. 
        /// </summary>
        /// <returns> true if handling executed successfully; false otherwise</returns>
        /// <exception cref="ArgumentOutOfRangeException">Exception is thrown if handling failed.</exception>
        internal Boolean ECUDisableModeHandler(dynamic parameter, IObjectBase element)
        {
            IObjectBase ownEcu = null;
            var returnvalue = true;
            var wasConsistent = true;

            IBusCfgECUMembershipRelations ecuRelations = this.FlexRayConfigurationManager.GetBusCfgData().Entities.ECUMembership.Relations;
            IBusCfgOutPortRelations outportrel = this.FlexRayConfigurationManager.GetBusCfgData().Entities.OutPort.Relations;
            IBusCfgInPortRelations inportrel = this.FlexRayConfigurationManager.GetBusCfgData().Entities.InPort.Relations;
            IBusCfgPortMembershipRelations portMemRelations = this.FlexRayConfigurationManager.GetBusCfgData().Entities.PortMembership.Relations;

            IDataAccessor<EFlexRayKeySlotType?> frameType = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Data.FlexRayKeyFrameType;
            IDataAccessor<bool?> simula = this.FlexRayConfigurationManager.GetBusCfgData().Entities.AbstractPort.Data.IsSimulated;
            IDataAccessor<EECUDisableMode?> ecuDisData = this.FlexRayConfigurationManager.GetBusCfgData().Entities.ECUMembership.Data.ECUDisableMode;

            // The ECU is found through the membership's first outport, else its first inport. With
            // neither, ownEcu stays null and the consistency and WCET steps are skipped.
            if (ecuRelations.IsParentOfBusCfgOutPort.Children(element).Any())
            {
                var outPort = ecuRelations.IsParentOfBusCfgOutPort.Children(element).First();
                ownEcu = outportrel.IsChildOfBusCfgECU.Children(outPort).First();
            }
            else if (ecuRelations.IsParentOfBusCfgInPort.Children(element).Any())
            {
                var inPort = ecuRelations.IsParentOfBusCfgInPort.Children(element).First();
                ownEcu = inportrel.IsChildOfBusCfgECU.Children(inPort).First();
            }
            if (ownEcu != null)
            {
                // Consistency is captured before the change, so the result only becomes false when
                // this change breaks a configuration that was consistent before.
                if (!this.FlexRayConfigurationManager.GetdSPACENodeConsistencyChecker().CheckConfigurationConsistency(false))
                {
                    wasConsistent = false;
                }
            }

            // LeaveComplete is refused when a non-exempt, simulated outport of this membership
            // carries a frame whose key slot type is not e_Null. This is the same rule
            // FlexRayKeyFrameType enforces from the frame's side.
            if ((EECUDisableMode)parameter.GetValue(element) == EECUDisableMode.LeaveComplete)
            {
                #region
                foreach (var port in ecuRelations.IsParentOfBusCfgOutPort.Children(element))
                {
                    bool allowChangingOwnType = true;

                    foreach (var porti in ecuRelations.IsParentOfBusCfgPortMembership.Children(element))
                    {
                        if (portMemRelations.IsParentOfBusCfgAbstractPort.Children(porti).Contains(port))
                        {
                            allowChangingOwnType = false;
                        }
                    }

                    if (allowChangingOwnType)
                    {
                        // IsSimulated and the frame type are read with .Value, which throws
                        // InvalidOperationException when they are unset.
                        if (simula.GetValue(port).Value)
                        {
                            foreach (var frame in outportrel.IsParentOfBusCfgFrame.Children(port))
                            {
                                if (frameType.GetValue(frame).Value != EFlexRayKeySlotType.e_Null)
                                {
                                    // Falls back to DisableOnlyPlugged before throwing, so the
                                    // refused mode is not left stored.
                                    this.Owner.SetParameter(element, ecuDisData, EECUDisableMode.DisableOnlyPlugged);
                                    throw new ArgumentOutOfRangeException(null, Resources.ECUDisableModeError);
                                }
                            }
                        }
                    }
                }
                #endregion
            }

            if (ownEcu != null)
            {
                // WCETs for the whole ECU are recomputed without a triggering parameter.
                this.Owner.RecalculateAllWCETs<object>(ownEcu, null);

                if (wasConsistent && !this.FlexRayConfigurationManager.GetdSPACENodeConsistencyChecker().CheckConfigurationConsistency(false))
                {
                    returnvalue = false;
                }
            }

            // The mode is stored through the owner even when returnvalue is false, so an
            // inconsistency is reported but not undone.
            this.Owner.SetParameter(element, ecuDisData, (EECUDisableMode)parameter.GetValue(element));

            return returnvalue;
        }
        #endregion

        #region CC param Callbacks

        internal Boolean RxCCMembershipHandler(dynamic parameter, IObjectBase element)
        {
            var returnvalue = true;
            var dat = this.FlexRayConfigurationManager.GetBusCfgData().Entities.ECUMembership.Data.TxCCMembership;
            var txCC = this.Owner.GetParameter<int?>(element, dat).Value;
            var dat2 = this.FlexRayConfigurationManager.GetBusCfgData().Entities.ECUMembership.Data.MonitoringCCMembership;
            var monitoringCC = this.Owner.GetParameter<int?>(element, dat2).Value;
            int parameterValue = Convert.ToInt32(parameter.GetValue(element));
            // Keeps the stored Tx and monitoring memberships and passes the new Rx value. Unlike
            // the Tx handler, nothing is copied to the other memberships, and the handler's result
            // is returned.
            returnvalue = this.FlexRayConfigurationManager.GetCCMembershipHandler()
                .SetCCMembership(txCC, parameterValue, monitoringCC,
                    true, element);

            return returnvalue;
        }

        internal Boolean MonitoringControllerHandler(dynamic parameter, IObjectBase element)
        {
            var returnvalue = true;
            var dat = this.FlexRayConfigurationManager.GetBusCfgData().Entities.ECUMembership.Data.TxCCMembership;
            var txCC = this.Owner.GetParameter<int?>(element, dat).Value;
            var dat2 = this.FlexRayConfigurationManager.GetBusCfgData().Entities.ECUMembership.Data.RxCCMembership;
            var rxCC = this.Owner.GetParameter<int?>(element, dat2).Value;
            int parameterValue = Convert.ToInt32(parameter.GetValue(element));
            // Keeps the stored Tx and Rx memberships and passes the new monitoring value; the
            // handler's result is returned.
            returnvalue = this.FlexRayConfigurationManager.GetCCMembershipHandler()
                .SetCCMembership(txCC, rxCC, parameterValue,
                    true, element);

            return returnvalue;
        }

        /// <summary>
        /// This method handles the monitoring mode parameter of a CChandler. 
        /// </summary>
        internal Boolean IsInMonitoringHandler(dynamic parameter, IObjectBase element)
        {
            var returnvalue = true;
            // The assigned value is not read; the CC membership handler recomputes the element's
            // memberships from its configuration state.
            this.FlexRayConfigurationManager.GetCCMembershipHandler().SetCCMembershipForConfigurationState(element);
            return returnvalue;

        }


        /// <summary>
        /// This method handles the 'IsInConfigurationMode'parameter of a CChandler. 
        /// </summary>
        internal Boolean IsInConfigurationHandler(dynamic parameter, IObjectBase element)
        {
            var returnvalue = true;
            // Same recomputation as IsInMonitoringHandler, so either mode flag leads to the same
            // update.
            this.FlexRayConfigurationManager.GetCCMembershipHandler().SetCCMembershipForConfigurationState(element);
            return returnvalue;

        }

        #endregion

        #region Cyclic and event switch code
        /// <summary>
        /// This method handles the 'DefaultCyclicSwitchCode' of a multiplexed PDU frame.
        /// </summary>
        internal Boolean DefaultCyclicSwitchCode(dynamic parameter, IObjectBase element)
        {
            var returnvalue = true;
            // Convert.ToUInt32 throws OverflowException for negative numbers and FormatException
            // for non-numeric text, before anything is written.
            UInt32 val = Convert.ToUInt32(parameter.GetValue(element));

            IList<uint> cyclic, eventTriggered;
            var frame = element;
            // First() throws InvalidOperationException for a frame without an ECU frame reference,
            // before any switch codes are read.
            this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Relations.ECUFrameRef.Children(frame).First();

            var data = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Data.DefaultCyclicSwitchCode_IsUserModified;
            ((torneTecNodeConfigurationSupporter)this.FlexRayConfigurationManager.GetdSPACENodeConfigurationSupporter()).GetMuxPDUSwitchCodes(frame, out eventTriggered, out cyclic, this.FlexRayConfigurationManager.GetKMatrixData());

            // Only codes in the cyclic list are accepted. A valid code is written back and marked
            // as user-modified; any other code throws with nothing changed.
            if (cyclic.Contains(val))
            {
                parameter.SetValue(element, val);
                data.SetValue(frame, true);
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }

            ((torneTecNodeConfigurationSupporter)this.Supporter).SetTransmissionModeForMuxPDU(frame, 1, this.FlexRayConfigurationManager.GetKMatrixData());
            return returnvalue;

        }

        /// <summary>
        /// This method handles the 'DefaultEventSwitchCode' of a multiplexed PDU frame.
        /// </summary>
        internal Boolean DefaultEventSwitchCode(dynamic parameter, IObjectBase element)
        {
            var returnvalue = true;
            // Same conversion rules as DefaultCyclicSwitchCode: negative or non-numeric values
            // throw before anything is written.
            UInt32 val = Convert.ToUInt32(parameter.GetValue(element));

            IList<uint> cyclic, eventTriggered;
            var frame = element;
            // First() throws for a frame without an ECU frame reference.
            this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Relations.ECUFrameRef.Children(frame).First();

            var data = this.FlexRayConfigurationManager.GetBusCfgData().Entities.Frame.Data.DefaultEventSwitchCode_IsUserModified;
            ((torneTecNodeConfigurationSupporter)this.FlexRayConfigurationManager.GetdSPACENodeConfigurationSupporter()).GetMuxPDUSwitchCodes(frame, out eventTriggered, out cyclic, this.FlexRayConfigurationManager.GetKMatrixData());

            // Unlike the cyclic case, the code must be in the event-triggered list. A valid code
            // is written back and flagged as user-modified; any other code throws.
            if (eventTriggered.Contains(val))
            {
                parameter.SetValue(element, val);
                data.SetValue(frame, true);
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }

            ((torneTecNodeConfigurationSupporter)this.Supporter).SetTransmissionModeForMuxPDU(frame, 1, this.FlexRayConfigurationManager.GetKMatrixData());
            return returnvalue;

        }
        #endregion
        #endregion // internal methods
    }
}
