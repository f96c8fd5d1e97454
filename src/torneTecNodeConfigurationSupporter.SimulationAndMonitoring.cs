/*
 * Configures FlexRay out ports for simulation and monitoring by matching each busCfg entity with
 * its kMatrix counterpart through the relation objects of both data sets.
 * ConfigureAliveCounterProperty decides whether an out port may serve as an alive counter. It
 * weighs how many matching kMatrix signal instances share the port's channel, whether they repeat
 * in cycle, the signal's coded data type and whether the frame is used for XCP, then copies alive
 * counter settings from a sibling port that carries one of the same instances. Two counters tally
 * a node's sync and startup frames over out ports that belong to a communication task. The assign
 * and remove methods validate their ids, let the consistency checker approve or resolve the port,
 * and pass a flag to shared configuration helpers that separates simulation from monitoring.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;

using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;


using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;

using TorneTec.Hbc.Data;



namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
    {
        #region IDSpaceNodeConfigurationSupporterExtended_Implementation

        /// <summary>
        /// Configure the FlexRay Alive Counter Property of a Signal.
        /// </summary>
        /// <param name="portId"> Port Id.</param>
        public void ConfigureAliveCounterProperty(string portId)
        {
            #region Relations

            IBusCfgECURelations busCfgECURelations = busCfgData.Entities.ECU.Relations;
            IBusCfgOutPortRelations busCfgOutPortRelations = busCfgData.Entities.OutPort.Relations;
            IBusCfgOutPortData busCfgOutPortData = busCfgData.Entities.OutPort.Data;
            IBusCfgAbstractPortRelations busCfgAbstractPortRelations = busCfgData.Entities.AbstractPort.Relations;
            IBusCfgChannelData busCfgChannelData = busCfgData.Entities.Channel.Data;
            IBusCfgSignalInstanceRelations busCfgSignalInstanceRelations = busCfgData.Entities.SignalInstance.Relations;
            IBusCfgSignalRelations busCfgSignalRelations = busCfgData.Entities.Signal.Relations;

            IKMatrixECURelations kmatrixECURelations = kMatrixData.Entities.ECU.Relations;
            IKMatrixChannelData kMatrixChannelData = kMatrixData.Entities.Channel.Data;
            IKMatrixAbstractPortRelations kMatrixAbstractPortRelations = kMatrixData.Entities.AbstractPort.Relations;
            IKMatrixSignalRelations kMatrixSignalRelations = kMatrixData.Entities.Signal.Relations;
            IKMatrixSignalInstanceData kmatrixSignalInstanceData = kMatrixData.Entities.SignalInstance.Data;
            IKMatrixCodingData kMatrixCodingData = kMatrixData.Entities.Coding.Data;
            IKMatrixSignalInstanceRelations kMatrixSignalInstanceRelations = kMatrixData.Entities.SignalInstance.Relations;
            #endregion

            // result ends up saying whether the port may be used as an alive counter. check is
            // true only when more than one matching kMatrix signal instance was found and all of
            // them are repeated in cycle, and it gates copying settings from sibling ports.
            bool result = false;
            bool check = false;
            // Collects the kMatrix signal instances of the port's signal that sit on out ports of
            // the same ECU with the same FlexRay channel name.
            IList<TorneTec.Hbc.Data.IObjectBase> kMatrixSignalInstanceobjectBase = new List<IObjectBase>();

            // The id must name an existing abstract port; otherwise EntityDoesNotExistException is
            // raised before any lookup.
            if (!busCfgData.Entities.AbstractPort.ContainsEntity(portId))
            {
                throw new EntityDoesNotExistException(portId);
            }

            IObjectBase abstractPortObjectBase = busCfgData.Entities.AbstractPort.GetEntity(portId);
            // The channel name is read from the port's first parent channel. First throws
            // InvalidOperationException if the port has no channel, so such a port fails here even
            // when it is not an out port.
            string portFlexRayChannelName = busCfgChannelData.FlexRayChannelName.GetValue(busCfgAbstractPortRelations.IsChildOfBusCfgChannel.Children(abstractPortObjectBase).First()).ToString();

            // Only out ports with at least one signal instance are evaluated; for any other port
            // result and check stay false and the method changes nothing.
            if (busCfgData.Entities.OutPort.CanHandleEntity(abstractPortObjectBase) && busCfgAbstractPortRelations.IsParentOfBusCfgSignalInstance.Children(abstractPortObjectBase).Any())
            {
                // Only the first signal instance of the port is considered; from it the chain goes
                // to its busCfg signal and then through ECUSignalRef to the kMatrix signal.
                IObjectBase busCfgsignalInstanceObjectBase = busCfgAbstractPortRelations.IsParentOfBusCfgSignalInstance.Children(abstractPortObjectBase).First();
                IObjectBase busCfgSignalObjectBase = busCfgSignalInstanceRelations.IsChildOfBusCfgSignal.Children(busCfgsignalInstanceObjectBase).First();
                IObjectBase kMatrixSignalObjectBase = busCfgSignalRelations.ECUSignalRef.Children(busCfgSignalObjectBase).First();

                // The kMatrix ECU is reached through the port's ECURef, and every kMatrix out port
                // of that ECU is scanned.
                IObjectBase kMatrixECUObjectBase = busCfgAbstractPortRelations.ECURef.Children(abstractPortObjectBase).First();
                foreach (IObjectBase kMatrixPort in kmatrixECURelations.IsParentOfKMatrixOutPort.Children(kMatrixECUObjectBase))
                {
                    //Check Port name
                    string gDFlexRayChannelName = kMatrixChannelData.FlexRayChannelName.GetValue(kMatrixAbstractPortRelations.IsChildOfKMatrixChannel.Children(kMatrixPort).First()).ToString();
                    // Channels from the two data sets are compared by their FlexRay channel name
                    // strings, not by object identity.
                    if (portFlexRayChannelName.Equals(gDFlexRayChannelName)) // if in the same flexray port as the generic port
                    {
                        foreach (IObjectBase kmatrixSignalInstance in kMatrixAbstractPortRelations.IsParentOfKMatrixSignalInstance.Children(kMatrixPort))
                        {
                            // A kMatrix port's signal instance is kept only if it belongs to the
                            // same kMatrix signal; for example, a signal sent on two ports of the
                            // channel yields two entries.
                            if (kMatrixSignalRelations.IsParentOfKMatrixSignalInstance.Children(kMatrixSignalObjectBase).Contains(kmatrixSignalInstance))
                            {
                                kMatrixSignalInstanceobjectBase.Add(kmatrixSignalInstance);
                            }
                        }
                    }
                }
                //Check if he have configure too much signalInstance
                if (kMatrixSignalInstanceobjectBase.Count > 1)
                {
                    // With several instances, the port qualifies only if every instance is
                    // repeated in cycle. The first one that is not clears both result and check
                    // and stops the scan; for three instances where the second is not repeated,
                    // result and check end false.
                    result = true;
                    check = true;
                    //check if all signalInstance are repeated in cycle
                    foreach (IObjectBase kMatrixSignalInstance in kMatrixSignalInstanceobjectBase)
                    {
                        if (kmatrixSignalInstanceData.InCycleRepeated.GetValue(kMatrixSignalInstance) == false)
                        {
                            result = false;
                            check = false;
                            break;
                        }
                    }
                }
                else
                {
                    // Zero or one instance always passes this step, but check stays false, so
                    // settings are never copied from another port in that case.
                    result = true;
                }
                if (result)
                {
                    // The second test uses the first coding of the kMatrix signal. result is reset
                    // so that it becomes true only if both the data type test and the frame test
                    // pass.
                    IObjectBase kMatrixCodingObjectBase = kMatrixSignalRelations.IsParentOfKMatrixCoding.Children(kMatrixSignalObjectBase).First();

                    result = false;
                    EDataTypes gsCDataType = kMatrixCodingData.CodedDataType.GetValue(kMatrixCodingObjectBase).Value;
                    // Coded data types Int32, UInt32, Int16, UInt16, Single, Double and Binary
                    // exclude the port; any other type goes on to the frame test.
                    if (gsCDataType != EDataTypes.ETypeInt32 && gsCDataType != EDataTypes.ETypeUInt32 &&
                        gsCDataType != EDataTypes.ETypeInt16 && gsCDataType != EDataTypes.ETypeUInt16 &&
                        gsCDataType != EDataTypes.ETypeSingle && gsCDataType != EDataTypes.ETypeDouble &&
                        gsCDataType != EDataTypes.ETypeBinary)
                    {
                        // The frame is taken from the kMatrix signal's first signal instance,
                        // which is not filtered by channel and may differ from the instances
                        // collected above; if that frame is used for XCP the port is excluded.
                        IObjectBase gekSignalInstanceObjectBase = kMatrixSignalRelations.IsParentOfKMatrixSignalInstance.Children(kMatrixSignalObjectBase).First();
                        IObjectBase kMatrixFrameObjectBase = kMatrixSignalInstanceRelations.IsChildOfKMatrixFrame.Children(gekSignalInstanceObjectBase).First();
                        if (!IsFrameUsedForXCP(kMatrixFrameObjectBase))
                        {
                            result = true;
                        }
                    }
                }
                if (result)
                {
                    // Both branches clear IsUsedAsAliveCounter and call AliveCounterInitialValue
                    // with false. They differ only in whether the property is settable, which
                    // carries the outcome of the tests above.
                    busCfgOutPortData.IsUsedAsAliveCounter.SetSettable(abstractPortObjectBase, true);
                    busCfgOutPortData.IsUsedAsAliveCounter.SetValue(abstractPortObjectBase, false);
                    AliveCounterInitialValue(abstractPortObjectBase, false);
                }
                else
                {
                    busCfgOutPortData.IsUsedAsAliveCounter.SetSettable(abstractPortObjectBase, false);
                    busCfgOutPortData.IsUsedAsAliveCounter.SetValue(abstractPortObjectBase, false);
                    AliveCounterInitialValue(abstractPortObjectBase, false);
                }
            }
            // Copying runs only when several repeated instances were found and the data type and
            // frame tests also passed.
            if (check)
            {
                if (result)
                {
                    // The busCfg ECU that owns the port is walked, covering every out port of that
                    // ECU, this port included.
                    IObjectBase kMatrixECUObjectBase2 = busCfgAbstractPortRelations.IsChildOfBusCfgECU.Children(abstractPortObjectBase).First();
                    foreach (IObjectBase busCfgPort in busCfgECURelations.IsParentOfBusCfgOutPort.Children(kMatrixECUObjectBase2))
                    {
                        foreach (IObjectBase busCfgSignalInstance in busCfgAbstractPortRelations.IsParentOfBusCfgSignalInstance.Children(busCfgPort))
                        {
                            // A sibling signal instance matches when its first
                            // ECUSignalInstanceRef is one of the collected kMatrix instances. The
                            // port's own first signal instance is excluded so the port does not
                            // copy from itself.
                            if (kMatrixSignalInstanceobjectBase.Contains(busCfgSignalInstanceRelations.ECUSignalInstanceRef.Children(busCfgSignalInstance).First()) && !busCfgSignalInstance.Equals(busCfgAbstractPortRelations.IsParentOfBusCfgSignalInstance.Children(abstractPortObjectBase).First()))
                            {
                                // The sibling's alive counter flag, settable states, and start,
                                // stop and increment values are copied onto this port. With
                                // several matching siblings each copy overwrites the previous one,
                                // so the last match in enumeration order wins.
                                busCfgOutPortData.IsUsedAsAliveCounter.SetSettable(abstractPortObjectBase, busCfgOutPortData.IsUsedAsAliveCounter.IsSettable(busCfgPort));
                                busCfgOutPortData.IsUsedAsAliveCounter.SetValue(abstractPortObjectBase, busCfgOutPortData.IsUsedAsAliveCounter.GetValue(busCfgPort));
                                // SetAliveCounterProperty runs before start, stop and increment
                                // are copied, so those properties end with the sibling's settable
                                // state and values.
                                SetAliveCounterProperty(busCfgOutPortData.Id.GetValue(abstractPortObjectBase), true);
                                busCfgOutPortData.AliveCounterStart.SetSettable(abstractPortObjectBase, busCfgOutPortData.AliveCounterStart.IsSettable(busCfgPort));
                                busCfgOutPortData.AliveCounterStop.SetSettable(abstractPortObjectBase, busCfgOutPortData.AliveCounterStop.IsSettable(busCfgPort));
                                busCfgOutPortData.AliveCounterIncrement.SetSettable(abstractPortObjectBase, busCfgOutPortData.AliveCounterIncrement.IsSettable(busCfgPort));
                                busCfgOutPortData.AliveCounterStart.SetValue(abstractPortObjectBase, busCfgOutPortData.AliveCounterStart.GetValue(busCfgPort));
                                busCfgOutPortData.AliveCounterStop.SetValue(abstractPortObjectBase, busCfgOutPortData.AliveCounterStop.GetValue(busCfgPort));
                                busCfgOutPortData.AliveCounterIncrement.SetValue(abstractPortObjectBase, busCfgOutPortData.AliveCounterIncrement.GetValue(busCfgPort));
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region IInternalNodeConfigurationSupporter_Implementation

        /// <summary>
        /// Counts frames whose FlexRay key slot type is e_Sync across the ECU's out ports, skipping
        /// ports with no parent communication task. Example: one task-bound port with frames
        /// e_Sync, e_Startup and e_Sync, plus an unbound port with one e_Sync frame, returns 2.
        /// </summary>
        internal uint GetNumberOfSyncFrames(string nodeId, bool silentMode)
        {
            uint numberOfSyncFrames = 0;
            // An unknown node id raises EntityDoesNotExistException; an existing node with no out
            // ports returns 0.
            if (!busCfgData.Entities.ECU.ContainsEntity(nodeId))
            {
                throw new EntityDoesNotExistException(nodeId);
            }
            IObjectBase busCfgECUObjectBase = busCfgData.Entities.ECU.GetEntity(nodeId);

            IBusCfgECURelations busCfgECURelations = busCfgData.Entities.ECU.Relations;
            IBusCfgOutPortRelations busCfgOutPortRelations = busCfgData.Entities.OutPort.Relations;
            IBusCfgFrameData busCfgFrameData = busCfgData.Entities.Frame.Data;

            foreach (IObjectBase busCfgOutPortObjectBase in busCfgECURelations.IsParentOfBusCfgOutPort.Children(busCfgECUObjectBase))
            {
                if (busCfgOutPortRelations.IsChildOfBusCfgCommunicationTask.Children(busCfgOutPortObjectBase).Any())
                {
                    foreach (IObjectBase busCfgFrameObjectBase in busCfgOutPortRelations.IsParentOfBusCfgFrame.Children(busCfgOutPortObjectBase))
                    {
                        // Only the exact value e_Sync is counted, so a frame of type e_Startup is
                        // counted by GetNumberOfStartUpSyncFrames and not here.
                        if (busCfgFrameData.FlexRayKeyFrameType.GetValue(busCfgFrameObjectBase).Value == EFlexRayKeySlotType.e_Sync)
                        {
                            numberOfSyncFrames += 1;
                        }
                    }
                }
            }

            return numberOfSyncFrames;
        }

        /// <summary>
        /// Walks the same ports as GetNumberOfSyncFrames but counts frames of key slot type
        /// e_Startup. Since each frame yields one key slot type value, no frame lands in both
        /// counts.
        /// </summary>
        internal uint GetNumberOfStartUpSyncFrames(string nodeId, bool silentMode)
        {
            uint numberOfSyncFrames = 0;
            if (!busCfgData.Entities.ECU.ContainsEntity(nodeId))
            {
                throw new EntityDoesNotExistException(nodeId);
            }

            IObjectBase busCfgECUObjectBase = busCfgData.Entities.ECU.GetEntity(nodeId);

            IBusCfgECURelations busCfgECURelations = busCfgData.Entities.ECU.Relations;
            IBusCfgOutPortRelations busCfgOutPortRelations = busCfgData.Entities.OutPort.Relations;
            IBusCfgFrameData busCfgFrameData = busCfgData.Entities.Frame.Data;

            foreach (IObjectBase busCfgOutPortObjectBase in busCfgECURelations.IsParentOfBusCfgOutPort.Children(busCfgECUObjectBase))
            {
                if (busCfgOutPortRelations.IsChildOfBusCfgCommunicationTask.Children(busCfgOutPortObjectBase).Any())
                {
                    foreach (IObjectBase busCfgFrameObjectBase in busCfgOutPortRelations.IsParentOfBusCfgFrame.Children(busCfgOutPortObjectBase))
                    {
                        if (busCfgFrameData.FlexRayKeyFrameType.GetValue(busCfgFrameObjectBase).Value == EFlexRayKeySlotType.e_Startup)
                        {
                            numberOfSyncFrames += 1;
                        }
                    }
                }
            }

            return numberOfSyncFrames;
        }

        /// <summary>
        /// Asks the consistency checker whether the signal instance can be simulated on the port.
        /// If so, it assigns the instance through AssignSignalInstanceToConfiguration with true;
        /// the monitoring path passes false.
        /// </summary>
        internal void AssignSignalToSimulation(string nodeId,
                                               string signalInstanceId,
                                               string portId,
                                               bool silentMode)
        {
            // The catch rethrows with a bare throw, so both the ArgumentException and any
            // exception from the checker reach the caller with their original stack trace.
            try
            {
                if (!(m_torneTecNodeConsistencyChecker.CanSignalBeSimulated(nodeId, signalInstanceId, portId, silentMode)))
                {
                    // Calling ToString with formatProvider on a string returns the same text.
                    throw new ArgumentException("Incorrect signal".ToString(formatProvider));
                }
            }
            catch
            {
                throw;
            }

            // Reached only when the checker returned true.
            AssignSignalInstanceToConfiguration(nodeId, signalInstanceId, portId, true);
        }

        /// <summary>
        /// Frame counterpart of AssignSignalToSimulation: CanFrameBeSimulated must accept the frame
        /// for the port before AssignFrameToConfiguration is called with true.
        /// </summary>
        internal void AssignFrameToSimulation(string nodeId,
                                              string frameId,
                                              string portId,
                                              bool silentMode)
        {
            try
            {
                if (!(m_torneTecNodeConsistencyChecker.CanFrameBeSimulated(nodeId, frameId, portId, silentMode)))
                {
                    throw new ArgumentException("Incorrect frame");
                }
            }
            catch
            {
                throw;
            }

            AssignFrameToConfiguration(nodeId, frameId, portId, true);
        }

        /// <summary>
        /// Monitoring counterpart for signals: CanSignalBeMonitored gates the call, and the shared
        /// helper receives false instead of true.
        /// </summary>
        internal void AssignSignalToMonitoring(string nodeId,
                                               string signalInstanceId,
                                               string portId,
                                               bool silentMode)
        {
            try
            {
                if (!(m_torneTecNodeConsistencyChecker.CanSignalBeMonitored(nodeId, signalInstanceId, portId, silentMode)))
                {
                    throw new ArgumentException("Incorrect signal");
                }
            }
            catch
            {
                throw;
            }

            AssignSignalInstanceToConfiguration(nodeId, signalInstanceId, portId, false);
        }

        /// <summary>
        /// Monitoring counterpart for frames: CanFrameBeMonitored gates the call, and
        /// AssignFrameToConfiguration receives false.
        /// </summary>
        internal void AssignFrameToMonitoring(string nodeId,
                                              string frameId,
                                              string portId,
                                              bool silentMode)
        {
            try
            {
                if (!(m_torneTecNodeConsistencyChecker.CanFrameBeMonitored(nodeId, frameId, portId, silentMode)))
                {
                    throw new ArgumentException("Incorrect frame");
                }
            }
            catch
            {
                throw;
            }

            AssignFrameToConfiguration(nodeId, frameId, portId, false);
        }

        internal void RemoveSignalFromSimulation(string nodeId,
                                                 string signalInstanceId,
                                                 string portId,
                                                 bool silentMode
                                                 )
        {
            // Forwards to the five-argument overload, passing false as the extra argument.
            RemoveSignalFromSimulation(nodeId, signalInstanceId, portId, silentMode, false);
        }

        /// <summary>
        /// Node and frame must exist in busCfg data, while the port id must exist in kMatrix data.
        /// The busCfg port is resolved with DetermineHILPort for the simulation side, and the frame
        /// is removed only if that port is simulated.
        /// </summary>
        internal void RemoveFrameFromSimulation(string nodeId,
                                                string frameId,
                                                string portId,
                                                bool silentMode)
        {
            if (!busCfgData.Entities.ECU.ContainsEntity(nodeId))
            {
                throw new EntityDoesNotExistException(nodeId);
            }
            if (!busCfgData.Entities.Frame.ContainsEntity(frameId))
            {
                throw new EntityDoesNotExistException(frameId);
            }

            if (!kMatrixData.Entities.AbstractPort.ContainsEntity(portId))
            {
                throw new EntityDoesNotExistException(portId);
            }

            IObjectBase busCfgFrameObjectBase = busCfgData.Entities.Frame.GetEntity(frameId);
            // The busCfg port is derived from the frame and the kMatrix port id. true selects the
            // simulation side; RemoveFrameFromMonitoring passes false.
            IObjectBase busCfgPortObjectBase = m_torneTecNodeConsistencyChecker.DetermineHILPort(busCfgFrameObjectBase,
                                                                                                portId,
                                                                                                true);
            // When no matching port is found, ArgumentException is raised with the port id as its
            // message.
            if (busCfgPortObjectBase == null)
            {
                throw new ArgumentException(portId);
            }

            IBusCfgAbstractPortData busCfgAbstractPortData = busCfgData.Entities.AbstractPort.Data;

            // A resolved port that is not flagged simulated is rejected, so this method never
            // removes a frame from a port that is not simulated.
            bool simulated = busCfgAbstractPortData.IsSimulated.GetValue(busCfgPortObjectBase).Value;

            if (!simulated)
            {
                throw new ArgumentException("Incorrect frame".ToString(formatProvider));
            }

            // RemoveFrameFromConfiguration receives the resolved objects rather than the ids.
            RemoveFrameFromConfiguration(busCfgFrameObjectBase, busCfgPortObjectBase);
        }

        internal void RemoveSignalFromMonitoring(string nodeId,
                                                 string signalInstanceId,
                                                 string portId,
                                                 bool silentMode)
        {
            // Forwards to the five-argument overload with false as the extra argument, like
            // RemoveSignalFromSimulation.
            RemoveSignalFromMonitoring(nodeId, signalInstanceId, portId, silentMode, false);
        }

        /// <summary>
        /// Mirrors RemoveFrameFromSimulation: it runs the same three existence checks and calls
        /// DetermineHILPort with false, and the resolved port must be flagged monitored.
        /// </summary>
        internal void RemoveFrameFromMonitoring(string nodeId,
                                                string frameId,
                                                string portId,
                                                bool silentMode)
        {
            if (!busCfgData.Entities.ECU.ContainsEntity(nodeId))
            {
                throw new EntityDoesNotExistException(nodeId);
            }
            if (!busCfgData.Entities.Frame.ContainsEntity(frameId))
            {
                throw new EntityDoesNotExistException(frameId);
            }

            if (!kMatrixData.Entities.AbstractPort.ContainsEntity(portId))
            {
                throw new EntityDoesNotExistException(portId);
            }

            IObjectBase busCfgFrameObjectBase = busCfgData.Entities.Frame.GetEntity(frameId);
            IObjectBase busCfgPortObjectBase = m_torneTecNodeConsistencyChecker.DetermineHILPort(busCfgFrameObjectBase,
                                                                                                portId,
                                                                                                false);
            if (busCfgPortObjectBase == null)
            {
                throw new ArgumentException(portId);
            }

            IBusCfgAbstractPortData busCfgAbstractPortData = busCfgData.Entities.AbstractPort.Data;

            // A port not flagged monitored is rejected with ArgumentException before anything is
            // removed.
            bool monitored = busCfgAbstractPortData.IsMonitored.GetValue(busCfgPortObjectBase).Value;

            if (!monitored)
            {
                throw new ArgumentException("Incorrect frame".ToString(formatProvider));
            }

            RemoveFrameFromConfiguration(busCfgFrameObjectBase, busCfgPortObjectBase);
        }

        #endregion
    }
}
