using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.FlexRayMM.ProjectManager.Interfaces;
using Data = torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using TorneTec.Hbc.Data;


namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Internal.Handler
{
    /// <summary>
    /// Helper for the hardware configuration of the FlexRay configuration
    /// </summary>
    public class HardwareConfigurationHelper : IHardwareConfigurationHelper
    {
        private IFlexRayConfigurationManager m_FlexRayConfigurationManager;
        private SendMessage sendMessage;
        private IParameterAccess parameterAccess;
        private IDataAccessor<string> IdAccessor;

        /// <summary>
        /// Raise this event if the hardware configuration been successfully changed
        /// </summary>
        public event EventHandler HardwareConfigurationChangedEvent;


        /// <summary>
        /// Initializes a new instance of the HardwareConfigurationHelper class
        /// </summary>
        /// <param name="configManager">The configuration manager instance which is used</param>
        /// <param name="parameterAccess">The parameter access to the flexray data model</param>
        /// <param name="sendMessage">The messanger send method</param>
        public HardwareConfigurationHelper(IFlexRayConfigurationManager configManager, IParameterAccess parameterAccess, SendMessage sendMessage)
        {
            m_FlexRayConfigurationManager = configManager;
            this.sendMessage = sendMessage;
            this.parameterAccess = parameterAccess;
            IdAccessor = m_FlexRayConfigurationManager.GetBusCfgData().Entities.Element.Data.Id;
        }


        /// <summary>
        /// Sends the message of the hardware configuration
        /// </summary>
        public void SendHardwareConfigurationMessage()
        {
            IObjectBase torneTecNode = this.TORNETECNode;
            // The message needs the node, but the changed event is raised in either case.
            if (torneTecNode != null == true)
            {
                // find the extensions to override
                IDataAccessor<ESupportedBoardType?> processorBoardType = m_FlexRayConfigurationManager.GetBusCfgData().Entities.ECU.Data.BoardType;
                IDataAccessor<ESupportedIOBoardType?> ioBoardType = m_FlexRayConfigurationManager.GetBusCfgData().Entities.ECU.Data.IOBoardType;
                IDataAccessor<ESupportedCCType?> controllerModule = m_FlexRayConfigurationManager.GetBusCfgData().Entities.ECU.Data.CCType;

                var procBoardType = processorBoardType.GetValue(torneTecNode);
                var IOBoardType = ioBoardType.GetValue(torneTecNode);
                var CCModule = controllerModule.GetValue(torneTecNode);
                
                sendMessage(MessageIDList.HardwareConfigurationChangedMessage, MessagePriority.Info, this, EnumToString(procBoardType), EnumToString(IOBoardType), EnumToString(CCModule));
            }
            OnHardwareConfigurationChanged();
        }

        private void SendDetailedInformationAboutHardwareConfigurationToMessageManager(string processorBoardType, string IOBoardType, string controllerModule)
        {
            ESupportedBoardType procType = StringToEnum<ESupportedBoardType>(processorBoardType);
            ESupportedIOBoardType ioType = StringToEnum<ESupportedIOBoardType>(IOBoardType);
            ESupportedCCType cCType = StringToEnum<ESupportedCCType>(controllerModule);
            Supporter.ListConfigurationViolations(IdAccessor.GetValue(TORNETECNode), procType, ioType, cCType);

        }

        
        /// <summary>
        /// Checks if the current configuration is supporting the hardware with corresponding IOBoard and controller module
        /// </summary>
        /// <param name="processorBoardType">the type of the processor board (DS4QNX or DS9063)</param>
        /// <returns>the compatibility level</returns>
        public EBoardTypeCompatibilityLevel CheckHardwareConfiguration(string processorBoardType)
        {
            ESupportedBoardType board = StringToEnum<ESupportedBoardType>(processorBoardType);
            EBoardTypeCompatibilityLevel configurable = EBoardTypeCompatibilityLevel.Equal;

            // With no supported IO boards the result is Equal. Otherwise it is Equal at the first
            // fitting IO board, or else the level of the last IO board tried.
            foreach (ESupportedIOBoardType io in Supporter.GetSupportedIOBoards(board))
            {
                configurable = CheckHardwareConfiguration(processorBoardType, EnumToString(io));
                if (configurable == EBoardTypeCompatibilityLevel.Equal)
                {
                    break;
                }
            }

            return configurable;
        }


        /// <summary>
        /// Checks if the current configuration is supporting the hardware with corresponding IOBoard and controller module
        /// </summary>
        /// <param name="processorBoardType">the type of the processor board (DS4QNX or DS9063)</param>
        /// <param name="IOBoardType">the type of the IO board</param>
        /// <returns>the compatibility level</returns>
        public EBoardTypeCompatibilityLevel CheckHardwareConfiguration(string processorBoardType, string IOBoardType)
        {
            ESupportedBoardType board = StringToEnum<ESupportedBoardType>(processorBoardType);
            ESupportedIOBoardType io = StringToEnum<ESupportedIOBoardType>(IOBoardType);
            EBoardTypeCompatibilityLevel configurable = EBoardTypeCompatibilityLevel.Equal;

            // Same rule over the supported CCs: Equal when the list is empty or at the first
            // fitting CC, otherwise the level of the last CC tried.
            foreach (ESupportedCCType cc in Supporter.GetSupportedCCs(board, io))
            {
                configurable = CheckHardwareConfiguration(processorBoardType, IOBoardType, EnumToString(cc));
                if (configurable == EBoardTypeCompatibilityLevel.Equal)
                {
                    break;
                }
            }

            return configurable;
        }


        /// <summary>
        /// Checks if the current configuration is supporting the hardware with corresponding IOBoard and controller module
        /// </summary>
        /// <param name="processorBoardType">the type of the processor board (DS4QNX or DS9063)</param>
        /// <param name="IOBoardType">the type of the IO board</param>
        /// <param name="controllerModule">the type of the controller module</param>
        /// <returns>the compatibility level</returns>
        public EBoardTypeCompatibilityLevel CheckHardwareConfiguration(string processorBoardType, string IOBoardType, string controllerModule)
        {
            // ArgumentNullException derives from ArgumentException, so its catch must come first
            // to keep the type. Both rethrow with the same message and the parse error as the
            // inner exception. An unknown name gives ArgumentException from Enum.Parse; a null
            // name gives ArgumentNullException.
            try
            {
                ESupportedBoardType procType = StringToEnum<ESupportedBoardType>(processorBoardType);
                ESupportedIOBoardType ioType = StringToEnum<ESupportedIOBoardType>(IOBoardType);
                ESupportedCCType cCType = StringToEnum<ESupportedCCType>(controllerModule);

                return Supporter.CheckConfigurationAgainstHardware(IdAccessor.GetValue(TORNETECNode), procType, ioType, cCType);
            }
            catch (ArgumentNullException ex)
            {
                throw new ArgumentNullException(ex.Message, ex);
            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException(ex.Message, ex);
            }
        }



        /// <summary>
        /// Checks if the current configuration has higher constraints which are not supported with the DS4QNX board
        /// </summary>
        /// <returns>TRUE if the limitations are fulfilled otherwise FALSE</returns>
        public bool IsLoggingAndReplayConfigurationCompatibleWithHardwareConfiguration(ESupportedBoardType processorBoardType)
        {
            // Any board other than DS4QNX passes. DS4QNX passes only when no task uses logging or
            // replay.
            return processorBoardType != ESupportedBoardType.DS4QNX || !IsApplicationTaskWithLoggingOrReplayExist;
        }


        /// <summary>
        /// Checks if the current configuration has higher constraints which are not supported with the DS4QNX board
        /// </summary>
        /// <returns>TRUE if the limitations are fulfilled otherwise FALSE</returns>
        public bool IsLoggingAndReplayConfigurationCompatibleWithHardwareConfiguration(string processorBoardType)
        {
            // Any exception, whether from parsing the name or from scanning the tasks, yields
            // false.
            bool retval = false;
            try
            {
                ESupportedBoardType procBoard = StringToEnum<ESupportedBoardType>(processorBoardType);
                retval = IsLoggingAndReplayConfigurationCompatibleWithHardwareConfiguration(procBoard);
            }
            catch 
            {
            }

            return retval;
            
        }


        /// <summary>
        /// Checks if a application task with datacapture id (logging) or real-time test automation must be omitted
        /// </summary>
        private bool IsApplicationTaskWithLoggingOrReplayExist
        {
            get
            {
                // True at the first application task with a DataCaptureId or with RTTTrigger true.
                // A null task throws ArgumentNullException, and a task the ApplicationTask entity
                // cannot handle throws ArgumentException.
                IList<IObjectBase> taskList = m_FlexRayConfigurationManager.GetBusCfgData().Entities.ApplicationTask.TopNodes.ToList();
                IDataAccessor<int?> dataCaptureId = m_FlexRayConfigurationManager.GetBusCfgData().Entities.ApplicationTask.Data.DataCaptureId;
                IDataAccessor<bool?> RTTTrigger = m_FlexRayConfigurationManager.GetBusCfgData().Entities.ApplicationTask.Data.RTTTrigger;

                if (taskList != null)
                {
                    foreach (IObjectBase task in taskList)
                    {
                        if (task == null)
                        {
                            throw new ArgumentNullException();
                        }

                        if (!m_FlexRayConfigurationManager.GetBusCfgData().Entities.ApplicationTask.CanHandleEntity(task))
                        {
                            throw new ArgumentException();
                        }

                        // A null RTTTrigger counts as not set, because null == true is false for
                        // bool?.
                        if ((parameterAccess.GetParameter(task, dataCaptureId) != null) || (parameterAccess.GetParameter(task, RTTTrigger) == true))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Sets the hardware configuration (board type, IOBoard, com controller) and generates checkPoints which has been lost with the new configuration
        /// </summary>
        /// <param name="processorBoardTypeString">The type of the processor board (DS4QNX or DS9063)</param>
        /// <param name="ioBoardTypeString">The type of the IO board</param>
        /// <param name="controllerModuleString">The type of the communication controller module</param>
        public void SetHardwareConfiguration(string processorBoardTypeString, string ioBoardTypeString, string controllerModuleString)
        {
            // An unknown name throws before anything changes. The message is sent only when the
            // configuration was set.
            if(this.SetHardwareConfiguration(
                StringToEnum<ESupportedBoardType>(processorBoardTypeString),
                StringToEnum<ESupportedIOBoardType>(ioBoardTypeString),
                StringToEnum<ESupportedCCType>(controllerModuleString)
                ) == true)
            {
                this.SendHardwareConfigurationMessage();
            }
        }   


        /// <summary>
        /// Returns false without a message when the node has no id. Infeasible changes nothing and
        /// sends HardwareChangeErrorMessage. Any other level sets the hardware and raises the
        /// changed event.
        /// </summary>
        private bool SetHardwareConfiguration(ESupportedBoardType processorBoardType, ESupportedIOBoardType ioBoardType, ESupportedCCType controllerModule)
        {
            string torneTecNodeID = IdAccessor.GetValue(TORNETECNode);
            if (torneTecNodeID != null)
            {
                EBoardTypeCompatibilityLevel compatibility = Supporter.CheckConfigurationAgainstHardware(torneTecNodeID, 
                    processorBoardType,
                    ioBoardType,
                    controllerModule);
                if (compatibility != EBoardTypeCompatibilityLevel.Infeasible)
                {
                    // Concurent and CanNotBeCreated both force the flag. So does a DS4QNX board
                    // with a logging or replay task: Equal on DS4QNX with a task that has a
                    // DataCaptureId still gives true.
                    bool forceLoDConfig = compatibility != EBoardTypeCompatibilityLevel.Equal || IsLoggingAndReplayConfigurationCompatibleWithHardwareConfiguration(processorBoardType) == false;
                    
                    Supporter.SetHardwareType(torneTecNodeID, 
                        processorBoardType,
                        ioBoardType,
                        controllerModule,
                        forceLoDConfig);
                    OnHardwareConfigurationChanged();
                    return true;
                }
                else
                {
                    sendMessage(
                        MessageIDList.HardwareChangeErrorMessage,
                        MessagePriority.Error,
                        this,
                        EnumToString(processorBoardType),
                        EnumToString(ioBoardType),
                        EnumToString(controllerModule));
                }
            }
            return false;
        }

        /// <summary>
        /// Evaluates and set the first available hardware configuration
        /// </summary>
        /// <returns>true if a hardware configuration was found and set</returns>
        public bool SearchAndSetFirstCompatibleHardware()
        {
            // Combinations are tried in the order the supporter lists them. The first one that is
            // not Infeasible is set, even if it is only Concurent or CanNotBeCreated. Every
            // Infeasible combination tried before it sends its own HardwareChangeErrorMessage.
            foreach (ESupportedBoardType pType in Supporter.GetSupportedProcessorBoards())
            {
                foreach (ESupportedIOBoardType ioType in Supporter.GetSupportedIOBoards(pType))
                {
                    foreach (ESupportedCCType ccType in Supporter.GetSupportedCCs(pType, ioType))
                    {
                        if (SetHardwareConfiguration(pType, ioType, ccType))
                        {
                            SendHardwareConfigurationMessage();

                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the current hardware configuration checkpoints and sends the hardware configuration update message
        /// </summary>
        /// <param name="processorBoard">Specifies the processor board</param>
        /// <param name="ioBoard">Specifies the io board</param>
        /// <param name="controllerBoard">Specifies the controller communication board</param>
        public void SetCurrentHardwareConfiguration(string processorBoard, string ioBoard, string controllerBoard)
        {
            // The Used values are description strings, so the arguments must use the same text.
            // When no node exists they are null, and the configuration is always set.
            if (this.UsedProcessorBoardType != processorBoard ||
                this.UsedIOBoardType != ioBoard ||
                this.UsedControllerModule != controllerBoard)
            {
                SetHardwareConfiguration(processorBoard, ioBoard, controllerBoard);
            }
        }


        /// <summary>
        /// Returns the current (processor) board type
        /// </summary>
        public string UsedProcessorBoardType
        {
            get
            {
                return GetTORNETECNodeParameter(m_FlexRayConfigurationManager.GetBusCfgData().Entities.ECU.Data.BoardType);
            }
        }

        /// <summary>
        /// Returns the current (asic) IO board type
        /// </summary>
        public string UsedIOBoardType
        {
            get
            {
                return GetTORNETECNodeParameter(m_FlexRayConfigurationManager.GetBusCfgData().Entities.ECU.Data.IOBoardType);
            }
        }

        /// <summary>
        /// Returns the current (asic) communication controller type
        /// </summary>
        public string UsedControllerModule
        {
            get
            {
                return GetTORNETECNodeParameter(m_FlexRayConfigurationManager.GetBusCfgData().Entities.ECU.Data.CCType);
            }
        }

        /// <summary>
        /// Returns a list of the available processor board types
        /// </summary>
        /// <returns>A list which contains the available processor board types</returns>
        public IList<string> GetAvailableProcessorBoardTypes()
        {
            return this.TransformToStrings(Supporter.GetSupportedProcessorBoards());
        }

        /// <summary>
        /// Returns a list of the available io board types
        /// </summary>
        /// <param name="processorBoardType">Specifies the processor board type</param>
        /// <returns>A list which contains the available io board types corresponding to the given processor board type</returns>
        public IList<string> GetAvailableIOBoardTypes(string processorBoardType)
        {
            ESupportedBoardType board = StringToEnum<ESupportedBoardType>(processorBoardType);
            return this.TransformToStrings<ESupportedIOBoardType>(Supporter.GetSupportedIOBoards(board));
        }

        /// <summary>
        /// Returns a list of the controller module types
        /// </summary>
        /// <param name="processorBoardType">Specifies the processor board type</param>
        /// <param name="IOBoardType">Specifies the IO-board type</param>
        /// <returns>A list which contains the available controller module types corresponding to the given processor and IO-board type</returns>
        public IList<string> GetAvailableControllerModules(string processorBoardType, string IOBoardType)
        {
            ESupportedBoardType board = StringToEnum<ESupportedBoardType>(processorBoardType);
            ESupportedIOBoardType io = StringToEnum<ESupportedIOBoardType>(IOBoardType);
            return this.TransformToStrings<ESupportedCCType>(Supporter.GetSupportedCCs(board, io));
        }

        /// <summary>
        /// converts enum content into string for a list
        /// </summary>
        /// <typeparam name="T">parameter to be converted</typeparam>
        /// <param name="enums">converted enums as list of class instance T</param>
        /// <returns>string list</returns>
        private IList<string> TransformToStrings<T>(IEnumerable<T> enums) where T: struct
        {
            IList<string> list = new List<string>();

            foreach (T e in enums)
            {
                list.Add(EnumToString(e));
            }
            return list;
        }

        /// <summary>
        /// Gets the first torneTec node
        /// </summary>
        private IObjectBase TORNETECNode
        {
            get
            {
                // The first ECU top node is the node all hardware settings refer to; the result is
                // null when there is none.
                IList<IObjectBase> topNodeList = m_FlexRayConfigurationManager.GetBusCfgData().Entities.ECU.TopNodes.ToList();

                if (topNodeList != null && topNodeList.Any())
                {
                    return topNodeList.First();
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the first torneTec node parameter by converting to a string
        /// </summary>
        /// <typeparam name="T">specifies the type of the requested parameter</typeparam>
        /// <param name="parameter">specifies the parameter path in the project file</param>
        /// <returns>the requested parameter converted into a string</returns>
        private string GetTORNETECNodeParameter<T>(IDataAccessor<T> parameter)
        {
            IObjectBase torneTecNode = this.TORNETECNode;
            if (torneTecNode != null)
            {
                // A null parameter gives null; an enum value is returned as its description.
                var retval = this.parameterAccess.GetParameter(torneTecNode, parameter);
                if (retval != null)
                {
                    return EnumToString(retval);
                }
            }

            return null;
        }

        /// <summary>
        /// Instance of the project support interface
        /// </summary>
        private IdSPACENodeConfigurationSupporter Supporter
        {
            get
            {
                return m_FlexRayConfigurationManager.GetdSPACENodeConfigurationSupporter();
            }
        }

        /// <summary>
        /// Raise the hardware configuration changed event 
        /// </summary>
        private void OnHardwareConfigurationChanged()
        {
            // Handlers receive this helper as the sender and empty EventArgs.
            if (HardwareConfigurationChangedEvent != null == true)
            {
                HardwareConfigurationChangedEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns the HIL buffers.
        /// </summary>
        private IList<IObjectBase> HILBuffers
        {
            get
            {
                IObjectBase torneTecNode = this.TORNETECNode;
                IdAccessor = m_FlexRayConfigurationManager.GetBusCfgData().Entities.Element.Data.Id;
                if (torneTecNode != null == true)
                {
                    try
                    {
                        m_FlexRayConfigurationManager.GetdSPACENodeConfigurationWizard().AutomaticallyAssignFramesToCCsAndBuffers(IdAccessor.GetValue(torneTecNode));
                        return m_FlexRayConfigurationManager.GetBusCfgData().Entities.CCBuffer.TopNodes.ToList();
                    }
                    catch (ApplicationException) { }
                }
                return new List<IObjectBase>();
            }
        }

        /// <summary>
        /// Returns the HIL controllers.
        /// </summary>
        private IList<IObjectBase> HILControllers
        {
            get
            {
                IObjectBase torneTecNode = this.TORNETECNode;
                IdAccessor = m_FlexRayConfigurationManager.GetBusCfgData().Entities.Element.Data.Id;
                if (torneTecNode != null == true)
                {
                    try
                    {
                        m_FlexRayConfigurationManager.GetdSPACENodeConfigurationWizard().AutomaticallyAssignFramesToCCsAndBuffers(IdAccessor.GetValue(torneTecNode));
                        return m_FlexRayConfigurationManager.GetBusCfgData().Entities.CommunicationController.TopNodes.ToList();
                    }
                    catch (ApplicationException) { }
                }
                return new List<IObjectBase>();
            }
        }

        /// <summary>
        /// Gets a copy of the HIL controllers and HIL buffers from the flexray data model
        /// </summary>
        /// <param name="hilControllers">a parameter to assign the controller list</param>
        /// <param name="hilBuffers">a parameter to assign the buffers list</param>
        public void GetHILControllersAndBuffers(List<IObjectBase> hilControllers, List<IObjectBase> hilBuffers)
        {
            if (null == hilControllers)
                throw new ArgumentNullException("hilControllers");
            if (hilBuffers == null)
                throw new ArgumentNullException("hilBuffers");

            // Both lists are cleared first, so they stay empty when no node exists or the
            // assignment throws an ApplicationException.
            hilControllers.Clear();
            hilBuffers.Clear();

            IObjectBase torneTecNode = this.TORNETECNode;
            if (torneTecNode != null == true)
            {
                try
                {
                    // Frames are assigned to CCs and buffers before the lists are read, so the
                    // lists reflect that assignment. They hold all top level controllers and
                    // buffers.
                    m_FlexRayConfigurationManager.GetdSPACENodeConfigurationWizard().AutomaticallyAssignFramesToCCsAndBuffers(IdAccessor.GetValue(torneTecNode));
                                       
                    hilControllers.AddRange(m_FlexRayConfigurationManager.GetBusCfgData().Entities.CommunicationController.TopNodes);
                    hilBuffers.AddRange(m_FlexRayConfigurationManager.GetBusCfgData().Entities.CCBuffer.TopNodes);
                 }
                catch (ApplicationException) { }
            }
        }

        /// <summary>
        /// the transmit slot safety margin factor 
        /// </summary>
        public double TXSlotSafetyMarginFactor
        {
            get
            {
                IObjectBase rootNode = m_FlexRayConfigurationManager.GetBusCfgData().Entities.Root.TopNodes.First();
                IDataAccessor<double?> parameter = m_FlexRayConfigurationManager.GetBusCfgData().Entities.Root.Data.TXSlotSafetyMarginFactor;
                // An unset factor converts to 0.
                return Convert.ToDouble(parameter.GetValue(rootNode));
            }
            set
            {
                SetSlotSafetyMarginFactor(value, m_FlexRayConfigurationManager.GetBusCfgData().Entities.Root.Data.TXSlotSafetyMarginFactor);
            }
        }


        /// <summary>
        /// the rx slot safety margin factor
        /// </summary>
        public double RXSlotSafetyMarginFactor
        {
            get
            {
                IObjectBase rootNode = m_FlexRayConfigurationManager.GetBusCfgData().Entities.Root.TopNodes.First();
                IDataAccessor<double?> parameter = m_FlexRayConfigurationManager.GetBusCfgData().Entities.Root.Data.RXSlotSafetyMarginFactor;
                return Convert.ToDouble(parameter.GetValue(rootNode));
            }
            set
            {
                SetSlotSafetyMarginFactor(value, m_FlexRayConfigurationManager.GetBusCfgData().Entities.Root.Data.RXSlotSafetyMarginFactor);
            }
        }

        /// <summary>
        /// Sets a new safety margin factor.
        /// </summary>
        /// <param name="value">the new value to set</param>
        /// <param name="safetyMarginParameter">the safety margin path to set the new value</param>
        /// <exception cref="ArgumentOutOfRangeException">if the constistency fails</exception>
        private void SetSlotSafetyMarginFactor(double value, IDataAccessor<double?> safetyMarginParameter)
        {
            IObjectBase rootNode = m_FlexRayConfigurationManager.GetBusCfgData().Entities.Root.TopNodes.First();
            double? oldSafetyMarginValue = safetyMarginParameter.GetValue(rootNode);
            // Nothing happens when the value equals the stored one. An unset stored value never
            // compares equal, so it is written.
            if (!value.Equals(oldSafetyMarginValue))
            {
                // The value is written before the check because the consistency checker reads the
                // model. On failure the old value, possibly null, is restored and
                // ArgumentOutOfRangeException is thrown; IsChanged is set only on success.
                safetyMarginParameter.SetValue(rootNode, value);
                if (m_FlexRayConfigurationManager.GetdSPACENodeConsistencyChecker().CheckConfigurationConsistency(false) == false)
                {
                    safetyMarginParameter.SetValue(rootNode, oldSafetyMarginValue);
                    throw new ArgumentOutOfRangeException();
                }
                IChangableProjectComponent projectComponent = m_FlexRayConfigurationManager as IChangableProjectComponent;
                if (projectComponent != null)
                {
                    projectComponent.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// the maximum useable safety margin factor (determined by the configuration)
        /// </summary>
        public double MaximumSlotSafetyMarginFactor
        {
            get
            {
                IObjectBase cluster = m_FlexRayConfigurationManager.GetKMatrixData().Entities.Cluster.TopNodes.First();
                IDataAccessor<double?> gdCycle = m_FlexRayConfigurationManager.GetKMatrixData().Entities.Cluster.Data.GdCycle;
                IDataAccessor<uint?> gdStaticSlot = m_FlexRayConfigurationManager.GetKMatrixData().Entities.Cluster.Data.GdStaticSlot;
                IDataAccessor<double?> gdMacrotick = m_FlexRayConfigurationManager.GetKMatrixData().Entities.Cluster.Data.GdMacrotick;

                double getGdCycle = Convert.ToDouble(gdCycle.GetValue(cluster));
                double getGdStaticSlot = Convert.ToDouble(gdStaticSlot.GetValue(cluster));
                double getGdMacrotick = Convert.ToDouble(gdMacrotick.GetValue(cluster));

                // Number of static slots that fit into one cycle, with GdCycle and GdMacrotick in
                // the same time unit: 5000 / 1 / 50 gives 100. An unset value reads as 0, which
                // yields Infinity or NaN instead of an exception. The values come from the KMatrix
                // data, not from the bus configuration.
                return (getGdCycle / getGdMacrotick) / getGdStaticSlot;
            }
        }

        /// <summary>
        /// gets the factired slot length in micro seconds.
        /// </summary>
        /// <param name="slotLength">the slot length</param>
        /// <returns>the slot length in micro seconds</returns>
        public double GetMicroSeconds(double slotLength)
        {
            IObjectBase cluster = m_FlexRayConfigurationManager.GetKMatrixData().Entities.Cluster.TopNodes.First();
            IDataAccessor<uint?> gdStaticSlot = m_FlexRayConfigurationManager.GetKMatrixData().Entities.Cluster.Data.GdStaticSlot;
            IDataAccessor<double?> gdMacrotick = m_FlexRayConfigurationManager.GetKMatrixData().Entities.Cluster.Data.GdMacrotick;

            double staticSlot = Convert.ToDouble(gdStaticSlot.GetValue(cluster));
            double macroTick = Convert.ToDouble(gdMacrotick.GetValue(cluster));
            // Slot length factor times the static slot in macroticks times the macrotick: 1.5 × 50
            // × 1 gives 75, in the unit of GdMacrotick.
            return slotLength * staticSlot * macroTick ;
        }

        /// <summary>
        /// sets the default safety margins
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">if the constistency fails</exception>
        public void ResetSafetyMargins()
        {
            IObjectBase node = m_FlexRayConfigurationManager.GetBusCfgData().Entities.Root.TopNodes.First();
            IDataAccessor<double?> rxSafetyMargin = m_FlexRayConfigurationManager.GetBusCfgData().Entities.Root.Data.RXSlotSafetyMarginFactor;
            IDataAccessor<double?> txSafetyMargin = m_FlexRayConfigurationManager.GetBusCfgData().Entities.Root.Data.TXSlotSafetyMarginFactor;

            // Both old margins are saved first, because the supporter overwrites them. An
            // inconsistent result restores both and throws.
            var rxSafetyMarginOld = rxSafetyMargin.GetValue(node);
            var txSafetyMarginOld = txSafetyMargin.GetValue(node);         

            m_FlexRayConfigurationManager.GetdSPACENodeConfigurationSupporter().SetDefaultSlotSafetyMarginsFactor();
            
            if (m_FlexRayConfigurationManager.GetdSPACENodeConsistencyChecker().CheckConfigurationConsistency(false) == false)
            {
                rxSafetyMargin.SetValue(node, rxSafetyMarginOld);
                txSafetyMargin.SetValue(node, txSafetyMarginOld);
                throw new ArgumentOutOfRangeException();
            }
            // IsChanged is set even when the defaults equal the old values.
            IChangableProjectComponent projectComponent = m_FlexRayConfigurationManager as IChangableProjectComponent;
            if (projectComponent != null)
            {
                projectComponent.IsChanged = true;
            }
        }

        /// <summary>
        /// Converts a possible enum to a string
        /// </summary>
        /// <param name="e">specifies the enum to be converted</param>
        internal static string EnumToString(Object e)
        {
            // Returns the DescriptionAttribute text when present, else the member name. e must be
            // a named member of an enum.
            System.Reflection.FieldInfo fi = e.GetType().GetField(e.ToString());

            var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length > 0)
                return attributes[0].Description;
            else
                return e.ToString();
        }


        /// <summary>
        ///  Converts a String to enum
        /// </summary>
        /// <typeparam name="enumType">specifies the type of the enum</typeparam>
        /// <param name="s">specifies the string to be converted</param>
        internal static enumType StringToEnum<enumType>(string s)
        {
            Type valueType = typeof(enumType);
            // Inverse of EnumToString: a description is matched first, case-sensitively, then
            // Enum.Parse takes a member name or a numeric string. A null string throws
            // ArgumentNullException and an unknown one throws ArgumentException.
            foreach (System.Reflection.FieldInfo field in valueType.GetFields())
            {
                var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes.Length > 0 && attributes[0].Description.Equals(s))
                    return (enumType)Enum.Parse(valueType, field.Name);
            }
            return (enumType)Enum.Parse(valueType, s);
        }
    }
}
