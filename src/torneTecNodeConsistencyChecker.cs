using System;
using System.Linq;
using System.Text;
using System.Globalization;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.MessageManager.Interfaces;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    ///  torneTecNodeConsistencyChecker: Implements the IdSPACENodeConsistencyChecker interface.
    /// </summary>
    internal partial class torneTecNodeConsistencyChecker : IdSPACENodeConsistencyChecker
    {
        #region Data members

        /// <summary>
        /// kMatrixData, busCfgData and IdAccessor stay null until SetDataStructuresReferences runs.
        /// Every check and RefreshAfterECUNetworkRead dereferences them, so that call has to come
        /// first.
        /// </summary>
        private IKMatrixData kMatrixData;
        private IBusCfgData busCfgData;
        private SendMessage m_SendMessage;
        private IFormatProvider formatProvider;
        private IDataAccessor<string> IdAccessor;
        /// <summary>
        /// These durations are zero until RefreshAfterECUNetworkRead runs. The static and dynamic
        /// parts are macrotick counts scaled by gdMacrotick.
        /// </summary>
        private double gdStaticSlot;
        private double gdStaticPart;
        private double gdDynamicPart;
        private double gdCycle;
        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// torneTecNodeConsistencyChecker constructor.
        /// </summary>
        /// <param name="sendMessage">Reference to the SendMessage DataStructure</param>
        public torneTecNodeConsistencyChecker(SendMessage sendMessage)
        {
            m_SendMessage = sendMessage;
            // A fixed culture keeps numbers formatted through this provider independent of the
            // machine's regional settings.
            formatProvider = CultureInfo.GetCultureInfo("en-US");
        }

        /// <summary>
        /// Caches the cluster timing from busCfgData. Call it again after every network read, or
        /// the cached values keep describing the previous configuration.
        /// </summary>
        public void RefreshAfterECUNetworkRead()
        {
            IBusCfgClusterData data = this.busCfgData.Entities.Cluster.Data;

            IBusCfgRootRelations rootRel = this.busCfgData.Entities.Root.Relations;

            // Only the first cluster under the first root top node is used. First() throws
            // InvalidOperationException if the root has no top node or that node has no cluster
            // child.
            IObjectBase cluster = rootRel.IsParentOfBusCfgCluster.Children(this.busCfgData.Entities.Root.TopNodes.First()).First();

            double gdMacrotick = data.GdMacrotick.GetValue(cluster).Value;
            uint gdStaticSlot = data.GdStaticSlot.GetValue(cluster).Value;

            // With gdStaticSlot 24 and gdMacrotick 1.375, the slot is 24 * 1.375 = 33. With 60
            // static slots, gdStaticPart is 60 * 33 = 1980.
            this.gdStaticSlot = gdStaticSlot * gdMacrotick;
            uint gNumberOfStaticSlots = data.GNumberOfStaticSlots.GetValue(cluster).Value;
            this.gdStaticPart = gNumberOfStaticSlots * this.gdStaticSlot;
            uint gdMinislot = data.GdMinislot.GetValue(cluster).Value;
            uint gNumberOfMinislots = data.GNumberOfMinislots.GetValue(cluster).Value;
            // gNumberOfMinislots * gdMinislot is a uint product formed before the double multiply.
            // In an unchecked context it wraps past uint.MaxValue. For example, 289 minislots of 6
            // give 1734, and with gdMacrotick 1.375 that is 2384.25.
            this.gdDynamicPart = gNumberOfMinislots * gdMinislot * gdMacrotick;
            // gdCycle is stored as read, without the gdMacrotick factor applied to the values
            // above.
            this.gdCycle = data.GdCycle.GetValue(cluster).Value;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Both models must come from the same project. Channel lookups take a KMatrix channel's Id
        /// as the id of the BusCfg channel.
        /// </summary>
        internal void SetDataStructuresReferences(IKMatrixData kMatrixData, IBusCfgData busCfgData)
        {
            this.kMatrixData = kMatrixData;
            this.busCfgData = busCfgData;
            // This Id accessor is cached from the KMatrix model given here. Passing new models
            // means calling this method again.
            this.IdAccessor = kMatrixData.Entities.Element.Data.Id;
        }
        #endregion

        #region Implementation of interface

        /// <summary>
        /// Checks if the signal can be simulated with the selected torneTec Node
        /// </summary>
        /// <param name="nodeId">Id of the torneTec Node</param>
        /// <param name="signalInstanceId">Id of the Signal</param>
        /// <param name="portId">Id of the Port</param>
        /// <returns>true if the signal can be simulated, otherwise false</returns>
        public bool CanSignalBeSimulated(string nodeId, string signalInstanceId, string portId)
        {
            // This and the other public interface methods forward to their overloads with
            // silentMode false.
            bool result;
            result = CanSignalBeSimulated(nodeId, signalInstanceId, portId, silentMode: false);
            return result;
        }

        /// <summary>
        /// Checks if the frame can be simulated with the selected torneTec Node
        /// </summary>
        /// <param name="nodeId">Id of the torneTec Node</param>
        /// <param name="frameId">Id of the Frame</param>
        /// <param name="portId">Id of the Port</param>
        /// <returns>true if the frame can be simulated, otherwise false</returns>
        public bool CanFrameBeSimulated(string nodeId, string frameId, string portId)
        {
            bool result;
            result = CanFrameBeSimulated(nodeId, frameId, portId, silentMode: false);
            return result;
        }

        /// <summary>
        /// Checks if the signal can be monitored with the selected torneTec Node
        /// </summary>
        /// <param name="nodeId">Id of the torneTec Node</param>
        /// <param name="signalInstanceId">Id of the signal</param>
        /// <param name="portId">Id of the port</param>
        /// <returns>true if the signal can be monitored, otherwise false</returns>
        public bool CanSignalBeMonitored(string nodeId, string signalInstanceId, string portId)
        {
            bool result;
            result = CanSignalBeMonitored(nodeId, signalInstanceId, portId, silentMode: false);
            return result;
        }

        /// <summary>
        /// Checks if the frame can be monitored with the selected torneTec Node
        /// </summary>
        /// <param name="nodeId">Id of the torneTec Node</param>
        /// <param name="frameId">Id of the frame</param>
        /// <param name="portId">Id of the port</param>
        /// <returns>true if the frame can be monitored, otherwise false</returns>
        public bool CanFrameBeMonitored(string nodeId, string frameId, string portId)
        {
            bool result;
            result = CanFrameBeMonitored(nodeId, frameId, portId, silentMode: false);
            return result;
        }

        /// <summary>
        /// Checks if the signal instance pulled from the KMatrix is consistent with configured communication task
        /// </summary>
        /// <param name="signalInstanceId">Id of the Signal</param>
        /// <param name="taskId">Id of the Task</param>
        /// <param name="portId">Id of the Port</param>
        /// <returns>true if the signal instance is compatible, otherwise false</returns>
        public bool IsSignalWithTaskCompatible(string signalInstanceId, string taskId, string portId)
        {
            bool result;
            result = IsSignalWithTaskCompatible(signalInstanceId, taskId, portId, silentMode: false);
            return result;
        }

        /// <summary>
        /// Checks if the frame pulled from the KMatrix is consistent with configured communication task
        /// </summary>
        /// <param name="frameId">Id of the Frame</param>
        /// <param name="taskId">Id of the Task</param>
        /// <param name="portId">Id of the Port</param>
        /// <returns>true if the frame is compatible, otherwise false</returns>
        public bool IsFrameWithTaskCompatible(string frameId, string taskId, string portId)
        {
            bool result;
            result = IsFrameWithTaskCompatible(frameId, taskId, portId, silentMode: false);
            return result;
        }

        /// <summary>
        /// Checks if the task can be removed from the ECU configuration
        /// </summary>
        /// <param name="taskId">Id of the task which might be removed</param>
        /// <returns>true if the task can be removed, otherwise false</returns>
        public bool CanTaskBeRemoved(string taskId)
        {
            bool result;
            result = CanTaskBeRemoved(taskId, silentMode: false);
            return result;
        }

        /// <summary>
        /// Checks if the task times configured in ECU configuration has at least on element (signal instance or frame) assigned to it or is it equal to zero.
        /// </summary>
        /// <param name="taskId">Id of the task which is checked</param>
        /// <returns>true if the task timing is correct, otherwise false</returns>
        public bool IsTaskTimingValid(string taskId)
        {
            bool result;
            result = IsTaskTimingValid(taskId, silentMode: false, fullCheck: false);
            return result;
        }

        /// <summary>
        /// Checks if the task with specifier name is not already present in the ECU configuration
        /// </summary>
        /// <param name="taskId">Id of the ECU task which configuration might change</param>
        /// <returns>true if the name is valid, otherwise false</returns>
        public bool IsTaskNameValid(string taskId)
        {
            bool result;
            result = IsTaskNameValid(taskId, silentMode: false);
            return result;
        }

        /// <summary>
        /// Checks if the ECU network configuration is consistent
        /// </summary>
        /// <param name="allowIncorrectTaskTiming">Indicates whether incorrect task timing is allowed or NOT</param>
        /// <returns>true if the configuration consistent, otherwise false</returns>
        public bool CheckConfigurationConsistency(bool allowIncorrectTaskTiming)
        {
            bool result;
            // The leading false is passed positionally; allowIncorrectTaskTiming goes through
            // unchanged.
            result = CheckConfigurationConsistency(false, allowIncorrectTaskTiming);
            return result;
        }

        /// <summary>
        /// Checks if the rest of the data used is consistent with throw exceptions if not
        /// </summary>
        /// <returns>true if the project consistent, otherwise false</returns>
        public bool CheckProjectDataConsistency()
        {
            bool result;
            result = CheckProjectDataConsistency(silentMode: false);
            return result;
        }

        /// <param name="frameId">Id of the Frame</param>
        /// <param name="taskId">Id of the Task</param>
        /// <param name="portId">Id of the Port</param>
        /// <param name="silentMode">Indicates whether execution of check is done silently</param>
        /// <returns>true if the frame is compatible, otherwise false</returns>
        public bool IsFrameWithTaskCompatible(string frameId, string taskId, string portId, bool silentMode, IObjectBase ECUFrame, IKMatrixEntities kMatrixEntitiesIfc)
        {
            // All three ids are looked up in busCfgData. Missing ids throw
            // EntityDoesNotExistException in the order frame, task, port, before any relation is
            // read.
            IBusCfgFrameRelations busCfgFrameRelations = this.busCfgData.Entities.Frame.Relations;
            IBusCfgAbstractPortRelations busCfgAbstractPortRelations = this.busCfgData.Entities.AbstractPort.Relations;
            bool areFrameParametersWithTaskCompatible = true;
            IObjectBase busCfgFrameEntity;
            IObjectBase busCfgTaskEntity;
            IObjectBase busCfgPortEntity;
            bool createdInECU = false;

            // A non-null ECUFrame marks the frame as created in the ECU. This lifts both
            // rejections below: a port already under a communication task, and a frame that
            // carries signal instances.
            if (ECUFrame != null)
            {
            	createdInECU = true;
            }

            if (!this.busCfgData.Entities.Frame.ContainsEntity(frameId))
            {
                throw new EntityDoesNotExistException(frameId);
            }

            if (!this.busCfgData.Entities.AbstractTask.ContainsEntity(taskId))
            {
                throw new EntityDoesNotExistException(taskId);
            }

            if (!this.busCfgData.Entities.AbstractPort.ContainsEntity(portId))
            {
                throw new EntityDoesNotExistException(portId);
            }

            busCfgFrameEntity = this.busCfgData.Entities.Frame.GetEntity(frameId);
            busCfgTaskEntity = this.busCfgData.Entities.AbstractTask.GetEntity(taskId);
            busCfgPortEntity = this.busCfgData.Entities.AbstractPort.GetEntity(portId);

            // A port already owned by a communication task can take no further frame. The
            // parameter comparison is then skipped.
            if (busCfgAbstractPortRelations.IsChildOfBusCfgCommunicationTask.Children(busCfgPortEntity).Any() == true && createdInECU == false)
            {
                areFrameParametersWithTaskCompatible = false;
            }

            if (areFrameParametersWithTaskCompatible == true)
            {
                // Check whether parameters from Frame are compatible with parameters from Task converted to Port
                areFrameParametersWithTaskCompatible = AreFrameParametersWithTaskCompatible(busCfgFrameEntity, busCfgTaskEntity, busCfgPortEntity, ECUFrame, kMatrixEntitiesIfc);

                // Check frame has signal instances
                if (busCfgFrameRelations.IsParentOfBusCfgSignalInstance.Children(busCfgFrameEntity).Any() == true && createdInECU == false)
                {
                    // This runs after the parameter comparison and overrides a true result from
                    // it. A frame with signal instances is only accepted when created in the ECU.
                    areFrameParametersWithTaskCompatible = false;
                }
            }

            return areFrameParametersWithTaskCompatible;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Checks if the signal can be simulated with the selected torneTec Node
        /// </summary>
        /// <param name="nodeId">Id of the torneTec Node</param>
        /// <param name="signalInstanceId">Id of the Signal</param>
        /// <param name="portId">Id of the Port</param>
        /// <param name="silentMode">Indicates whether execution of check is done silently</param>
        /// <returns>true if the signal can be simulated, otherwise false</returns>
        internal bool CanSignalBeSimulated(string nodeId, string signalInstanceId, string portId, bool silentMode)
        {
            IKMatrixAbstractPortRelations kMatrixAbstractPortRelations = this.kMatrixData.Entities.AbstractPort.Relations;
            IBusCfgChannelData busCfgChannelData = this.busCfgData.Entities.Channel.Data;
            IKMatrixFrameData kMatrixFrameData = this.kMatrixData.Entities.Frame.Data;
            IKMatrixSignalInstanceRelations kMatrixSignalInstanceRelations = this.kMatrixData.Entities.SignalInstance.Relations;
            IKMatrixAbstractPortRelations kMatrixAbstractPortRelations1 = this.kMatrixData.Entities.AbstractPort.Relations;
            bool canBeSimulated = true;

            // Node ids are checked in BusCfg, signal and port ids in KMatrix. Any missing id
            // throws instead of returning false.
            if (!this.busCfgData.Entities.ECU.ContainsEntity(nodeId))
            {
                throw new EntityDoesNotExistException(nodeId);
            }

            if (!this.kMatrixData.Entities.SignalInstance.ContainsEntity(signalInstanceId))
            {
                throw new EntityDoesNotExistException(signalInstanceId);
            }

            if (!this.kMatrixData.Entities.AbstractPort.ContainsEntity(portId))
            {
                throw new EntityDoesNotExistException(portId);
            }

            IObjectBase signalInstanceEntity = this.kMatrixData.Entities.SignalInstance.GetEntity(signalInstanceId);
            IObjectBase portEntity = this.kMatrixData.Entities.AbstractPort.GetEntity(portId);
            IObjectBase nodeEntity = this.busCfgData.Entities.ECU.GetEntity(nodeId);

            // The signal must belong to the given port through the abstract port relation, so an
            // in-port or out-port both qualify. Otherwise the remaining checks are skipped.
            if (!kMatrixSignalInstanceRelations.IsChildOfKMatrixAbstractPort.Children(signalInstanceEntity).Contains(portEntity))
            {
                canBeSimulated = false;
            }
            else
            {
                // KMatrix and BusCfg share the signal id when there is only one BusCfg channel.
                string newSignalId = signalInstanceId;

                // check signal existence in the torneTec node configuration
                // In case of multiple channel the signal Id is appended with channel Id for uniqueness
                if (this.busCfgData.Entities.Channel.TopNodes.Count() > 1)
                {
                    // First() throws if the port has no KMatrix channel. The BusCfg channel is the
                    // one whose id equals the KMatrix channel's Id.
                    IObjectBase kMatrixChannel = kMatrixAbstractPortRelations.IsChildOfKMatrixChannel.Children(portEntity).First();
                    IObjectBase busCfgChannel = this.busCfgData.Entities.Channel.GetEntity(this.IdAccessor.GetValue(kMatrixChannel));

                    StringBuilder idValue = new StringBuilder();
                    idValue.Append(newSignalId);
                    idValue.Append(busCfgChannelData.FlexRayChannelName.GetValue(busCfgChannel).ToString());
                    // With several channels, signal "S1" on a channel named "A" is looked for as
                    // "S1A". This keeps the same signal on two channels distinct.
                    newSignalId = idValue.ToString();
                }

                if (busCfgData.Entities.SignalInstance.ContainsEntity(newSignalId))
                {
                    // The signal is rejected only when both the suffixed signal and the port are
                    // already in the node. true selects the simulation case; the monitoring path
                    // passes false.
                    if (SignalInstanceAndPortAlreadyExistIndSPACENode(newSignalId, portId, true))
                    {
                        // If the correpsonding signal instance and Port is already present in torneTec node configuration, do not accept the signal instance.
                        canBeSimulated = false;
                    }

                }

                if (canBeSimulated)
                {
                    // First() throws if the signal instance has no frame in KMatrix.
                    IObjectBase frame = kMatrixSignalInstanceRelations.IsChildOfKMatrixFrame.Children(signalInstanceEntity).First();
                    if (kMatrixFrameData.FrameContentType.GetValue(frame) == EFrameContentType.Signals || kMatrixFrameData.FrameContentType.GetValue(frame) == EFrameContentType.DualPort)
                    {
                        // Only Signals and DualPort frames are checked for use by the port's ECU.
                        // Frames of other content types never reject the signal here. First()
                        // throws if the port has no ECU.
                        if (CanFrameBeUsed(frame, kMatrixAbstractPortRelations1.IsChildOfKMatrixECU.Children(portEntity).First(), portEntity, ShallBeSimulated: true) == false)
                        {
                            canBeSimulated = false;
                        }
                    }
                }
            }

            return canBeSimulated;
        }

        /// <summary>
        /// Checks if the frame can be simulated with the selected torneTec Node
        /// </summary>
        /// <param name="nodeId">Id of the torneTec Node</param>
        /// <param name="frameId">Id of the Frame</param>
        /// <param name="portId">Id of the Port</param>
        /// <param name="silentMode">Indicates whether execution of check is done silently</param>
        /// <returns>true if the frame can be simulated, otherwise false</returns>
        internal bool CanFrameBeSimulated(string nodeId, string frameId, string portId, bool silentMode)
        {
            IKMatrixFrameRelations kMatrixFrameRelations = this.kMatrixData.Entities.Frame.Relations;
            IKMatrixFrameData kMatrixFrameData = this.kMatrixData.Entities.Frame.Data;
            IKMatrixAbstractPortRelations kMatrixAbstractPortRelations = this.kMatrixData.Entities.AbstractPort.Relations;
            IBusCfgChannelData busCfgChannelData = this.busCfgData.Entities.Channel.Data;
            bool canBeSimulated = true;

            if (!this.busCfgData.Entities.ECU.ContainsEntity(nodeId))
            {
                throw new EntityDoesNotExistException(nodeId);
            }

            if (!this.kMatrixData.Entities.Frame.ContainsEntity(frameId))
            {
                throw new EntityDoesNotExistException(frameId);
            }

            if (!this.kMatrixData.Entities.AbstractPort.ContainsEntity(portId))
            {
                throw new EntityDoesNotExistException(portId);
            }

            IObjectBase frameEntity = this.kMatrixData.Entities.Frame.GetEntity(frameId);
            IObjectBase portEntity = this.kMatrixData.Entities.AbstractPort.GetEntity(portId);
            IObjectBase nodeEntity = this.busCfgData.Entities.ECU.GetEntity(nodeId);

            // The port may be either the frame's in-port or its out-port. Any other port rejects
            // the frame.
            if (!(kMatrixFrameRelations.IsChildOfKMatrixInPort.Children(frameEntity).Contains(portEntity) || kMatrixFrameRelations.IsChildOfKMatrixOutPort.Children(frameEntity).Contains(portEntity)))
            {
                canBeSimulated = false;
            }
            else if (kMatrixFrameRelations.IsParentOfKMatrixSignalInstance.Children(frameEntity).Any() == true)
            {
                // Frames with signal instances are refused here; their signals are simulated one
                // by one through CanSignalBeSimulated.
                canBeSimulated = false;
            }
            else
            {
                // The frame id takes the same channel-name suffix as signal ids when there is more
                // than one BusCfg channel.
                string newFrameId = frameId;
                // check signal existence in the torneTec node configuration
                // In case of multiple channel the signal Id is appended with channel Id for uniqueness
                if (this.busCfgData.Entities.Channel.TopNodes.Count() > 1)
                {
                    IObjectBase kMatrixChannel = kMatrixAbstractPortRelations.IsChildOfKMatrixChannel.Children(portEntity).First();
                    IObjectBase busCfgChannel = this.busCfgData.Entities.Channel.GetEntity(this.IdAccessor.GetValue(kMatrixChannel));

                    StringBuilder idValue = new StringBuilder();
                    idValue.Append(newFrameId);
                    idValue.Append(busCfgChannelData.FlexRayChannelName.GetValue(busCfgChannel).ToString());
                    newFrameId = idValue.ToString();
                }

                if (this.busCfgData.Entities.Frame.ContainsEntity(newFrameId))
                {
                    // The frame is refused only if both the suffixed frame and the port already
                    // exist in the node. true marks the simulation case.
                    if (FrameAndPortAlreadyExistIndSPACENode(newFrameId, portId, true))
                    {
                        // If the correpsonding frame and Port is already present in torneTec node configuration, do not accept the frame.
                        canBeSimulated = false;
                    }
                }

                if (canBeSimulated)
                {
                    if (kMatrixFrameData.FrameContentType.GetValue(frameEntity).Value == EFrameContentType.Signals || kMatrixFrameData.FrameContentType.GetValue(frameEntity).Value == EFrameContentType.DualPort)
                    {
                        // The port's first KMatrix ECU is used as the owner; First() throws if it
                        // has none.
                        if (CanFrameBeUsed(frameEntity, kMatrixAbstractPortRelations.IsChildOfKMatrixECU.Children(portEntity).First(), portEntity, ShallBeSimulated: true) == false)
                        {
                            canBeSimulated = false;
                        }
                    }
                }
            }


            return canBeSimulated;
        }

        /// <summary>
        /// Checks if the signal can be monitored with the selected torneTec Node
        /// </summary>
        /// <param name="nodeId">Id of the torneTec Node</param>
        /// <param name="signalInstanceId">Id of the signal</param>
        /// <param name="portId">Id of the port</param>
        /// <param name="silentMode">Indicates whether execution of check is done silently</param>
        /// <returns>true if the signal can be monitored, otherwise false</returns>
        internal bool CanSignalBeMonitored(string nodeId, string signalInstanceId, string portId, bool silentMode)
        {
            IKMatrixFrameData kMatrixFrameData = this.kMatrixData.Entities.Frame.Data;
            IKMatrixAbstractPortRelations kMatrixAbstractPortRelations = this.kMatrixData.Entities.AbstractPort.Relations;
            IBusCfgChannelData busCfgChannelData = this.busCfgData.Entities.Channel.Data;
            IKMatrixSignalInstanceRelations kMatrixSignalInstanceRelations = this.kMatrixData.Entities.SignalInstance.Relations;
            bool canBeMonitored = true;

            if (!this.busCfgData.Entities.ECU.ContainsEntity(nodeId))
            {
                throw new EntityDoesNotExistException(nodeId);
            }

            if (!this.kMatrixData.Entities.SignalInstance.ContainsEntity(signalInstanceId))
            {
                throw new EntityDoesNotExistException(signalInstanceId);
            }

            if (!this.kMatrixData.Entities.AbstractPort.ContainsEntity(portId))
            {
                throw new EntityDoesNotExistException(portId);
            }

            IObjectBase signalInstanceEntity = this.kMatrixData.Entities.SignalInstance.GetEntity(signalInstanceId);
            IObjectBase portEntity = this.kMatrixData.Entities.AbstractPort.GetEntity(portId);
            IObjectBase nodeEntity = this.busCfgData.Entities.ECU.GetEntity(nodeId);

            // Monitoring accepts the signal only through the out-port relation. Simulation accepts
            // any abstract port of the signal.
            if (!kMatrixSignalInstanceRelations.IsChildOfKMatrixOutPort.Children(signalInstanceEntity).Contains(portEntity))
            {
                canBeMonitored = false;
            }
            else
            {
                string newSignalId = signalInstanceId;
                // check signal existence in the torneTec node configuration
                // In case of multiple channel the signal Id is appended with channel Id for uniqueness
                if (this.busCfgData.Entities.Channel.TopNodes.Count() > 1)
                {
                    IObjectBase kMatrixChannel = kMatrixAbstractPortRelations.IsChildOfKMatrixChannel.Children(portEntity).First();
                    IObjectBase busCfgChannel = this.busCfgData.Entities.Channel.GetEntity(this.IdAccessor.GetValue(kMatrixChannel));

                    StringBuilder idValue = new StringBuilder();
                    idValue.Append(newSignalId);
                    idValue.Append(busCfgChannelData.FlexRayChannelName.GetValue(busCfgChannel).ToString());
                    newSignalId = idValue.ToString();
                }

                if (busCfgData.Entities.SignalInstance.ContainsEntity(newSignalId))
                {
                    // false selects the monitoring case, so a signal already present for
                    // simulation is judged separately from one already present for monitoring.
                    if (SignalInstanceAndPortAlreadyExistIndSPACENode(newSignalId, portId, false))
                    {
                        // If the correpsonding signal instance and Port is already present in torneTec node configuration, do not accept the signal instance.
                        canBeMonitored = false;
                    }
                }

                if (canBeMonitored)
                {
                    // First() throws if the signal instance has no frame.
                    IObjectBase frame = kMatrixSignalInstanceRelations.IsChildOfKMatrixFrame.Children(signalInstanceEntity).First();
                    if (kMatrixFrameData.FrameContentType.GetValue(frame).Value == EFrameContentType.Signals || kMatrixFrameData.FrameContentType.GetValue(frame).Value == EFrameContentType.DualPort)
                    {
                        // ShallBeSimulated false asks CanFrameBeUsed for monitoring use of the
                        // frame.
                        if (CanFrameBeUsed(frame, kMatrixAbstractPortRelations.IsChildOfKMatrixECU.Children(portEntity).First(), portEntity, ShallBeSimulated: false) == false)
                        {
                            canBeMonitored = false;
                        }
                    }
                }
            }

            return canBeMonitored;
        }

        #endregion


    }
}
