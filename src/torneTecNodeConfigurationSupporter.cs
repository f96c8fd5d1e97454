/*
 * Keeps a FlexRay node configuration in step with a K-matrix data model and a bus configuration
 * data model, using a consistency checker and a configuration wizard that it holds as concrete
 * types. After construction, SetDataStructuresReferences and
 * ConfiguredSPACENodeConfigurationWizard have to run before the members that read kMatrixData,
 * busCfgData, IdAccessor or the wizard. RefreshAfterECUNetworkRead then rebuilds the derived
 * state, and RefreshGlobalProperties sets the PDU mode and the dual-channel flag. Most public
 * interface methods forward to overloads with extra flags fixed to false. The hardware queries
 * return fixed board and controller lists, and the coding methods fill in physical data types and
 * later clear only the ones they marked as deduced.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.ProjectManager.Interfaces;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
using TorneTec.Hbc.Data;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// class providing functions for the torneTec node configuration 
    /// </summary>
    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
    {
        #region member variables

        /// <summary>
        /// Consistency checker, stored as the concrete type by the cast in the constructor;
        /// IsCodeGenerationPossible and RemoveTask consult it before acting.
        /// </summary>
        private torneTecNodeConsistencyChecker m_torneTecNodeConsistencyChecker;

        /// <summary>
        /// Stays null until ConfiguredSPACENodeConfigurationWizard runs, so
        /// IsCodeGenerationPossible needs that call first.
        /// </summary>
        private torneTecNodeConfigurationWizard m_torneTecNodeConfigurationWizard;

        /// <summary>
        /// Set only by SetDataStructuresReferences; every K-matrix lookup in this class reads it.
        /// </summary>
        private IKMatrixData kMatrixData;

        /// <summary>
        /// Set by SetDataStructuresReferences, and RefreshAfterECUNetworkRead passes it by ref, so
        /// the called method may replace the reference this field holds.
        /// </summary>
        private IBusCfgData busCfgData;

        private SendMessage m_SendMessage;

        /// <summary>
        /// Recomputed by RefreshGlobalProperties and false unless the network object carries a true
        /// value.
        /// </summary>
        private Boolean m_PDUMode;

        private IChangableProjectComponent m_ConfigurationManager;
        
        /// <summary>
        /// Taken from the K-matrix element data in SetDataStructuresReferences; it turns a node
        /// object into the id string that the wizard expects.
        /// </summary>
        private IDataAccessor<string> IdAccessor;
        
        /// <summary>
        /// Two-level map from an object to a map of objects to frame directions; the constructor
        /// creates it empty.
        /// </summary>
        private IDictionary<IObjectBase, IDictionary<IObjectBase, EFrameDirection>> TaskFrameDirectionCache;

        private IObjectBase busCfgCluster;
        
        #endregion

        #region member properties

        /// <summary>
        /// Written by RefreshGlobalProperties: true when the K-matrix cluster has more than one
        /// channel. GetSupportedCCs drops DS183 when it is true.
        /// </summary>
        public Boolean IsDualChannelCluster
        {
            get;
            set;
        }

        #endregion

        #region constructors

        /// <summary>
        /// The explicit casts throw InvalidCastException if a different implementation of the
        /// checker interface is passed in. The data model references are not set here and come
        /// later through SetDataStructuresReferences.
        /// </summary>
        public torneTecNodeConfigurationSupporter(IdSPACENodeConsistencyChecker torneTecNodeConsistencyChecker,
            IChangableProjectComponent configManager, SendMessage sendMessage)
        {
            m_ConfigurationManager = configManager;
            
            m_torneTecNodeConsistencyChecker = (torneTecNodeConsistencyChecker)torneTecNodeConsistencyChecker;
            TaskFrameDirectionCache = new Dictionary<IObjectBase, IDictionary<IObjectBase, EFrameDirection>>();
            m_SendMessage = sendMessage;
        }

        #endregion

        #region member methods  

        #region internal methods

        /// <summary>
        /// Same cast rule as the constructor: only the concrete wizard type is accepted.
        /// </summary>
        internal void ConfiguredSPACENodeConfigurationWizard(IdSPACENodeConfigurationWizard torneTecNodeConfigurationWizard)
        {
            m_torneTecNodeConfigurationWizard = (torneTecNodeConfigurationWizard)torneTecNodeConfigurationWizard;
        }

        /// <summary>
        /// Order matters: the node data is rebuilt first, then min/max values are deduced, and only
        /// then are the PDU mode and channel count reread from the K-matrix.
        /// </summary>
        public void RefreshAfterECUNetworkRead()
        {
            CreatedSPACENodeGerm(ref busCfgData, kMatrixData);
            DeduceCodedMinMaxValues();
            RefreshGlobalProperties();
        }

        internal void RefreshGlobalProperties()
        {
            // Reset first, so a network that does not state a value leaves the node in non-PDU
            // mode.
            m_PDUMode = false;
            // First() throws InvalidOperationException when the K-matrix has no top node, so a
            // network must already be loaded.
            IObjectBase ecunetwork = kMatrixData.Entities.Root.TopNodes.First();
            if (kMatrixData.Entities.Root.Data.ECUNetworkFileIsPDUBased.GetValue(ecunetwork).HasValue)
            {
                m_PDUMode = kMatrixData.Entities.Root.Data.ECUNetworkFileIsPDUBased.GetValue(ecunetwork).Value;
            }
            // The same first top node is read again, this time as the parent of the K-matrix
            // cluster, and the cluster's first child is used.
            IObjectBase cluster = kMatrixData.Entities.Root.TopNodes.First();
            IObjectBase kmatrixCluster = kMatrixData.Entities.Root.Relations.IsParentOfKMatrixCluster.Children(cluster).First();
            // Counts the channels under that cluster: two channels set the flag to true, while one
            // or none set it to false.
            if (kMatrixData.Entities.Cluster.Relations.IsParentOfKMatrixChannel.Children(kmatrixCluster).Count() > 1)
            {
                IsDualChannelCluster = true;
            }
            else
            {
                IsDualChannelCluster = false;
            }
        }

        /// <summary>
        /// Also caches the element Id accessor, so this call must come before any member that
        /// converts node objects to ids.
        /// </summary>
        internal void SetDataStructuresReferences(IKMatrixData kMatrixData, IBusCfgData busCfgData)
        {
            this.kMatrixData = kMatrixData;
            this.busCfgData = busCfgData;
            IdAccessor = kMatrixData.Entities.Element.Data.Id;
        }
        #endregion

        #region IDSPACENodeConfigurationSupporter methods

        /// <summary>
        /// Runs the consistency check, then has the wizard assign frames to controllers and buffers
        /// for the node. The result is true only if at least one communication controller exists
        /// afterwards. Reading this property therefore changes the configuration. An
        /// ApplicationException, or any exception derived from it, from that step gives false.
        /// </summary>
        public Boolean IsCodeGenerationPossible
        {
            get
            {
                if (m_torneTecNodeConsistencyChecker.CheckConfigurationConsistency(false))
                {
                    IObjectBase node = TORNETECNode;
                    if (node != null)
                    {
                        try
                        {
                            m_torneTecNodeConfigurationWizard.AutomaticallyAssignFramesToCCsAndBuffers(IdAccessor.GetValue(node));
                            return busCfgData.Entities.CommunicationController.TopNodes.Any();
                        }
                        catch (ApplicationException)
                        {
                            //supress exception
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Like the other forwarders below, this calls the overload with its trailing flag set to
        /// false.
        /// </summary>
        public UInt32 GetNumberOfSyncFrames(String nodeId)
        {
            return GetNumberOfSyncFrames(nodeId, false);
        }

        public UInt32 GetNumberOfStartUpSyncFrames(String nodeId)
        {
            return GetNumberOfStartUpSyncFrames(nodeId, false);
        }

        /// <summary>
        /// The signal and frame assign/remove methods for simulation and monitoring all forward
        /// their arguments unchanged and add false as the last argument.
        /// </summary>
        public void AssignSignalToSimulation(String nodeId, String signalInstanceId, String portId)
        {
            AssignSignalToSimulation(nodeId, signalInstanceId, portId, false);
        }

        public void AssignFrameToSimulation(String nodeId, String frameId, String portId)
        {
            AssignFrameToSimulation(nodeId, frameId, portId, false);
        }

        public void AssignSignalToMonitoring(String nodeId, String signalInstanceId, String portId)
        {
            AssignSignalToMonitoring(nodeId, signalInstanceId, portId, false);
        }

        public void AssignFrameToMonitoring(String nodeId, String frameId, String portId)
        {
            AssignFrameToMonitoring(nodeId, frameId, portId, false);
        }

        public void RemoveSignalFromSimulation(String nodeId, String signalInstanceId, String portId)
        {
            RemoveSignalFromSimulation(nodeId, signalInstanceId, portId, false);
        }

        public void RemoveFrameFromSimulation(String nodeId, String frameId, String portId)
        {
            RemoveFrameFromSimulation(nodeId, frameId, portId, false);
        }

        public void RemoveSignalFromMonitoring(String nodeId, String signalInstanceId, String portId)
        {
            RemoveSignalFromMonitoring(nodeId, signalInstanceId, portId, false);
        }

        public void RemoveFrameFromMonitoring(String nodeId, String frameId, String portId)
        {
            RemoveFrameFromMonitoring(nodeId, frameId, portId, false);
        }

        /// <summary>
        /// Maps the data model task type onto the communication task type. BackgroundTask and any
        /// unlisted value become InterruptTriggered, and every branch overwrites the TimeTriggered
        /// start value.
        /// </summary>
        public IObjectBase CreateTask(String nodeId, torneTec.FlexRayMM.FlexRayDataModel.Interfaces.ETaskType taskType, string taskShortName)
        {
            ECommunciationTaskType senderReceiverTaskType = ECommunciationTaskType.TimeTriggered;
            switch (taskType)
            {
                case ETaskType.InterruptTriggered:
                    senderReceiverTaskType = ECommunciationTaskType.InterruptTriggered;
                    break;
                case ETaskType.TimeTriggered:
                    senderReceiverTaskType = ECommunciationTaskType.TimeTriggered;
                    break;
                case ETaskType.BackgroundTask:
                default:
                    senderReceiverTaskType = ECommunciationTaskType.InterruptTriggered;
                    break;
            }



            // Passes both the original taskType and the mapped type, along with fixed values true,
            // 0, false and false for the overload's remaining parameters.
            return CreateTask(nodeId, taskType, senderReceiverTaskType, taskShortName, true, 0, false, false);
        }

        public void RecalculateWCET(String taskId)
        {
            RecalculateWCET(taskId, false);
        }

        /// <summary>
        /// The checker is asked first. If it refuses, IncorrectEntityTypeException is thrown with
        /// the task id and the type name of the ground-state task entity object, and nothing is
        /// removed.
        /// </summary>
        public void RemoveTask(String taskId)
        {
            if (!m_torneTecNodeConsistencyChecker.CanTaskBeRemoved(taskId))
            {
                throw new IncorrectEntityTypeException(taskId, busCfgData.Entities.GroundStateTask.GetType().ToString());
            }
            RemoveTask(taskId, false);
        }

        /// <summary>
        /// The task-level assign/remove forwarders pass three false flags each.
        /// </summary>
        public void AssignSignalToTask(String taskId, String signalInstanceId, String portId)
        {
            AssignSignalToTask(taskId, signalInstanceId, portId, false, false, false);
        }

        public void AssignFrameToTask(String taskId, String frameId, String portId)
        {
            AssignFrameToTask(taskId, frameId, portId, false, false, false);
        }

        public void RemoveSignalFromTask(String taskId, String signalInstanceId, String portId)
        {
            RemoveSignalFromTask(taskId, signalInstanceId, portId, false, false, false);
        }

        public void RemoveFrameFromTask(String taskId, String frameId, String portId)
        {
            RemoveFrameFromTask(taskId, frameId, portId, false, false, false);
        }

        public void PrepareForCodeGeneration(String nodeId)
        {
            PrepareForCodeGeneration(nodeId, false);
        }

        public void SetHardwareType(String nodeId, ESupportedBoardType boardType,
            ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, Boolean removeTaskConfiguration)
        {
            SetHardwareType(nodeId, boardType, IOBoardType, CCType, removeTaskConfiguration, false);
        }

        /// <summary>
        /// Unlike the neighbouring forwarders, this one passes true as the final argument.
        /// </summary>
        public EBoardTypeCompatibilityLevel CheckConfigurationAgainstHardware(String nodeId, ESupportedBoardType boardType,
            ESupportedIOBoardType IOBoardType, ESupportedCCType CCType)
        {
            return CheckConfigurationAgainstHardware(nodeId, boardType, IOBoardType, CCType, true);
        }

        public void ListConfigurationViolations(String nodeId, ESupportedBoardType boardType,
            ESupportedIOBoardType IOBoardType, ESupportedCCType CCType)
        {
            ListConfigurationViolations(nodeId, boardType, IOBoardType, CCType, false);
        }

        /// <summary>
        /// Builds a new list on each call, so a caller can change the returned list without
        /// affecting later calls.
        /// </summary>
        public IList<ESupportedBoardType> GetSupportedProcessorBoards()
        {
            IList<ESupportedBoardType> boardTypes = new List<ESupportedBoardType>();
            boardTypes.Add(ESupportedBoardType.DS1006);
            boardTypes.Add(ESupportedBoardType.DS1007);
            boardTypes.Add(ESupportedBoardType.DS2650);
            boardTypes.Add(ESupportedBoardType.DS2655);
            return boardTypes;
        }

        /// <summary>
        /// DS1006 and DS1007 offer the same two I/O boards. A board type without a case returns an
        /// empty list.
        /// </summary>
        public IList<ESupportedIOBoardType> GetSupportedIOBoards(ESupportedBoardType boardType)
        {
            IList<ESupportedIOBoardType> IOBoardTypes = new List<ESupportedIOBoardType>();


            switch (boardType)
            {

                case ESupportedBoardType.DS1006:
                    IOBoardTypes.Add(ESupportedIOBoardType.DS2211);
                    IOBoardTypes.Add(ESupportedIOBoardType.DS1403);
                    break;
                case ESupportedBoardType.DS1007:
                    IOBoardTypes.Add(ESupportedIOBoardType.DS2211);
                    IOBoardTypes.Add(ESupportedIOBoardType.DS1403);
                    break;

                case ESupportedBoardType.DS2650:
                    IOBoardTypes.Add(ESupportedIOBoardType.FIU);
                    IOBoardTypes.Add(ESupportedIOBoardType.FIU_QUAD);
                    break;

                case ESupportedBoardType.DS2655:
                    IOBoardTypes.Add(ESupportedIOBoardType.FIUC);
                    break;                                                                
            }
            return IOBoardTypes;
        }

        /// <summary>
        /// Example: DS1006 with DS2211 on a single-channel cluster yields DS180, DS181_PCC,
        /// DS181_QSC and DS183, while on a dual-channel cluster it yields only the first three. Any
        /// board and I/O board pair without a case returns an empty list.
        /// </summary>
        public IList<ESupportedCCType> GetSupportedCCs(ESupportedBoardType boardType,
            ESupportedIOBoardType IOBoardType)
        {
            IList<ESupportedCCType> CCTypes = new List<ESupportedCCType>();
            switch (boardType)
            {
                case ESupportedBoardType.DS1006:
                    switch (IOBoardType)
                    {
                        case ESupportedIOBoardType.DS2211:
                            CCTypes.Add(ESupportedCCType.DS180);
                            CCTypes.Add(ESupportedCCType.DS181_PCC);
                            CCTypes.Add(ESupportedCCType.DS181_QSC);
                            if (!this.IsDualChannelCluster)
                            {
                                CCTypes.Add(ESupportedCCType.DS183);
                            }
                            break;
                        case ESupportedIOBoardType.DS1403:
                            CCTypes.Add(ESupportedCCType.DS180);
                            break;
                    }
                    break;

                case ESupportedBoardType.DS1007:
                    switch (IOBoardType)
                    {
                        case ESupportedIOBoardType.DS2211:
                            CCTypes.Add(ESupportedCCType.DS180);
                            CCTypes.Add(ESupportedCCType.DS181_PCC);
                            CCTypes.Add(ESupportedCCType.DS181_QSC);
                            if (!this.IsDualChannelCluster)
                            {
                                CCTypes.Add(ESupportedCCType.DS183);
                            }
                            break;
                        case ESupportedIOBoardType.DS1403:
                            CCTypes.Add(ESupportedCCType.DS180);
                            break;
                    }
                    break;

                // FIU and FIU_QUAD share one case, so both give the same controllers.
                case ESupportedBoardType.DS2650:
                    switch (IOBoardType)
                    {
                        case ESupportedIOBoardType.FIU:
                        case ESupportedIOBoardType.FIU_QUAD:
                            CCTypes.Add(ESupportedCCType.DS180);
                            CCTypes.Add(ESupportedCCType.DS181_PCC);
                            CCTypes.Add(ESupportedCCType.DS181_QSC);
                            if (!this.IsDualChannelCluster)
                            {
                                CCTypes.Add(ESupportedCCType.DS183);
                            }
                            break;                    
                    }
                    break;
               
                // DS2655 accepts only FIUC, which offers DS181_FIUC alone. The dual-channel flag
                // has no effect on this pair.
                case ESupportedBoardType.DS2655:
                    switch (IOBoardType)
                    {                        
                        case ESupportedIOBoardType.FIUC:
                            CCTypes.Add(ESupportedCCType.DS181_FIUC);                            
                            break;
                    }
                    break;                                                
            }
            return CCTypes;
        }       

        /// <summary>
        /// Codings that already have a physical type are left untouched. For the others, the type
        /// is deduced from the coded-to-physical conversion. Min/max values are then deduced for
        /// every coding, whether or not its type changed.
        /// </summary>
        public void DeducePhysicalDataTypes()
        {
            IKMatrixCodingData codingData;
            foreach (IObjectBase codingObject in kMatrixData.Entities.Coding.TopNodes)
            {
                codingData = kMatrixData.Entities.Coding.Data;
                if (!codingData.PhysicalDataType.GetValue(codingObject).HasValue)
                {
                    // A coding without a conversion type counts as UndefinedLinear, which matches
                    // no case, so its physical type stays unset.
                    ECodedToPhysConversionType codedToPhysConversionType = ECodedToPhysConversionType.UndefinedLinear;
                    if (codingData.CodedToPhysConversionType.GetValue(codingObject).HasValue)
                    {
                        codedToPhysConversionType = codingData.CodedToPhysConversionType.GetValue(codingObject).Value;
                    }
                    switch (codedToPhysConversionType)
                    {
                        // For an identical conversion, the physical type is a copy of the coded
                        // type and is marked usable and deduced. FormulaIdentical below does the
                        // same.
                        case ECodedToPhysConversionType.Identical:
                            //coded and physical are of presumably the same type
                            codingData.PhysicalDataType.SetValue(codingObject, codingData.CodedDataType.GetValue(codingObject));
                            codingData.IsPhysicalDataTypeUsable.SetValue(codingObject, true);
                            codingData.IsPhysicalDataTypeDeduced.SetValue(codingObject, true);
                            break;
                        case ECodedToPhysConversionType.FormulaIdentical:
                            //coded and physical are of presumably the same type
                            codingData.PhysicalDataType.SetValue(codingObject, codingData.CodedDataType.GetValue(codingObject));
                            codingData.IsPhysicalDataTypeUsable.SetValue(codingObject, true);
                            codingData.IsPhysicalDataTypeDeduced.SetValue(codingObject, true);
                            break;
                        case ECodedToPhysConversionType.Linear:
                            {
                                //if usable N0 and N1 parameters were provided,
                                //certain additional conditions may allow for the deduction of the physical data type
                                Double n0;
                                Double n1;
                                // Deduction needs both factor strings present and parsable as
                                // floating-point numbers, and n1 must not be zero. Otherwise the
                                // coding is skipped.
                                if (codingData.N0.GetValue(codingObject) != null && codingData.N1.GetValue(codingObject) != null &&
                                    Double.TryParse(codingData.N0.GetValue(codingObject), NumberStyles.Float, formatProvider, out n0) &&
                                    Double.TryParse(codingData.N1.GetValue(codingObject), NumberStyles.Float, formatProvider, out n1) &&
                                    !n1.Equals(0))
                                {
                                    // Codings whose coded type is bitfield, unknown, UInt16, Int16
                                    // or Binary get no physical type from a linear conversion.
                                    if ((codingData.CodedDataType.GetValue(codingObject) != EDataTypes.bitfield) &&
                                        (codingData.CodedDataType.GetValue(codingObject) != EDataTypes.unknown) &&
                                        (codingData.CodedDataType.GetValue(codingObject) != EDataTypes.ETypeUInt16) &&
                                        (codingData.CodedDataType.GetValue(codingObject) != EDataTypes.ETypeInt16) &&
                                        (codingData.CodedDataType.GetValue(codingObject) != EDataTypes.ETypeBinary))
                                    {
                                        // Example: n0=0 and n1=1 is the identity, so the coded
                                        // type is kept. n0=0 with n1=0.5, or n0=10 with n1=1,
                                        // gives Double.
                                        if (n0 != 0 || n1 != 1)
                                        {
                                            //linear transformation, double type is only reasonable option
                                            codingData.PhysicalDataType.SetValue(codingObject, EDataTypes.ETypeDouble);
                                        }
                                        else
                                        {
                                            //coded and physical are presumably the same type
                                            codingData.PhysicalDataType.SetValue(codingObject, codingData.CodedDataType.GetValue(codingObject));
                                        }
                                        // The deduced flag is what ClearDeducedPhysicalDataTypes
                                        // checks, so only types set here can later be reset.
                                        codingData.IsPhysicalDataTypeUsable.SetValue(codingObject, true);
                                        codingData.IsPhysicalDataTypeDeduced.SetValue(codingObject, true);
                                    }
                                }
                            }
                            break;
                    }
                }
                DeducePhysicalMinMaxValues(codingObject);
            }
        }

        /// <summary>
        /// Resets only the physical types marked as deduced, so types set elsewhere survive.
        /// Min/max values are cleared for every coding.
        /// </summary>
        public void ClearDeducedPhysicalDataTypes()
        {
            IKMatrixCodingData codingData = kMatrixData.Entities.Coding.Data;
            foreach (IObjectBase codingObject in kMatrixData.Entities.Coding.TopNodes)
            {
                // Comparing the nullable flag with true treats an unset flag as false, so such
                // codings keep their physical type.
                if ((codingData.IsPhysicalDataTypeDeduced.GetValue(codingObject)) == true)
                {
                    codingData.PhysicalDataType.SetValue(codingObject, null);
                    codingData.IsPhysicalDataTypeUsable.SetValue(codingObject, false);
                    codingData.IsPhysicalDataTypeDeduced.SetValue(codingObject, false);
                }
                ClearDeducedPhysicalMinMaxValues(codingObject);
            }
        }

        #endregion
        #endregion
    }
}
