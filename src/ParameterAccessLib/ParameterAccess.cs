namespace torneTec.FlexRayMM.FlexRayConfigurationManager.ParameterAccessLib
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using TorneTec.Hbc.Data;
    using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
    using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
    using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
    using torneTec.FlexRayMM.FlexRayConfigurationManager.Properties;
    using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
    using torneTec.FlexRayMM.ProjectManager.Interfaces;

    /// <summary>
    /// Provides parameter access for the FlexRay configuration.
    /// This class provides all methods necessary for setting and getting values
    /// of the different configuration parameters.
    /// </summary>
    public class ParameterAccess : IParameterAccess
    {
        /// <summary>
        /// The parameter mapper dictionary connecting the respective parameter with the
        /// respective mapping function.
        /// </summary>
        private readonly Dictionary<string, TwoParametersFunction<object, IObjectBase>> parameterMapper;

        /// <summary>
        /// The mapping functions implementation.
        /// </summary>
        private readonly MappingFunctions mappingFunctions;

        /// <summary>
        /// The node configuration supporter.
        /// </summary>
        private readonly IdSPACENodeConfigurationSupporter supporter;

        /// <summary>
        /// The propagations in this configuration run.
        /// </summary>
        private readonly List<PropagationHolder> m_Propagations;

        /// <summary>
        /// The ID accessor.
        /// </summary>
        private IDataAccessor<string> IdAccessor;

        /// <summary>
        /// Initializes a new instance of the ParameterAccess class.
        /// </summary>
        /// <param name="configManager">The configuration manager.</param>
        public ParameterAccess(IFlexRayConfigurationManager configManager)
        {
            // The helpers receive this instance before parameterMapper and m_Propagations exist,
            // so their constructors must not set parameters through it.
            this.ConfigurationManager = configManager;
            this.supporter = configManager.GetdSPACENodeConfigurationSupporter();
            this.mappingFunctions = new MappingFunctions(this, configManager);
            this.Synchronizer = new HelperFunctions(this, configManager);

            // Keys are the accessor names read from AdditionalInformation("Name"); names not
            // listed here count as processed. TX and RX variants share one function, which has to
            // tell them apart from the accessor it receives. Add throws ArgumentException on a
            // duplicate key, so each name appears once.
            this.parameterMapper = new Dictionary<string, TwoParametersFunction<object, IObjectBase>>();
            this.parameterMapper.Add(
                "TXRawDataSLGeneration",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.RawDataSLGeneration));
            this.parameterMapper.Add(
                "RXRawDataSLGeneration",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.RawDataSLGeneration));
            this.parameterMapper.Add(
                "FlexRayKeyFrameType",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.FlexRayKeyFrameType));
            this.parameterMapper.Add(
                "TXCRCAlgorithmId",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.CRCAlgorithmId));
            this.parameterMapper.Add(
                "RXCRCAlgorithmId",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.CRCAlgorithmId));
            this.parameterMapper.Add(
                "IsUsedAsAliveCounter",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.IsUsedAsAliveCounter));
            this.parameterMapper.Add(
                "TXPayloadLengthPort",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.PayloadLengthPort));
            this.parameterMapper.Add(
                "RXPayloadLengthPort",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.PayloadLengthPort));
            this.parameterMapper.Add(
                "MaxNumberOfSLTXRawDataBytes",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.MaxNumOfRawDataBytes));
            this.parameterMapper.Add(
                "MaxNumberOfSLRXRawDataBytes",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.MaxNumOfRawDataBytes));

            #region edit-test
            this.parameterMapper.Add(
                "IsRXPayloadLengthManipulable",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.PayloadLengthManipulable));
            #endregion

            #region add-test
            this.parameterMapper.Add(
                "ArePhysicalDataTypesDeduced",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.PhysicalDataTypesDeduced));
            this.parameterMapper.Add(
                "BufferTransmissionMode",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.SetBufferTransmissionMode));

            this.parameterMapper.Add(
                "CodedDefaultValue",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.CodedDefaultValue));
            this.parameterMapper.Add(
                "PhysicalDefaultValue",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.PhysicalDefaultValue));

            this.parameterMapper.Add(
                "CodedInitialValue",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.CodedInitialValue));
            this.parameterMapper.Add(
                "PhysicalInitialValue",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.PhysicalInitialValue));

            this.parameterMapper.Add(
                "TxCCMembership",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.TxCCMembershipHandler));
            this.parameterMapper.Add(
                "RxCCMembership",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.RxCCMembershipHandler));
            this.parameterMapper.Add(
                "MonitoringCCMembership",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.MonitoringControllerHandler));
            this.parameterMapper.Add(
                "IsInMonitoring",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.IsInMonitoringHandler));
            this.parameterMapper.Add(
                "IsInConfiguration",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.IsInConfigurationHandler));
            this.parameterMapper.Add(
                "ECUDisableMode",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.ECUDisableModeHandler));
            this.parameterMapper.Add(
                "DefaultCyclicSwitchCode",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.DefaultCyclicSwitchCode));
            this.parameterMapper.Add(
                "DefaultEventSwitchCode",
                new TwoParametersFunction<object, IObjectBase>(this.mappingFunctions.DefaultEventSwitchCode));

            #endregion

            this.m_Propagations = new List<PropagationHolder>();
        }

        /// <summary>
        /// The delegate of the mapping functions.
        /// Maps a parameter and a corresponding element to the respective parameter
        /// of the node configuration supporter.
        /// </summary>
        /// <typeparam name="T1">The generic type of the parameter.</typeparam>
        /// <typeparam name="T2">The generic type of the element.</typeparam>
        /// <param name="parameter1">The parameter</param>
        /// <param name="parameter2">The element</param>
        /// <returns>
        /// <b>True</b> when the internal mapping has taken place,
        /// <b>false</b> when no mapping of the value exists.
        /// </returns>
        private delegate bool TwoParametersFunction<in T1, in T2>(T1 parameter1, T2 parameter2);

        /// <summary>
        /// Gets or sets the helper functions.
        /// </summary>
        /// <value>The synchronizer.</value> 
        internal HelperFunctions Synchronizer { get; private set; }

        /// <summary> 
        /// Gets or sets a value indicating whether the working
        /// thread is currently working on the second channel.
        /// </summary>
        /// <value><c>True</c> if working second channel; otherwise, <c>false</c>.</value> 
        internal bool WorkingSecondChannel { get; set; }

        /// <summary>
        /// Gets or sets the configuration manager.
        /// </summary>
        /// <value>The configuration manager.</value> 
        internal IFlexRayConfigurationManager ConfigurationManager { get; private set; }

        #region add-test
        /// <summary>
        /// Updates the physical values and the default SL data type of every signal.
        /// </summary>
        internal void UpdatePhysicalValueAndDefaultSLDataTypeParameters()
        {
            // Every BusCfg signal must resolve to a KMatrix coding with the usable flag set.
            // Otherwise the loop stops at that signal with an exception, leaving earlier signals
            // already updated.
            IEnumerable<IObjectBase> hilSignals;
            hilSignals = this.ConfigurationManager.GetBusCfgData().Entities.Signal.TopNodes;

            foreach (IObjectBase hilSignal in hilSignals)
            {
                this.SetPhysicalValueParameters(hilSignal);
                this.SetDefaultSLDataTypeParameter(hilSignal);
            }
        }

        private void SetPhysicalValueParameters(IObjectBase hilSignal)
        {
            // The KMatrix ID accessor is placed in the shared field to read the coding's ID. Every
            // other user assigns the BusCfg accessor before use.
            this.IdAccessor = this.ConfigurationManager.GetKMatrixData().Entities.Element.Data.Id;
            IdSPACENodeConfigurationSupporter supporter = this.ConfigurationManager.GetdSPACENodeConfigurationSupporter();

            IDataAccessor<object> codedInitialValueAccessor =
                this.ConfigurationManager.GetBusCfgData().Entities.Signal.Data.CodedInitialValue;
            IDataAccessor<object> codedDefaultValueAccessor =
                this.ConfigurationManager.GetBusCfgData().Entities.Signal.Data.CodedDefaultValue;
            IDataAccessor<object> physicalInitialValueAccessor =
                this.ConfigurationManager.GetBusCfgData().Entities.Signal.Data.PhysicalInitialValue;
            IDataAccessor<object> physicalDefaultValueAccessor =
                this.ConfigurationManager.GetBusCfgData().Entities.Signal.Data.PhysicalDefaultValue;

            if (this.IsPhysicalDataTypeUsable(hilSignal))
            {
                // Get KMatrix signal
                IBusCfgSignalRelations busCfgSignalRelations =
                    this.ConfigurationManager.GetBusCfgData().Entities.Signal.Relations;
                // The chain HIL signal, ECU signal, KMatrix coding must exist. First throws
                // InvalidOperationException when the signal has no ECU reference or the ECU signal
                // has no coding.
                IObjectBase ecuSignal = busCfgSignalRelations.ECUSignalRef.Children(hilSignal).First();

                IKMatrixSignalRelations kMatrixSignalRelations =
                    this.ConfigurationManager.GetKMatrixData().Entities.Signal.Relations;
                string signalId =
                    this.IdAccessor.GetValue(
                        kMatrixSignalRelations.IsParentOfKMatrixCoding.Children(ecuSignal).First());

                // The physical values are made configurable before writing, because
                // SetParameterInternal throws AccessViolationException on a parameter that is not
                // configurable.
                this.SetConfigurable(hilSignal, physicalInitialValueAccessor, true);
                this.SetConfigurable(hilSignal, physicalDefaultValueAccessor, true);

                // The supporter converts coded values to physical ones, which are stored as en-US
                // text. The decimal separator is therefore always a point, e.g. "12.5" and never
                // "12,5".
                this.SetParameter(
                    hilSignal,
                    physicalInitialValueAccessor,
                    Convert.ToString(
                        supporter.GetPhysicalValue(
                            codedInitialValueAccessor.GetValue(hilSignal),
                            signalId),
                            CultureInfo.GetCultureInfo("en-US")));
                this.SetParameter(
                    hilSignal,
                    physicalDefaultValueAccessor,
                    Convert.ToString(
                        supporter.GetPhysicalValue(
                            codedDefaultValueAccessor.GetValue(hilSignal),
                            signalId),
                            CultureInfo.GetCultureInfo("en-US")));
            }
            else
            {
                // The values are cleared while still settable and only then locked. A write to a
                // locked parameter throws, so swapping these steps would make the clearing fail.
                this.SetConfigurable(hilSignal, physicalInitialValueAccessor, true);
                this.SetConfigurable(hilSignal, physicalDefaultValueAccessor, true);

                this.SetParameter(hilSignal, physicalInitialValueAccessor, null);
                this.SetParameter(hilSignal, physicalDefaultValueAccessor, null);

                this.SetConfigurable(hilSignal, physicalInitialValueAccessor, false);
                this.SetConfigurable(hilSignal, physicalDefaultValueAccessor, false);
            }
        }

        private void SetDefaultSLDataTypeParameter(IObjectBase hilSignal)
        {
            IDataAccessor<EDataTypeTypes?> defaultSLDataTypeAccessor =
                this.ConfigurationManager.GetBusCfgData().Entities.Signal.Data.DefaultSLDataType;

            if (this.IsPhysicalDataTypeUsable(hilSignal))
            {
                this.SetConfigurable(hilSignal, defaultSLDataTypeAccessor, true);

                // An unset data type defaults to Coded. The enum is formatted and parsed back by
                // name, so a set value is kept. For example, null becomes Coded, while Physical
                // stays Physical and is not rewritten, since equal values are skipped.
                EDataTypeTypes dataTypeTypesEnumValue =
                    (EDataTypeTypes)Enum.Parse(
                        typeof(EDataTypeTypes),
                        Convert.ToString(defaultSLDataTypeAccessor.GetValue(hilSignal) ?? EDataTypeTypes.Coded,
                        CultureInfo.GetCultureInfo("en-US")));

                this.SetParameter(hilSignal, defaultSLDataTypeAccessor, dataTypeTypesEnumValue);
            }
            else
            {
                // Same order as for the physical values: unlock, write Unspecified, lock again.
                this.SetConfigurable(hilSignal, defaultSLDataTypeAccessor, true);

                this.SetParameter(hilSignal, defaultSLDataTypeAccessor, EDataTypeTypes.Unspecified);

                this.SetConfigurable(hilSignal, defaultSLDataTypeAccessor, false);
            }
        }

        private bool IsPhysicalDataTypeUsable(IObjectBase hilSignal)
        {
            IBusCfgSignalRelations busCfgSignalRelations =
                this.ConfigurationManager.GetBusCfgData().Entities.Signal.Relations;
            IObjectBase ecuSignal = busCfgSignalRelations.ECUSignalRef.Children(hilSignal).First();

            IKMatrixSignalRelations kMatrixSignalRelations =
                this.ConfigurationManager.GetKMatrixData().Entities.Signal.Relations;
            IObjectBase kMatrixSignalCoding =
                kMatrixSignalRelations.IsParentOfKMatrixCoding.Children(ecuSignal).First();

            IDataAccessor<bool?> isPhysicalDataTypeUsableAccessor =
                this.ConfigurationManager.GetKMatrixData().Entities.Coding.Data.IsPhysicalDataTypeUsable;

            // Value throws InvalidOperationException when the coding has no
            // IsPhysicalDataTypeUsable value. A missing ECU signal or coding makes First throw
            // above.
            return isPhysicalDataTypeUsableAccessor.GetValue(kMatrixSignalCoding).Value;
        }
        #endregion

        /// <summary>
        /// Maps the parameter to the corresponding internal version. 
        /// </summary>
        /// <typeparam name="T">The generic parameter type.</typeparam>
        /// <param name="parameter">The parameter value.</param>
        /// <param name="parameterName">The encoded parameter name.</param>
        /// <param name="element">The element to map the value to.</param>
        /// <returns>
        /// <b>True</b> when the internal mapping has taken place,
        /// <b>false</b> when no mapping of the value exists.
        /// </returns>
        private bool MapParameters<T>(IDataAccessor<T> parameter, string parameterName, IObjectBase element)
        {
            // The BusCfg ID accessor is put back because SetPhysicalValueParameters leaves the
            // KMatrix ID accessor in this shared field.
            this.IdAccessor = this.ConfigurationManager.GetBusCfgData().Entities.Element.Data.Id;

            bool processedParameter = true;

            TwoParametersFunction<object, IObjectBase> mappingFunction;

            // The accessor itself is passed to the mapping function, not the value.
            if (this.parameterMapper.TryGetValue(parameterName, out mappingFunction))
            {
                processedParameter = mappingFunction(parameter, element);
            }

            return processedParameter;
        }

        /// <summary>
        /// Applies the parameter to the second channel element if required.
        /// </summary>
        /// <typeparam name="T">The generic parameter type.</typeparam>
        /// <param name="element">The element .</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="value">The value.</param>
        private void SecondChannelHandler<T>(IObjectBase element, IDataAccessor<T> parameter, T value)
        {
            // WorkingSecondChannel guards against re-entry. While a value is being mirrored, any
            // nested call that reaches this method returns at once, so the mirror is not mirrored
            // back. The finally block resets the flag even when the copy throws.
            if (!this.WorkingSecondChannel)
            {
                this.WorkingSecondChannel = true;
                try
                {
                    // Only these entity types are mirrored; other elements are left untouched on
                    // the second channel.
                    if (this.ConfigurationManager.GetBusCfgData().Entities.Signal.CanHandleEntity(element)
                        || this.ConfigurationManager.GetBusCfgData().Entities.SignalInstance.CanHandleEntity(element)
                        || this.ConfigurationManager.GetBusCfgData().Entities.InPort.CanHandleEntity(element)
                        || this.ConfigurationManager.GetBusCfgData().Entities.OutPort.CanHandleEntity(element)
                        || this.ConfigurationManager.GetBusCfgData().Entities.Frame.CanHandleEntity(element)
                        || this.ConfigurationManager.GetBusCfgData().Entities.LPDU.CanHandleEntity(element))
                    {
                        IObjectBase secondChannelElement = ParametersConfigurator
                            .GetSecondChannelElement(element, this.ConfigurationManager.GetBusCfgData());

                        // Mirroring happens when the element's LPDU uses the common TX buffer. The
                        // three transmission-mode properties are mirrored whatever the buffer mode
                        // is. An element without a second-channel counterpart is not mirrored.
                        if (ParameterAccess.UseCommonBuffer(this.ConfigurationManager, element)
                            || ShallPropertyBeConfiguredForBothChannel(parameter))
                        {
                            if (secondChannelElement != null)
                            {
                                // Configurability is checked on the first-channel element. The
                                // counterpart is written through SetParameterInternal, so its own
                                // check still applies there, except for DefaultTransmissionMode.
                                if (this.GetConfigurable(element, parameter))
                                {
                                    this.SetParameterInternal(secondChannelElement, parameter, value);
                                }
                                else
                                {
                                    string parameterName =
                                        parameter.AdditionalInformation("Name").ToString();

                                    throw new AccessViolationException(string.Format(
                                        "Parameter {0} on Element {1} is not configurable. Change this if wasn't intended.",
                                        parameterName,
                                        element));
                                }
                            }
                        }
                    }
                }
                finally
                {
                    this.WorkingSecondChannel = false;
                }
            }
        }

        private static bool ShallPropertyBeConfiguredForBothChannel<T>(IDataAccessor<T> parameter)
        {
            string propName = parameter.AdditionalInformation("Name").ToString();
            return propName.Equals("DefaultTransmissionMode") ||
                propName.Equals("OverrideDefaultTransmissionMode") ||
                propName.Equals("EnableTXTransmissionModesSLInterface");
        }

        /// <summary>
        /// Checks whether USE_COMMON_TX_BUFFER is set for the LPDU the given element belongs to.
        /// </summary>
        /// <param name="flexRayConfigManager">The FlexRay configuration manager.</param>
        /// <param name="element">The element ECU LPDU or ECU frame of the outgoing LPDU</param>
        /// <returns>True if property USE_COMMON_TX_BUFFER is set; otherwise, false.</returns>
        private static bool UseCommonBuffer(IFlexRayConfigurationManager flexRayConfigManager, IObjectBase element)
        {
            bool ret = false;
            // The element is followed up to its LPDU, and CommonTXBufferMode is read there; an
            // unset mode counts as false. Ports, frames and signal instances take the first
            // related LPDU, and First throws when the chain is broken.
            IDataAccessor<bool?> useCommonBufferAcc = flexRayConfigManager.GetBusCfgData().Entities.LPDU.Data.CommonTXBufferMode;

            if (flexRayConfigManager.GetBusCfgData().Entities.AbstractPort
                .CanHandleEntity(element))
            {
                var prelation = flexRayConfigManager.GetBusCfgData().Entities.AbstractPort.Relations;
                var parent = prelation.IsParentOfBusCfgLPDU.Children(element).First();
                var useCommonBuffer = useCommonBufferAcc.GetValue(parent);

                if (useCommonBuffer.GetValueOrDefault())
                {
                    ret = true;
                }
            }
            else if (flexRayConfigManager.GetBusCfgData().Entities.Frame
                .CanHandleEntity(element))
            {
                var frelation = flexRayConfigManager.GetBusCfgData().Entities.Frame.Relations;
                var parent = frelation.IsChildOfBusCfgLPDU.Children(element).First();
                var useCommonBuffer = useCommonBufferAcc.GetValue(parent);

                if (useCommonBuffer.GetValueOrDefault())
                {
                    ret = true;
                }
            }
            else if (flexRayConfigManager.GetBusCfgData().Entities.SignalInstance
                .CanHandleEntity(element))
            {
                var siRelation = flexRayConfigManager.GetBusCfgData().Entities.SignalInstance.Relations;
                var element1 = siRelation.IsChildOfBusCfgFrame.Children(element).First();

                var frelation = flexRayConfigManager.GetBusCfgData().Entities.Frame.Relations;
                var element2 = frelation.IsChildOfBusCfgLPDU.Children(element1).First();

                var useCommonBuffer = useCommonBufferAcc.GetValue(element2);

                if (useCommonBuffer.GetValueOrDefault())
                {
                    ret = true;
                }
            }
            else if (flexRayConfigManager.GetBusCfgData().Entities.Signal
                .CanHandleEntity(element))
            {
                var sRelation = flexRayConfigManager.GetBusCfgData().Entities.Signal.Relations;
                // A signal counts as using the common buffer if any of its instances lies in such
                // an LPDU. A signal with no instances gives false.
                foreach (var signalInstance in sRelation.IsParentOfBusCfgSignalInstance.Children(element))
                {
                    var siRelation = flexRayConfigManager.GetBusCfgData().Entities.SignalInstance.Relations;
                    var element1 = siRelation.IsChildOfBusCfgFrame.Children(signalInstance).First();

                    var frelation = flexRayConfigManager.GetBusCfgData().Entities.Frame.Relations;
                    var element2 = frelation.IsChildOfBusCfgLPDU.Children(element1).First();

                    var useCommonBuffer = useCommonBufferAcc.GetValue(element2);

                    if (useCommonBuffer.GetValueOrDefault())
                    {
                        ret = true;
                        break;
                    }
                }
            }
            else if (flexRayConfigManager.GetBusCfgData().Entities.LPDU
                .CanHandleEntity(element))
            {
                var useCommonBuffer = useCommonBufferAcc.GetValue(element);

                if (!useCommonBuffer.HasValue)
                {
                    return false;
                }

                return useCommonBuffer.Value;
            }
            else
            {
                // Any other entity type is rejected with IncorrectEntityTypeException carrying the
                // element's ID and type name.
                throw new IncorrectEntityTypeException(
                    flexRayConfigManager.GetBusCfgData().Entities.Element.Data.Id.GetValue(element),
                    flexRayConfigManager.GetBusCfgData().Entities.Element.Data.EntityTypeName.GetValue(element));
            }

            return ret;
        }

        #region add-test
        private bool CanValueBeSet<T>(IObjectBase element, dynamic parameter, T value)
        {
            // The result is true or an exception; canBeSet is never set to false. Alive counter
            // values go to the synchronizer checks, and names not listed are accepted.
            bool canBeSet = true;

            string parameterName = parameter.AdditionalInformation("Name").ToString();

            switch (parameterName)
            {
                case "AliveCounterStart":
                    this.Synchronizer.CheckAliveCounterStartValue(element, value);
                    break;

                case "AliveCounterStop":
                    this.Synchronizer.CheckAliveCounterStopValue(element, value);
                    break;

                case "AliveCounterIncrement":
                    this.Synchronizer.CheckAliveCounterStepValue(element, value);
                    break;

                case "MaxNumberOfSLTXRawDataBytes":
                case "MaxNumberOfSLRXRawDataBytes":
                    // A null byte count skips the check. Otherwise only zero and counts above the
                    // ECU frame's payload length are rejected. With a payload of 32, 0 and 33
                    // throw, while 1 and 32 pass. The ECU frame and its payload length must exist.
                    if (value != null)
                    {
                        IBusCfgFrameRelations busCfgFrameRelations =
                            this.ConfigurationManager.GetBusCfgData().Entities.Frame.Relations;

                        IObjectBase ecuFrame =
                            busCfgFrameRelations.ECUFrameRef.Children(element).First();

                        IDataAccessor<int?> payloadLengthAccessor =
                            this.ConfigurationManager.GetKMatrixData().Entities.Frame.Data.PayloadLength;

                        int frameLength = this.GetParameter<int?>(ecuFrame, payloadLengthAccessor).Value;
                        var rawDataBytes = Convert.ToInt32(value);

                        if ((rawDataBytes == 0) || (rawDataBytes > frameLength))
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                    }

                    break;
            }

            return canBeSet;
        }

        private void EvaluatePropagation<T>(IObjectBase port, IDataAccessor<T> parameter, T value)
        {
            // This only records what PropagationHandler does later. Status settings propagate only
            // from in ports; the other names propagate from any element. Each name yields at most
            // one entry.
            string parameterName = parameter.AdditionalInformation("Name").ToString();

            if (this.ConfigurationManager.GetBusCfgData().Entities.InPort
                .CanHandleEntity(port))
            {
                switch (parameterName)
                {
                    case "ReadStatusPort":
                    case "GenerateTRCSignalStatusVariables":
                        this.m_Propagations.Add(
                            new PropagationHolder(parameter, port, value, PropagationType.Port, 0));
                        break;
                }
            }

            switch (parameterName)
            {
                case "AliveCounterIncrement":
                case "AliveCounterStart":
                case "AliveCounterStop":
                case "IsUsedAsAliveCounter":
                case "SLBlockGeneration":
                case "GenerateTRCSignalAliveCounterVariables":
                case "GenerateTRCSignalValueVariables":
                    this.m_Propagations.Add(
                        new PropagationHolder(parameter, port, value, PropagationType.Port, 0));
                    break;

                case "InitSLModelStartHWEnable":
                    IBusCfgFrameRelations busCfgFrameRelations =
                        this.ConfigurationManager.GetBusCfgData().Entities.Frame.Relations;

                    IObjectBase ecuFrame =
                        busCfgFrameRelations.ECUFrameRef.Children(port).First();

                    IDataAccessor<int?> slotIdAccessor =
                        this.ConfigurationManager.GetKMatrixData().Entities.Frame.Data.SlotId;

                    // The slot id is captured when the entry is recorded. An unset SlotId throws
                    // InvalidOperationException.
                    int slotId =
                        slotIdAccessor.GetValue(ecuFrame).Value;

                    this.m_Propagations.Add(
                        new PropagationHolder(
                            parameter,
                            port,
                            value,
                            PropagationType.FrameWithSlotID,
                            slotId));

                    break;

                case "GenerateTRCPDUTXControlVariables":
                case "GenerateTRCPDURawDataVariables":
                case "GenerateTRCPDUCRCVariables":
                case "GenerateTRCPDUUpdateBitVariables":
                case "GenerateTRCPDUReceiveStatusVariables":
                    this.m_Propagations.Add(
                        new PropagationHolder(parameter, port, value, PropagationType.Frame, 0));
                    break;
            }

            if (parameterName == "GenerateTRCSignalValidityVariables")
            {
                this.m_Propagations.Add(
                    new PropagationHolder(parameter, port, value, PropagationType.Other, 0));
            }
        }

        internal bool IsFrameUsedForXCP(IObjectBase hilFrame)
        {
            // The result is true only for XCP command or response frames in a cluster whose XCP
            // master node ID is set. Only the first root and its first cluster are read. The frame
            // content type must be set, or Value throws.
            bool retVal = false;

            IBusCfgFrameRelations busCfgFrameRelations =
                this.ConfigurationManager.GetBusCfgData().Entities.Frame.Relations;

            IObjectBase ecuFrame =
                busCfgFrameRelations.ECUFrameRef.Children(hilFrame).First();

            IDataAccessor<EFrameContentType?> frameContentTypeAccessor =
                this.ConfigurationManager.GetKMatrixData().Entities.Frame.Data.FrameContentType;

            EFrameContentType frameContentType =
                frameContentTypeAccessor.GetValue(ecuFrame).Value;

            retVal = (frameContentType == EFrameContentType.XCPoverFlexRayCommandFrame)
                     || (frameContentType == EFrameContentType.XCPoverFlexRayResponseFrame);

            IObjectBase serverConfig = this.ConfigurationManager.GetBusCfgData().Entities.Root.TopNodes.First();
            IObjectBase serverCluster = this.ConfigurationManager.GetBusCfgData().Entities.Root.Relations.IsParentOfBusCfgCluster.Children(serverConfig).First();

            IDataAccessor<string> xcpMasterNodeId =
                this.ConfigurationManager.GetBusCfgData().Entities.Cluster.Data.XCPMasterNodeId;

            return retVal && xcpMasterNodeId.GetValue(serverCluster) != null;
        }

        private void SpecialHandling<T>(IObjectBase element, IDataAccessor<T> parameter, T value)
        {
            this.IdAccessor = this.ConfigurationManager.GetBusCfgData().Entities.Element.Data.Id;

            string parameterName = parameter.AdditionalInformation("Name").ToString();

            switch (parameterName)
            {
                case "IsRXPayloadLengthManipulable":
                    bool isSendingFrame = parameterName.StartsWith("T");

                    // Find all affected ports
                    IBusCfgFrameRelations busCfgFrameRelations =
                        this.ConfigurationManager.GetBusCfgData().Entities.Frame.Relations;

                    IEnumerable<IObjectBase> portUsingFrame = isSendingFrame
                        ? busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(element)
                        : busCfgFrameRelations.IsChildOfBusCfgInPort.Children(element);

                    foreach (IObjectBase port in portUsingFrame)
                    {
                        this.supporter.SetPayloadLengthManipulationProperty(
                        this.IdAccessor.GetValue(element),
                        this.IdAccessor.GetValue(port));
                    }

                    // Besonderheit bei USE_COMMON_TX_BUFFER=TRUE zu berücksichtigen
                    IObjectBase secondChannelElement = ParametersConfigurator.GetSecondChannelElement(element, this.ConfigurationManager.GetBusCfgData());
                    if (ParameterAccess.UseCommonBuffer(this.ConfigurationManager, element) && secondChannelElement != null)
                    {
                        portUsingFrame = isSendingFrame
                            ? busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(secondChannelElement)
                            : busCfgFrameRelations.IsChildOfBusCfgInPort.Children(secondChannelElement);

                        foreach (IObjectBase port in portUsingFrame)
                        {
                            this.supporter.SetPayloadLengthManipulationProperty(
                            this.IdAccessor.GetValue(secondChannelElement),
                            this.IdAccessor.GetValue(port));
                        }
                    }

                    // Internal values update
                    IObjectBase port2 = isSendingFrame
                            ? busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(element).First()
                            : busCfgFrameRelations.IsChildOfBusCfgInPort.Children(element).First();
                    IBusCfgAbstractPortRelations busCfgAbstractPortRelations =
                        this.ConfigurationManager.GetBusCfgData().Entities.AbstractPort.Relations;

                    IObjectBase ecu = busCfgAbstractPortRelations.IsChildOfBusCfgECU.Children(port2).First();

                    this.RecalculateAllWCETs(ecu, parameter);

                    // New 01/02/2011: It's possible that the changed property violates some configuration rule.
                    if (!this.ConfigurationManager.GetdSPACENodeConsistencyChecker().CheckConfigurationConsistency(false))
                    {
                        // Backoff
                        IDataAccessor<bool?> isRXPayloadLengthManipulableAccessor =
                            this.ConfigurationManager.GetBusCfgData().Entities.Frame.Data.IsRXPayloadLengthManipulable;

                        bool? isRXPayloadLengthManipulableValue =
                            this.GetParameter(element, isRXPayloadLengthManipulableAccessor);

                        this.SetParameterInternal(
                            element,
                            (IDataAccessor<bool?>)parameter,
                            isRXPayloadLengthManipulableValue == null ? null : !isRXPayloadLengthManipulableValue);

                        port2 = isSendingFrame
                            ? busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(element).First()
                            : busCfgFrameRelations.IsChildOfBusCfgInPort.Children(element).First();
                        port2 = busCfgAbstractPortRelations.IsChildOfBusCfgECU.Children(port2).First();

                        this.RecalculateAllWCETs(port2, parameter);
                    }

                    break;
            }
        }

        private EDataTypeTypes GetNamedType(string parameterName)
        {
            // Any name containing "Physical" is checked as a physical value and all others as
            // coded. For example, "PhysicalInitialValue" gives Physical and "AliveCounterStart"
            // gives Coded.
            EDataTypeTypes retVal = EDataTypeTypes.Coded;

            if (parameterName.Contains("Physical"))
            {
                return EDataTypeTypes.Physical;
            }

            return retVal;
        }

        /// <summary>
        /// Checks given value for correctness (in certain cases) and returns the
        /// checked value.
        /// </summary>
        /// <typeparam name="T">The generic parameter type</typeparam>
        /// <param name="element">The objectbase element</param>
        /// <param name="parameter">The parameter</param>
        /// <param name="value">The value to check</param>
        /// <returns>The (possible) corrected value</returns>
        internal object ValueCorrectnessCheck<T>(IObjectBase element, dynamic parameter, T value)
        {
            string parameterName =
                parameter.AdditionalInformation("Name").ToString();

            object ret = value;

            switch (parameterName)
            {
                case "CodedDefaultValue":
                case "CodedInitialValue":
                case "PhysicalDefaultValue":
                case "PhysicalInitialValue":
                case "AliveCounterStart":
                case "AliveCounterStop":
                case "AliveCounterIncrement":
                    // Only the listed names are checked, and null skips the check. The checker
                    // returns null for rejected text, which becomes ArgumentOutOfRangeException.
                    // Otherwise its result replaces the value and may differ in type from T.
                    if (value != null)
                    {
                        // it is important that the value is checked by ValueChecker not only
                        // when it came from UI. It can also come from tests.
                        object cheackedValue =
                            ValueChecker.CheckValueCorrectness(
                                this.ConfigurationManager,
                                element,
                                Convert.ToString(value),
                                this.GetNamedType(parameterName));

                        if (cheackedValue == null)
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                        else
                        {
                            ret = cheackedValue;
                        }
                    }

                    break;
            }

            return ret;
        }
        #endregion

        /// <summary>
        /// Sets the internal parameter.
        /// </summary>
        /// <typeparam name="T">The generic parameter type.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="value">The value.</param>
        internal void SetParameterInternal<T>(IObjectBase element, IDataAccessor<T> parameter, T value)
        {
            this.SetParameterInternal<T>(element, parameter, value, true);
        }

        /// <summary>
        /// Sets the internal parameter.
        /// </summary>
        /// <typeparam name="T">The generic parameter type.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="value">The value.</param>
        /// <param name="handlePropergation">
        /// Specifies whether to handle propagation
        /// </param>
        internal void SetParameterInternal<T>(
            IObjectBase element,
            dynamic parameter,
            T value,
            bool handlePropergation)
        {
            string parameterName =
                parameter.AdditionalInformation("Name").ToString();

            // A null element fails with ArgumentNullException before any accessor is read.
            if ((element == null) || (this.parameterMapper == null))
            {
                throw new ArgumentNullException(element == null ? "element" : "parameterName");
            }

            object oldValue = null;

            // oldValue stays null when nothing was set, and that null is what a refused mapping
            // restores.
            if (parameter.GetValue(element) != null)
            {
                oldValue = parameter.GetValue(element);
            }

            // Boxed values are compared with object equality, so writing the current value does
            // nothing: no configurability check, no mapping, no propagation and no change flag.
            // ArePhysicalDataTypesDeduced is the exception and is always re-applied.
            if (!EqualityComparer<object>.Default.Equals(parameter.GetValue(element), value)
                || parameterName.Equals("ArePhysicalDataTypesDeduced"))
            {
                // DefaultTransmissionMode bypasses both the configurability check and
                // CanValueBeSet. It is written through the supporter instead of the accessor.
                // Because parameter is dynamic, the generic calls here bind to the accessor's
                // runtime type.
                if ((parameterName == "DefaultTransmissionMode") ||
                    (this.GetConfigurable(element, parameter) && this.CanValueBeSet(element, parameter, value)))
                {
                    if (parameterName == "DefaultTransmissionMode")
                    {
                        this.supporter.SetTransmissionModeOfHilPDU(element, Convert.ToUInt32(value));
                    }
                    else
                    {
                        // The stored value is the one returned by ValueCorrectnessCheck, which may
                        // replace the requested value. Propagation and mapping below still receive
                        // the requested value.
                        parameter.SetValue(element, this.ValueCorrectnessCheck<T>(element, parameter, value));
                    }

                    if (handlePropergation)
                    {
                        // Propagations are only recorded here. They run when the public caller
                        // invokes PropagationHandler.
                        this.EvaluatePropagation(element, parameter, value);
                    }

                    // A false result means the value has no internal mapping. The previous value
                    // is written back through this same method with the same propagation flag,
                    // which records an entry with the old value. The method then returns without
                    // marking the project changed.
                    if (!this.MapParameters(parameter, parameterName, element))
                    {
                        this.SetParameterInternal(element, parameter, (T)oldValue, handlePropergation);
                        return;
                    }

                    (this.ConfigurationManager as IChangableProjectComponent).IsChanged = true;
                }
                else
                {
                    throw new AccessViolationException(
                        string.Format(
                        "Parameter {0} on Element {1} is not configurable. Change this if it was intended.",
                        parameterName,
                        this.ConfigurationManager.GetBusCfgData().Entities.Element.Data.Id.GetValue(element)));
                }
            }
        }

        /// <summary>
        /// The propagation handler.
        /// </summary>
        private void PropagationHandler()
        {
            // Count is read on every pass, so entries appended while a propagation runs are
            // processed too. The list is not cleared here; callers clear it before the next write.
            for (int i = 0; i < this.m_Propagations.Count; i++)
            {
                if (m_Propagations[i].PropagationType == PropagationType.Frame)
                {
                    // Propagation to frames of both channels
                    dynamic synchronizer = this.Synchronizer;

                    synchronizer.PropagateToOtherFrames(
                        m_Propagations[i].Element,
                        m_Propagations[i].Value,
                        m_Propagations[i].Parameter);
                }
                else if (m_Propagations[i].PropagationType == PropagationType.FrameWithSlotID)
                {
                    // Propagation to frames of both channels with respect for SlotID
                    IBusCfgFrameRelations busCfgFrameRelations =
                        this.ConfigurationManager.GetBusCfgData().Entities.Frame.Relations;

                    // FrameWithSlotID entries are recorded for an element resolved through its ECU
                    // frame, so the element is a frame. Its first out port is what the
                    // synchronizer receives. A frame without an out port throws
                    // InvalidOperationException here.
                    dynamic synchronizer = this.Synchronizer;

                    synchronizer.PropagateToOtherFramesWithSlotID(
                        busCfgFrameRelations.IsChildOfBusCfgOutPort
                            .Children(m_Propagations[i].Element).First(),
                        m_Propagations[i].Value,
                        m_Propagations[i].Parameter,
                        m_Propagations[i].SlotID);
                }
                else if (m_Propagations[i].PropagationType == PropagationType.Port)
                {
                    // Propagation to ports of both channels
                    dynamic synchronizer = this.Synchronizer;

                    synchronizer.PropagateToOtherPorts(
                        m_Propagations[i].Element,
                        m_Propagations[i].Value,
                        m_Propagations[i].Parameter,
                        false);
                }
                else if (m_Propagations[i].PropagationType == PropagationType.Other)
                {
                    // Propagation to other signals
                    dynamic synchronizer = this.Synchronizer;

                    synchronizer.PropagateToOtherSignals(
                        m_Propagations[i].Element,
                        m_Propagations[i].Parameter,
                        m_Propagations[i].Value);
                }
            }
        }

        /// <summary>
        /// Gets the value of an element a specific converted type.
        /// Casting is performed automatically.
        /// </summary>
        /// <typeparam name="T">The element value type.</typeparam>
        /// <typeparam name="U">The destination value type.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="dataAcessor">The element value.</param>
        /// <returns>The element value for the specified element.</returns>
        public U GetParameter<T, U>(IObjectBase element, IDataAccessor<T> dataAcessor)
        {
            return this.ConvertToType<T, U>(this.GetParameter(element, dataAcessor));
        }

        /// <summary>
        /// Gets the value of an element a specific type.
        /// </summary>
        /// <typeparam name="T">The element value type.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="dataAcessor">The element value.</param>
        /// <returns>The element value for the specified element.</returns>
        public T GetParameter<T>(IObjectBase element, IDataAccessor<T> dataAcessor)
        {
            string name = dataAcessor.AdditionalInformation("Name").ToString();

            // An unset value gives default(T), so a nullable accessor returns null. When the
            // stored object does not cast to T, Convert.ChangeType is tried. If that fails too, an
            // InvalidCastException naming the parameter and both types wraps the first one.
            T result = default(T);

            if (dataAcessor.GetValue(element) != null)
            {
                try
                {
                    result = dataAcessor.GetValue(element);
                }
                catch (InvalidCastException ice)
                {
                    try
                    {
                        Type type = typeof(T);
                        result = (T)Convert.ChangeType(dataAcessor.GetValue(element), type);
                    }
                    catch
                    {
                        throw new InvalidCastException(
                            string.Format(Resources.WrongParameterType, 
                                name, 
                                element.GetType(), 
                                dataAcessor.GetValue(element).GetType(), 
                                typeof(T)), 
                                ice);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the given value into a specific type.
        /// </summary>
        /// <typeparam name="T">The object type of the supply value.</typeparam>
        /// <typeparam name="U">The class type to be expeced.</typeparam>
        /// <param name="value">The value to convert.</param>
        /// <returns>The converted value or the default value, if no conversion is possible.</returns>
        private U ConvertToType<T, U>(T value)
        {
            U result = default(U);

            // NullableConverter requires T to be a Nullable type; any other T makes its
            // constructor throw ArgumentException. A null value or an unsupported conversion
            // yields default(U). A target type the converter cannot reach throws
            // InvalidCastException. For example, int? 5 converted to string gives "5".
            NullableConverter nullableConverter = new NullableConverter(typeof(T));

            if (nullableConverter.CanConvertTo(typeof(U)))
            {
                try
                {
                    if (value != null) // Avoid InvalidOperationException by convert
                    {
                        result = (U)nullableConverter.ConvertTo(value, typeof(U));
                    }
                }
                catch (NotSupportedException)
                {
                    /* Nothing to do here :) */
                }
            }
            else
            {
                throw new InvalidCastException("Can not convert types");
            }

            return result;
        }

        /// <summary>
        /// Sets the value for an element.
        /// </summary>
        /// <typeparam name="T">The element value type.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="value">The element value.</param>
        public void SetParameter<T>(IObjectBase element, IDataAccessor<T> parameter, T value)
        {
            IBusCfgEntities busCfgData = this.ConfigurationManager.GetBusCfgData().Entities;

            string parameterName =
                parameter.AdditionalInformation("Name").ToString();

            // An LPDU is replaced by its first frame before the supporter is called. This branch
            // bypasses SetParameterInternal, so no configurability check, mapping, propagation or
            // change flag applies.
            if (parameterName == "CommonTXBufferMode")
            {
                if (busCfgData.LPDU.CanHandleEntity(element))
                {
                    IBusCfgLPDURelations busCfgLPDURelations =
                this.ConfigurationManager.GetBusCfgData().Entities.LPDU.Relations;
                    element =
                        busCfgLPDURelations.IsParentOfBusCfgFrame.Children(element).First();
                }

                this.supporter.SetUseCommonBufferProperty(element, Convert.ToBoolean(value));

                // Recalculate WCETs
                bool isSending = HelperFunctions.IsSending(this.ConfigurationManager, element);

                IBusCfgAbstractPortRelations busCfgAbstractPortRelations =
                    busCfgData.AbstractPort.Relations;

                IBusCfgFrameRelations busCfgFrameRelations =
                    busCfgData.Frame.Relations;

                IObjectBase port =
                    isSending
                        ? busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(element).First()
                        : busCfgFrameRelations.IsChildOfBusCfgInPort.Children(element).First();

                IObjectBase ecu =
                    busCfgAbstractPortRelations.IsChildOfBusCfgECU.Children(port).First();

                // WCETs are recalculated for the ECU owning the frame's out port when sending,
                // otherwise its in port. If the consistency check then fails, the supporter gets
                // the negated requested value. The WCETs are then recalculated again to match that
                // setting.
                this.RecalculateAllWCETs(ecu, parameter);

                // New 01/02/2011: It's possible that the changed property violates some configuration rule.
                if (!this.ConfigurationManager.GetdSPACENodeConsistencyChecker().CheckConfigurationConsistency(false))
                {
                    // Backoff
                    this.supporter.SetUseCommonBufferProperty(element, !Convert.ToBoolean(value));

                    port =
                        isSending
                            ? busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(element).First()
                            : busCfgFrameRelations.IsChildOfBusCfgInPort.Children(element).First();

                    ecu =
                        busCfgAbstractPortRelations.IsChildOfBusCfgECU.Children(port).First();

                    this.RecalculateAllWCETs(ecu, parameter);

                    return;
                }
            }

            /* Special handling for IsUsedForRXCRCCalculation */
            else if (parameterName == "IsUsedForRXCRCCalculation")
            {
                // IsUsedForRXCRCCalculation is not mirrored to the second channel.
                this.m_Propagations.Clear();
                this.SetParameterInternal(element, (object)parameter, value, true);
                this.PropagationHandler();
            }

            else if (parameterName == "DefaultTransmissionMode")
            {
                this.m_Propagations.Clear();
                // The mode goes straight to the supporter. Convert.ToUInt32 turns null into 0 and
                // throws OverflowException for negative numbers. The second channel is then
                // written through SetParameterInternal, which routes this name to the supporter as
                // well.
                this.supporter.SetTransmissionModeOfHilPDU(element, Convert.ToUInt32(value));
                this.SecondChannelHandler(element, parameter, value);
                this.PropagationHandler();
            }

            /* Special handling for DefaultGlobalTransmissionMode */
            else if (parameterName == "DefaultGlobalTransmissionMode")
            {
                // This applies only to ProjectSettings elements and only when the accessor accepts
                // the value; otherwise the call does nothing.
                if (busCfgData.ProjectSettings.CanHandleEntity(element)
                    && busCfgData.ProjectSettings.Data.DefaultGlobalTransmissionMode
                                     .SetValue(element, Convert.ToUInt32(value)).Succeeded)
                {
                    (this.ConfigurationManager as IChangableProjectComponent).IsChanged = true;

                    var allFrameElements = busCfgData.Frame.TopNodes;

                    var elementPredicate = new Func<IObjectBase, bool>(
                        el =>
                            {
                                // A frame follows the global mode only when its override flag is
                                // explicitly false. Both an unset flag and true exclude it.
                                bool? overrideValue =
                                    busCfgData.Frame.Data.OverrideDefaultTransmissionMode.GetValue(el);

                                return overrideValue == null
                                           ? false
                                           : !overrideValue.GetValueOrDefault();
                            });

                    var elementsWithoutSpecificTransmissionMode =
                        allFrameElements.Where(elementPredicate);

                    foreach (var el in elementsWithoutSpecificTransmissionMode)
                    {
                        // Each frame gets the new mode from the supporter. The propagation list is
                        // cleared per frame, so each iteration runs only its own entries.
                        this.m_Propagations.Clear();
                        this.SetParameterInternal(element, (object)parameter, value, true);
                        this.supporter.SetTransmissionModeOfHilPDU(el, Convert.ToUInt32(value));
                        this.PropagationHandler();
                    }
                }
            }
            else if (parameterName == "OverrideDefaultTransmissionMode")
            {
                // Only frames are handled; for any other element the call does nothing.
                if (busCfgData.Frame.CanHandleEntity(element))
                {
                    // Unchecking copies the global default transmission mode into the frame
                    // through SetParameter, which takes the DefaultTransmissionMode branch.
                    // Without a global value nothing is copied.
                    if (!Convert.ToBoolean(value))
                    {
                        // if checkbox is unchecked set initial transmission mode
                        var g1 = busCfgData.ProjectSettings.TopNodes.FirstOrDefault();
                        var commonTransmissionMode =
                            busCfgData.ProjectSettings.Data.DefaultGlobalTransmissionMode.GetValue(g1);
                        if (commonTransmissionMode.HasValue)
                        {
                            var dtm = busCfgData.Frame.Data.DefaultTransmissionMode;
                            this.SetParameter(element, dtm, commonTransmissionMode.Value);
                        }
                    }

                    // Checking requires the supporter to be the concrete
                    // torneTecNodeConfigurationSupporter; any other implementation makes the cast
                    // throw InvalidCastException.
                    if (Convert.ToBoolean(value))
                    {
                        ((torneTecNodeConfigurationSupporter)this.supporter).SetInitialTransmissionModeParameters(
                        element,
                        Convert.ToBoolean(value),
                        null,
                        this.ConfigurationManager.GetKMatrixData());
                    }

                    // The override flag is stored only after the default mode has been copied.
                    // Mirroring DefaultTransmissionMode in SecondChannelHandler asks
                    // GetConfigurable, and that returns false once the flag is stored as false.
                    // Reversing these steps would make the copy throw AccessViolationException.
                    this.m_Propagations.Clear();
                    this.SetParameterInternal(element, (object)parameter, value, true);
                    this.SecondChannelHandler(element, parameter, value);
                    this.PropagationHandler();
                }
            }
            else
            {
                this.m_Propagations.Clear();
                this.SetParameterInternal(element, (object)parameter, value, true);
                // Clear comes first so entries from an earlier call are not replayed.
                // SecondChannelHandler runs before PropagationHandler so that entries recorded
                // while writing the second-channel element are executed in the same pass.
                this.SecondChannelHandler(element, parameter, value);
                this.PropagationHandler();
            }
        }

        /// <summary>
        /// Checks whether a specific elements value is configurable (option enabled in the dialog).
        /// </summary>
        /// <typeparam name="T">The element value type.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="dataAccessor">The data accessor.</param>
        /// <returns>
        /// True if the elements value is configurable (option enabled in the dialog).
        /// </returns>
        public bool GetConfigurable<T>(IObjectBase element, IDataAccessor<T> dataAccessor)
        {
            string parameterName =
                dataAccessor.AdditionalInformation("Name").ToString();

            IBusCfgEntities busCfgData =
                this.ConfigurationManager.GetBusCfgData().Entities;

            IKMatrixEntities kMatrixData =
                this.ConfigurationManager.GetKMatrixData().Entities;

            bool configurable = false;

            // DefaultTransmissionMode must be configurable only and only it has OverrideDefaultTransmissionMode
            // flag set
            if (parameterName == "DefaultTransmissionMode")
            {
                // For DefaultTransmissionMode the accessor's settable flag is not consulted. An
                // explicit false override locks it, an unset override does not, and a frame with a
                // KMatrix frame multiplexer is always locked. The element must be a frame.
                var overrideDtm = busCfgData.Frame.Data.OverrideDefaultTransmissionMode.GetValue(element);
                if (overrideDtm.GetValueOrDefault() == false && overrideDtm.HasValue)
                {
                    // Always false is checkbox is unchecked
                    return false;
                }

                var busCfgFrame = busCfgData.Frame.Relations.ECUFrameRef.Children(element).FirstOrDefault();
                var kmFramePathWay =
                    kMatrixData.Frame.Relations.IsParentOfKMatrixFrameMultiplexer.Children(busCfgFrame)
                               .FirstOrDefault();

                if (kmFramePathWay != null)
                {
                    return false;
                }

                return true;
            }

            // Any failure of IsSettable is reported as an ArgumentException naming the parameter.
            try
            {
                configurable = dataAccessor.IsSettable(element);
            }
            catch (Exception)
            {
                throw new ArgumentException(
                    string.Format("Element {0} doesn't contain the specified parameter.", element), 
                    parameterName);
            }

            return configurable;
        }

        /// <summary>
        /// Sets whether the element value can be configure or not (option disabled in the dialog).
        /// </summary>
        /// <typeparam name="T">The element value type.</typeparam>
        /// <param name="element">The element.</param>
        /// <param name="dataAcessor">The element value.</param>
        /// <param name="configurable">
        /// if set to <c>true</c> configuration is enabled (option enabled in the dialog).
        /// </param>
        public void SetConfigurable<T>(IObjectBase element, IDataAccessor<T> dataAcessor, bool configurable)
        {
            dataAcessor.SetSettable(element, configurable);
        }

        /// <summary>
        /// Recalculates all wcets.
        /// </summary>
        /// <typeparam name="T">The parameter type</typeparam>
        /// <param name="ecu">The ecu element</param>
        /// <param name="parameter">The parameter which value shell be checked</param>
        public void RecalculateAllWCETs<T>(IObjectBase ecu, IDataAccessor<T> parameter)
        {
            // Tasks are recalculated by their BusCfg IDs, in the order application, communication,
            // ground state. An ECU without tasks leaves nothing to do.
            this.IdAccessor = this.ConfigurationManager.GetBusCfgData().Entities.Element.Data.Id;

            IBusCfgECURelations busCfgRelations =
                this.ConfigurationManager.GetBusCfgData().Entities.ECU.Relations;

            foreach (IObjectBase applicationTask in busCfgRelations.IsParentOfBusCfgApplicationTask.Children(ecu))
            {
                this.supporter.RecalculateWCET(this.IdAccessor.GetValue(applicationTask));
            }

            foreach (IObjectBase communicationTask in busCfgRelations.IsParentOfBusCfgCommunicationTask.Children(ecu))
            {
                this.supporter.RecalculateWCET(this.IdAccessor.GetValue(communicationTask));
            }

            foreach (IObjectBase groundStateTask in busCfgRelations.IsParentOfBusCfgGroundStateTask.Children(ecu))
            {
                this.supporter.RecalculateWCET(this.IdAccessor.GetValue(groundStateTask));
            }
        }

        /// <summary>
        /// Synchronizes the given port with all other ports.
        /// </summary>
        /// <typeparam name="T">The parameter type</typeparam>
        /// <param name="port">The port</param>
        /// <param name="hilSignalInstance">The hil signal instance</param>
        /// <param name="dataAccessor">The corresponding data accessor</param>
        public void SynchronizeWithOtherPorts<T>(
            IObjectBase port,
            IObjectBase hilSignalInstance,
            IDataAccessor<T> dataAccessor)
        {
            this.Synchronizer.SynchronizeWithOtherPorts(port, hilSignalInstance, dataAccessor);
        }

        /// <summary>
        /// Gets all the HIL ports belonging to a frame.
        /// </summary>
        /// <param name="isMonitoring">if set to <c>true</c> [is monitoring].</param>
        /// <param name="ecuPortId">The ECU port id.</param>
        /// <param name="hilFrame">The hil frame.</param>
        /// <returns>An enumerable of BusCFG port elements.</returns>
        public IEnumerable<IObjectBase> GetAllHilPortsOfFrame(
            bool isMonitoring,
            string ecuPortId,
            IObjectBase hilFrame)
        {
            return this.Synchronizer.GetAllHilPortsOfFrame(isMonitoring, ecuPortId, hilFrame);
        }

        /// <summary>
        /// Gets all HIL frames of a given slotId.
        /// </summary>
        /// <param name="hilPort">The HIL port.</param>
        /// <param name="slotId">The slot id.</param>
        /// <returns>An enumerable of BusCFG frame elements.</returns>
        public IEnumerable<IObjectBase> GetAllHilFramesWithSlotId(IObjectBase hilPort, int slotId)
        {
            return this.Synchronizer.GetAllHilFramesWithSlotId(hilPort, slotId);
        }
    }
}
