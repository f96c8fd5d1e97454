using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;

using TorneTec.Hbc.Data;


using BTDataModelIface = torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
    {
        #region Implementation Of IdSPACENodeConfigurationSupporterExtended

        /// <summary>
        ///  Deducing Coded Min- and Max-Values from the DType and Blength.
        /// </summary>
        public void DeduceCodedMinMaxValues()
        {
            //Get Field Names
            BTDataModelIface.IKMatrixCodingData codingData = kMatrixData.Entities.Coding.Data;

            //Iterate through all available Coding entities
            foreach (IObjectBase entity in kMatrixData.Entities.Coding.TopNodes)
            {
                // Only missing limits are filled, so user-entered limits survive. Each deduced
                // limit is flagged so ClearDeducedCodedMinMaxValues removes exactly those.
                object minimum;                
                object maximum;
                //Read the Data Type
                EDataTypes dType = (EDataTypes)codingData.CodedDataType.GetValue(entity);
                //Read the Bit Length
                uint bitLength = (uint)codingData.CodedBitLength.GetValue(entity);
                //Deduicing min and max values from dType and bLength
                DeduceMinMaxValues(dType,bitLength,out minimum,out maximum);

               
                //Coded Min Value
                if((codingData.CodedMinValue.GetValue(entity) == null))
                {
                    //Set Coded Min value
                    codingData.CodedMinValue.SetValue(entity, minimum);
                    //Set Min Value Interval Type
                    codingData.CodedMinValueIntervalType.SetValue(entity, EIntervalType.Closed);
                    //Set IsCodedMinValueDeduced flag to true
                    codingData.IsCodedMinValueDeduced.SetValue(entity, true);
                }

                //Coded Max Value
                if ((codingData.CodedMaxValue.GetValue(entity) == null))
                {
                    //Set Coded Max value
                    codingData.CodedMaxValue.SetValue(entity, maximum);
                    //Set Max Value Interval Type
                    codingData.CodedMaxValueIntervalType.SetValue(entity, EIntervalType.Closed);
                    //Set IsCodedMaxValueDeduced flag to true
                    codingData.IsCodedMaxValueDeduced.SetValue(entity, true);
                }
            }
        }

        /// <summary>
        /// Clears the deduced coded min- and max-values
        /// </summary>
        /// <seealso cref="DeduceCodedMinMaxValues"/>
        public void ClearDeducedCodedMinMaxValues()
        {
            //Get Field Names
            BTDataModelIface.IKMatrixCodingData codingData = kMatrixData.Entities.Coding.Data;

            //Iterate through all available Coding entities
            foreach (IObjectBase entity in kMatrixData.Entities.Coding.TopNodes)
            {
                //Read the deduced flag of the min value
                bool IsCodedMinValueDeduced = codingData.IsCodedMinValueDeduced.GetValue(entity).Value;
                //Check if the min value was deduced or got its values after changing the DataType
                if (IsCodedMinValueDeduced)
                {
                    //Clear coded min value
                    codingData.CodedMinValue.SetValue(entity, null);
                    //Clear the min interval type
                    codingData.CodedMinValueIntervalType.SetValue(entity, null);
                    //Set the deduced flag to false
                    codingData.IsCodedMinValueDeduced.SetValue(entity, false);
                }

                //Read the deduced flag of the max value
                bool IsCodedMaxValueDeduced = codingData.IsCodedMaxValueDeduced.GetValue(entity).Value;
                //Check if the max value was deduced or got its values after changing the DataType
                if (IsCodedMaxValueDeduced)
                {
                    //Clear coded max value
                    codingData.CodedMaxValue.SetValue(entity, null);
                    //Clear the Max interval type
                    codingData.CodedMaxValueIntervalType.SetValue(entity, null);
                    //Set the deduced flag to false
                    codingData.IsCodedMaxValueDeduced.SetValue(entity, false);
                }
            }
        }
        /// <summary>
        /// Set the "PayloadLengthManipulation" property
        /// </summary>
        /// <param name="frameId">The Frame ID</param>
        /// <param name="portId">The Port ID</param>
        public void SetPayloadLengthManipulationProperty(string frameId, string portId)
        {
            SetPayloadLengthManipulationProperty(frameId, portId, false);
        }

        /// <summary>
        /// Set the "AliveCounter" property
        /// </summary>
        /// <param name="portId">The Port ID</param>
        public void SetAliveCounterProperty(string portId)
        {
            SetAliveCounterProperty(portId, false);
        }

        /// <summary>
        /// Sets the default value for safety margin factor for
        /// both tx and rx.
        /// </summary>
        public void SetDefaultSlotSafetyMarginsFactor()
        {
            // First() requires a root node. TX gets a factor of 1.5 and RX a factor of 0.5.
            IObjectBase projectSettingsEntity = busCfgData.Entities.Root.TopNodes.First();
            BTDataModelIface.IBusCfgRootData projectSettingsData = busCfgData.Entities.Root.Data;
            projectSettingsData.TXSlotSafetyMarginFactor.SetValue(projectSettingsEntity, 1.5);
            projectSettingsData.RXSlotSafetyMarginFactor.SetValue(projectSettingsEntity, 0.5);
        }

        /// <summary>
        /// Returns the scaled physical Value from coded parameter value
        /// and the used coding name.
        /// If not found, an exception is thrown.
        /// </summary>
        /// <param name="codedValue">
        /// The coded parameter value.
        /// </param>
        /// <param name="codingId">
        /// The id of the used coding
        /// </param>
        public object GetPhysicalValue(object codedValue, string codingId)
        {
            // An unknown coding id throws before any conversion is attempted.
            if (!kMatrixData.Entities.Coding.ContainsEntity(codingId))
            {
                throw new Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions.EntityDoesNotExistException(codingId);
            }

            IObjectBase codingEntity = kMatrixData.Entities.Coding.GetEntity(codingId);

            // The conversion itself uses the current K-Matrix passed along with the coding.
            return ParametersConfigurator.GetPhysicalValue(codedValue, codingEntity, kMatrixData);
        }

        /// <summary>
        /// Returns the coded parameter value from the exact physicalValue
        /// and the used coding name.
        /// Will fail if your physical value is not the result of
        /// <see cref="GetPhysicalValue(object,string)"/> or some
        /// manually calculated double.
        /// </summary>
        /// <param name="physicalValue">
        /// The coded parameter value.
        /// </param>
        /// <param name="codingId">
        /// The name of the used coding
        /// </param>
        public object GetCodedValue(object physicalValue, string codingId)
        {
            if (!kMatrixData.Entities.Coding.ContainsEntity(codingId))
            {
                throw new Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions.EntityDoesNotExistException(codingId);
            }

            IObjectBase codingEntity = kMatrixData.Entities.Coding.GetEntity(codingId);

            return ParametersConfigurator.GetCodedValue(physicalValue, codingEntity, kMatrixData);
        }

        /// <summary>
        /// Sets the used physical send method to one of the two available ones,
        /// common buffer or triple buffer,
        /// </summary>
        /// <param name="hilFrame">
        /// A HIL_Frame Entity, the corresponding HIL_LPDU will change.
        /// </param>
        /// <param name="useCommonBuffer">
        /// Use a common buffer instead of the triple buffer if true.
        /// </param>
        public void SetUseCommonBufferProperty(IObjectBase hilFrame, bool useCommonBuffer)
        {
            //Get prerequisites
            BTDataModelIface.IBusCfgFrameRelations frameRelations       = busCfgData.Entities.Frame.Relations;
            BTDataModelIface.IBusCfgFrameData frameData                 = busCfgData.Entities.Frame.Data;
            BTDataModelIface.IBusCfgSignalRelations signalRelations     = busCfgData.Entities.Signal.Relations;
            BTDataModelIface.IBusCfgSignalData signalData               = busCfgData.Entities.Signal.Data;
            BTDataModelIface.IBusCfgSignalInstanceData signalInstData   = busCfgData.Entities.SignalInstance.Data;
            BTDataModelIface.IBusCfgSignalInstanceRelations signalInstRel = busCfgData.Entities.SignalInstance.Relations;
            BTDataModelIface.IBusCfgAbstractPortRelations absPortRel    = busCfgData.Entities.AbstractPort.Relations;
            BTDataModelIface.IBusCfgOutPortRelations outPortRel         = busCfgData.Entities.OutPort.Relations;
            BTDataModelIface.IBusCfgOutPortData outPortData             = busCfgData.Entities.OutPort.Data;
            BTDataModelIface.IBusCfgLPDUData lpduData                   = busCfgData.Entities.LPDU.Data;
            BTDataModelIface.IBusCfgChannelData channelData             = busCfgData.Entities.Channel.Data;
            BTDataModelIface.IBusCfgLPDURelations lpduRel               = busCfgData.Entities.LPDU.Relations;            

            
            // Only Frame entities are accepted; anything else throws without a message.
            if (!busCfgData.Entities.Frame.CanHandleEntity(hilFrame))
            {
                throw new ArgumentException();
            }
            foreach (IObjectBase hilLpdu in frameRelations.IsChildOfBusCfgLPDU.Children(hilFrame))
            {
                // An unset mode counts as different, so it is always written.
                bool? currentMode = ParametersConfigurator.GetParameter<bool?>(
                        hilLpdu, lpduData.CommonTXBufferMode);
                //only change it, if needed.
                if (currentMode != useCommonBuffer || !currentMode.HasValue)
                {
                    //There should be only 1, cause this is the ECU view, so second channel should exist!
                    var hilLpduCh2 = lpduRel.RelatedHILLPDUOnTheSecondChannel.Children(hilLpdu).FirstOrDefault();
                    //HilLpdu on Channel 2 can exist, when ECU has 2 Ch's
                    if (hilLpduCh2 != null)
                    {
                        // Both channel LPDUs are switched together. An LPDU without a
                        // second-channel partner keeps its mode, yet IsChanged is still set below.
                        ParametersConfigurator.SetParameter(hilLpdu,
                                lpduData.CommonTXBufferMode, useCommonBuffer);
                        ParametersConfigurator.SetParameter(hilLpduCh2,
                                lpduData.CommonTXBufferMode, useCommonBuffer);
                        //Change Port Behaviour, if Buffer mode creates restrictions    
                        if (useCommonBuffer)
                        {
                            // Switching to the common buffer copies the LPDU's parameters onto all
                            // related elements.
                            ParametersConfigurator.CopyParameterFromAToBForAllRelevanteElements(hilLpdu, lpduRel,
                              frameRelations, signalRelations, signalInstRel, absPortRel, outPortRel,
                              channelData, lpduData, frameData, signalInstData, signalData, outPortData);
                        }

                        //Set properties of all other HilFrame-Childs recursively
                        foreach (IObjectBase hilFrameChild in lpduRel.IsParentOfBusCfgFrame.Children(hilLpdu))
                        {
                            // Recursion ends because sibling frames share this LPDU, which now
                            // already holds the new mode and is skipped by the check above.
                            if (hilFrameChild != hilFrame)
                            {
                                SetUseCommonBufferProperty(hilFrameChild, useCommonBuffer);
                            }
                        }
                    }

                    //mark KM as changed.
                    m_ConfigurationManager.IsChanged = true;
                }
            }

        }

        /// <summary>
        /// Configures the project to use multiple bus configuration.
        /// </summary>
        /// <param name="useMultipleBusses">
        /// If true, it switches to multiple bus configuration, if false, it switches
        /// to single bus configuration.
        /// </param>
        /// <param name="configID">
        /// Specifies the multiple bus configuration ID.
        /// If useMultipleBusses == true, then it should have a proper value, from 0 to 3,
        /// otherwise the configuration is refused.
        /// If useMultipleBusses == false, than the method omits its value.
        /// Please, visit the C++ FCH Code dSFCBlocksCDD.c to better see, what these
        /// values mean.
        /// </param>
        public void SetMultipleBusses(bool useMultipleBusses, uint configID)
        {
            //Get prerequisites
            BTDataModelIface.IBusCfgProjectSettingsData settingsData = busCfgData.Entities.ProjectSettings.Data;
            // Only the first ProjectSettings node and the first ECU are used; First() throws if
            // either is missing.
            BTDataModelIface.IBusCfgECUData ecuData = busCfgData.Entities.ECU.Data;
            IObjectBase projectSettingsEntity = busCfgData.Entities.ProjectSettings.TopNodes.First();
            IObjectBase ecuEntity = busCfgData.Entities.ECU.TopNodes.First();
            //Needed for restore values.
            bool? oldMultipleBussesOnCNOption = settingsData.PreparedForMultipleBussesOnCN.GetValue(projectSettingsEntity);
            // Both values are restored if the new configuration fails the consistency check.
            uint? oldConfigurationId = settingsData.ConfigurationId.GetValue(projectSettingsEntity);

            //Extra Section to test if the configurationId is correct.
            if (useMultipleBusses && configID < 4)
            {
                // Reached only for configID 0 to 3. A larger id with useMultipleBusses set falls
                // through every branch and changes nothing.
                if (configID > 0)
                {
                    torneTec.FlexRayMM.FlexRayDataModel.Interfaces.ESupportedCCType ccType = 
                        (torneTec.FlexRayMM.FlexRayDataModel.Interfaces.ESupportedCCType)ecuData.CCType.GetValue(ecuEntity);
                    // The default controller type cannot host multiple busses; only an error
                    // message is sent and nothing is changed.
                    if (ccType == default(torneTec.FlexRayMM.FlexRayDataModel.Interfaces.ESupportedCCType))
                    {
                        m_SendMessage(MessageIDList.FrCfgMM_BinaryCfgIsNotFreeForMultipleBus_Error, 
                            MessagePriority.Error, this,
                            EnumToString(ccType));
                    }
                    else
                    {
                        //Shift Tasks.
                        if (m_torneTecNodeConfigurationWizard.ShiftWizardTasks(true))
                        {
                            //Backup old values.
                            bool oldIsSettableValue = settingsData.AutomaticComDeliverTaskOffsetShift.IsSettable(projectSettingsEntity);
                            bool newIsSettableValue = settingsData.ConfigurationId.IsSettable(projectSettingsEntity);
                            //Set Multiple Busses Parameters to true/new value.
                            settingsData.AutomaticComDeliverTaskOffsetShift.SetSettable(projectSettingsEntity, true);
                            // New values are applied first and checked afterwards. On failure all
                            // four settings are restored and WCETs are recalculated again.
                            settingsData.PreparedForMultipleBussesOnCN.SetValue(projectSettingsEntity, true);
                            settingsData.ConfigurationId.SetSettable(projectSettingsEntity, true);
                            settingsData.ConfigurationId.SetValue(projectSettingsEntity, configID);
                            //Refresh Task WCETs.
                            RefreshAllTasksWCETs(ecuEntity);

                            //Check Consistency and revert to old values, if failed.
                            if (!m_torneTecNodeConsistencyChecker.CheckConfigurationConsistency(false))
                            {
                                //Reset to old values.
                                settingsData.AutomaticComDeliverTaskOffsetShift.SetSettable(projectSettingsEntity, oldIsSettableValue);
                                settingsData.PreparedForMultipleBussesOnCN.SetValue(projectSettingsEntity, oldMultipleBussesOnCNOption);
                                settingsData.ConfigurationId.SetSettable(projectSettingsEntity, newIsSettableValue);
                                settingsData.ConfigurationId.SetValue(projectSettingsEntity, oldConfigurationId);
                                //Refresh Task WCETs.
                                RefreshAllTasksWCETs(ecuEntity);
                            }
                            else
                            //Set flag that marks, that KM was changed.  
                            {
                                // In this branch IsChanged is set only when the check passes.
                                m_ConfigurationManager.IsChanged = true;
                            }
                            
                        }                        
                    }
                }
                else
                { //Set, if multiBus is true, but configId is 0.
                    // With id 0 the automatic deliver shift is reset to 0 and made non-settable.
                    // Because of &&, wizard tasks are not shifted if the first shift fails.
                    if (m_torneTecNodeConfigurationWizard.ShiftAutomaticComDeliverTasks(0) &&
                        m_torneTecNodeConfigurationWizard.ShiftWizardTasks(false))
                    {
                        //Backup old values.
                        bool oldIsAutoComShiftSettableValue = settingsData.AutomaticComDeliverTaskOffsetShift.IsSettable(projectSettingsEntity);
                        bool oldIsCnfIdSettableValue = settingsData.ConfigurationId.IsSettable(projectSettingsEntity);
                        //Set Multiple Busses Parameters to true/new value.
                        settingsData.AutomaticComDeliverTaskOffsetShift.SetSettable(projectSettingsEntity, false);
                        settingsData.PreparedForMultipleBussesOnCN.SetValue(projectSettingsEntity, true);
                        settingsData.ConfigurationId.SetSettable(projectSettingsEntity, true);
                        settingsData.ConfigurationId.SetValue(projectSettingsEntity, configID);
                        //Refresh Task WCETs.
                        RefreshAllTasksWCETs(ecuEntity);
                        //Set flag that marks, that KM was changed. 
                        m_ConfigurationManager.IsChanged = true;

                        //Check Consistency and revert to old values, if failed.
                        if (!m_torneTecNodeConsistencyChecker.CheckConfigurationConsistency(false))
                        {
                            //Reset to old values.
                            settingsData.AutomaticComDeliverTaskOffsetShift.SetSettable(projectSettingsEntity, oldIsAutoComShiftSettableValue);
                            settingsData.PreparedForMultipleBussesOnCN.SetValue(projectSettingsEntity, oldMultipleBussesOnCNOption);
                            settingsData.ConfigurationId.SetSettable(projectSettingsEntity, oldIsCnfIdSettableValue);
                            settingsData.ConfigurationId.SetValue(projectSettingsEntity, oldConfigurationId);
                            //Refresh Task WCETs.
                            RefreshAllTasksWCETs(ecuEntity);
                        }
                    }
                }
            }
            //Set for single bus option
            else if (!useMultipleBusses) {
                // Backups for the single-bus path. ConfigurationId's value is not backed up, only
                // its settable flag.
                bool oldIsAutoComShiftSettableValue = settingsData.AutomaticComDeliverTaskOffsetShift.IsSettable(projectSettingsEntity);
                bool? oldMultipleBusValue = settingsData.PreparedForMultipleBussesOnCN.GetValue(projectSettingsEntity);
                bool oldIsCnfIdSettableValue = settingsData.ConfigurationId.IsSettable(projectSettingsEntity);
                bool restoreBackup = false;

                //Either "Automatic" or "Manual" are allowed for single bus configuration. Shift them off.
                if (settingsData.AutomaticComDeliverTaskOffsetShift.GetValue(projectSettingsEntity).HasValue)
                {
                    // A shift of 0 allows switching straight to single bus. A non-zero shift
                    // leaves this step out.
                    if (settingsData.AutomaticComDeliverTaskOffsetShift.GetValue(projectSettingsEntity) == 0)
                    {
                        settingsData.AutomaticComDeliverTaskOffsetShift.SetSettable(projectSettingsEntity, false);
                        settingsData.PreparedForMultipleBussesOnCN.SetValue(projectSettingsEntity, false);
                        settingsData.ConfigurationId.SetSettable(projectSettingsEntity, false);
                        //Shift Wizard Task to 0.
                        m_torneTecNodeConfigurationWizard.ShiftWizardTasks(false);
                        RefreshAllTasksWCETs(ecuEntity);
                    }
                    //No else, because nothing was set. We should not change the KM.
                }
                else  //Inconsistent Values, revert everything.
                {
                    // No shift value at all is treated as inconsistent, and single-bus settings
                    // are forced.
                    settingsData.AutomaticComDeliverTaskOffsetShift.SetSettable(projectSettingsEntity, false);
                    settingsData.PreparedForMultipleBussesOnCN.SetValue(projectSettingsEntity, false);
                    settingsData.ConfigurationId.SetSettable(projectSettingsEntity, false);
                    m_torneTecNodeConfigurationWizard.ShiftWizardTasks(false);
                    RefreshAllTasksWCETs(ecuEntity);

                }
                //Shift both tasks off, if auto is set.
                if (m_torneTecNodeConfigurationWizard.ShiftAutomaticComDeliverTasks(0) &&
                    m_torneTecNodeConfigurationWizard.ShiftWizardTasks(false))
                {
 
                    //Shift Automatic Comdeliver Task. 
                    settingsData.AutomaticComDeliverTaskOffsetShift.SetSettable(projectSettingsEntity, false);
                    // The single-bus state is kept only when both shifts succeed. Setting
                    // restoreBackup to true keeps it; while it stays false, the block below writes
                    // the backups back.
                    settingsData.PreparedForMultipleBussesOnCN.SetValue(projectSettingsEntity, false);
                    settingsData.ConfigurationId.SetSettable(projectSettingsEntity, false);
                    restoreBackup = true; //This way we restore also "false" value from here.
                    RefreshAllTasksWCETs(ecuEntity);
                    m_ConfigurationManager.IsChanged = true;
                }                

                //Check Consistency and revert to old values, if failed.
                if (!restoreBackup)
                {
                    //Reset to old values.
                    settingsData.AutomaticComDeliverTaskOffsetShift.SetSettable(projectSettingsEntity, oldIsAutoComShiftSettableValue);
                    // Restores whatever the earlier steps may have forced, including the false
                    // values set above.
                    settingsData.PreparedForMultipleBussesOnCN.SetValue(projectSettingsEntity, oldMultipleBusValue);
                    settingsData.ConfigurationId.SetSettable(projectSettingsEntity, oldIsCnfIdSettableValue);
                    RefreshAllTasksWCETs(ecuEntity);
                }

            }
        }

        /// <summary>
        /// Acts only when ConfigurationId is settable and greater than 0; otherwise the call is
        /// ignored. .Value throws if the id is settable but unset.
        /// </summary>
        public void SetAutomaticComDeliverTaskOffsetShift(uint OffsetShiftValue)
        {            
            //Get prerequisites
            BTDataModelIface.IBusCfgProjectSettingsData settingsData = busCfgData.Entities.ProjectSettings.Data;
            BTDataModelIface.IBusCfgECUData ecuData = busCfgData.Entities.ECU.Data;
            IObjectBase projectSettingsEntity = busCfgData.Entities.ProjectSettings.TopNodes.First();

            //Shift task times, if Multi Bus is set.
            if (settingsData.ConfigurationId.IsSettable(projectSettingsEntity))
            {
                // Id 0 keeps the automatic shift fixed at 0, so no shift is applied.
                if (settingsData.ConfigurationId.GetValue(projectSettingsEntity).Value > 0) {
                    m_torneTecNodeConfigurationWizard.ShiftAutomaticComDeliverTasks(OffsetShiftValue);
                    //Set flag that marks, that KM was changed.
                    m_ConfigurationManager.IsChanged = true;
                }
                
            }
        }

        /// <summary>
        /// Returns a list of all possible Multiplexer Codes for a HIL_Frame. This is needed for setting the DefaultTransmissionModeTiming of a HILFrame consistently.
        /// </summary>
        /// <param name="frameId">The ID of a HILFrame Entity</param>
        /// <param name="EventSwitchCodes">Returns a list of valid Event MuxPDU SwitchCodes</param>
        /// <param name="CyclicSwitchCodes">Returns a list of valid Cyclic MuxPDU SwitchCodes</param>
        public void GetMuxPDUSwitchCodes(string frameId, out IList<uint> EventSwitchCodes, out IList<uint> CyclicSwitchCodes)
        {
            // An unknown frame id throws before the switch codes are collected.
            if (!busCfgData.Entities.Frame.ContainsEntity(frameId))
            {
                throw new Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions.EntityDoesNotExistException(frameId);
            }

            IObjectBase frameEntity = busCfgData.Entities.Frame.GetEntity(frameId);

            GetMuxPDUSwitchCodes(frameEntity, out EventSwitchCodes, out CyclicSwitchCodes, kMatrixData);
        }

        /// <summary>
        /// Returns the transmission modes supported by the passed <see cref="hilPDU"/>
        /// </summary>
        /// <returns>A collection of elements each one a transmission mode supported by the
        /// passed hilPDU.</returns>
        /// <param name="hilPDU">HilPDU to inspect for his supported transmission modes</param>
        public IEnumerable<uint> GetSupportedTransmissionModesOfHilPDU(IObjectBase hilPDU)
        {
            // The public overload always uses the current K-Matrix.
            return GetSupportedTransmissionModesOfHilPDU(hilPDU, kMatrixData);
        }

        /// <summary>
        /// Sets the transmission mode of specified hilPDU.
        /// </summary>
        /// <param name="hilPDU">hilPDU whom transmission mode is to be set</param>
        /// <param name="transmissionMode">the new transmission mode</param>
        public void SetTransmissionModeOfHilPDU(IObjectBase hilPDU, uint transmissionMode)
        {
            // A null ecuSubPDU makes hilPDU itself the source of the timings, i.e. it is treated
            // as a header.
            SetTransmissionModeOfHilPDU(hilPDU, transmissionMode, null, kMatrixData);
        }
        /// <summary>
        /// Set Transmission Mode of hilPDU
        /// Set ECU mode with the ecuSubPDU timing and ST version of Frame/Signal.
        /// If no ecu commented with ecuSubPDU reference, then update headers mode and HIL and ECU.
        /// </summary>
        /// <param name="hilPDU">HILPDU or MUXGroup</param>
        /// <param name="transmissionMode">Mode</param>
        /// <param name="ecuSubPDU">null => hilPDU is a header</param>
        /// <param name="kMatrixData">Data</param>
        internal void SetTransmissionModeOfHilPDU(IObjectBase hilPDU, uint transmissionMode, IObjectBase ecuSubPDU,
            BTDataModelIface.IKMatrixData kMatrixData)
        {
            //Find out the KMatrix timing for the passed mode.
            IObjectBase timing = ecuSubPDU != null
                       ? GetTransmissionModeTimingsOfHilPDU(ecuSubPDU, kMatrixData).FirstOrDefault(el =>
                              kMatrixData.Entities.TransmissionModeTiming.Data.TransmissionMode.GetValue(el).Equals(
                                  transmissionMode))
                       : GetTransmissionModeTimingsOfHilPDU(hilPDU, kMatrixData).FirstOrDefault(el =>
                              kMatrixData.Entities.TransmissionModeTiming.Data.TransmissionMode.GetValue(el).Equals(
                                  transmissionMode));

            // A mode the PDU does not support leaves the frame unchanged without an error.
            if (timing == null)
            {
                return;
            }

            // The id field and the relation are kept in step. Clear comes before Add so the frame
            // holds exactly one default timing.
            busCfgData.Entities.Frame.Data.DefaultTransmissionModeTimingId.SetValue(hilPDU, IdAccessor.GetValue(timing));
            busCfgData.Entities.Frame.Relations.DefaultTransmissionModeTiming.Clear(hilPDU);
            busCfgData.Entities.Frame.Relations.DefaultTransmissionModeTiming.Add(timing, hilPDU);
            busCfgData.Entities.Frame.Data.OverrideDefaultTransmissionMode.SetSettable(hilPDU, true); //if mode is set then also, override must be set.
        }
        
        /// <summary>
        /// Returns the supported transmissionModes of a HilPDU
        /// The underlaying KMatrix is not the CurrentKMatrix thats why needs to be passed
        /// </summary>
        /// <param name="hilPDU">The hilPDU</param>
        /// <param name="kMatrixData">The Kmatrix to navigate through</param>
        /// <returns></returns>
        private IEnumerable<uint> GetSupportedTransmissionModesOfHilPDU(
            IObjectBase hilPDU, BTDataModelIface.IKMatrixData kMatrixData)
        {
            //Get all timings.
            IEnumerable<IObjectBase> timings = GetTransmissionModeTimingsOfHilPDU(hilPDU, kMatrixData);

            //Project all Transmission Mode Objects to a list of their ids.
            IEnumerable<uint?> supportedModes =
                timings.Select(el => kMatrixData.Entities.TransmissionModeTiming.Data.TransmissionMode.GetValue(el));

            //Order, Filter out Timings without IDs and cast
            return from timing in supportedModes
                   where timing.HasValue
                   orderby timing
                   select timing.Value;

        }

        #endregion
    }
}
