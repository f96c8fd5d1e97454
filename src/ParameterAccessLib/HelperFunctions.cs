/*
 * Answers questions about a FlexRay bus configuration for a ParameterAccess owner, and copies
 * parameter values from one HIL port, frame or LPDU to related ones. It does so by walking
 * parent/child relations in the bus configuration and the KMatrix data. Every read and write goes
 * through the owner. The Propagate* methods first gather related elements (same signal, same
 * frame, same slot or same ECU port ID) and then write the value to each one other than the
 * source. The alive-counter checks combine one new value with the two values already stored on the
 * port and reject ranges that don't fit. Lookups that yield results run lazily and are evaluated
 * against the configuration as it is at enumeration time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Properties;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using TorneTec.Hbc.Data;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager.ParameterAccessLib
{
    internal class HelperFunctions
    {
        /// <summary>
        /// Source of both data models; the two properties below fetch from it again on every access
        /// instead of caching.
        /// </summary>
        private IFlexRayConfigurationManager flexRayConfigManager;

        private IBusCfgData busCfgData { get { return this.flexRayConfigManager.GetBusCfgData(); } }

        private IKMatrixData kMatrixData { get { return this.flexRayConfigManager.GetKMatrixData(); } }

        /// <summary>
        /// Reassigned on every GetPortsByRule call from the owner's configuration manager.
        /// </summary>
        private IDataAccessor<string> IdAccessor;

        public HelperFunctions(ParameterAccess owner, IFlexRayConfigurationManager flexRayConfigManager)
        {
            this.flexRayConfigManager = flexRayConfigManager;
            this.Owner = owner;
        }

        private ParameterAccess Owner { get; set; }

        /// <summary>
        /// Reads the port's current boolean value and looks for any rule-related port whose value
        /// differs. If one exists, the port itself is flipped to the opposite value, so it ends up
        /// matching the others. Example: the port holds true and a related port holds false, so the
        /// port is set to false. If every related port already agrees, nothing is written.
        /// </summary>
        public void SynchronizeWithOtherPorts(IObjectBase port, IObjectBase hilSignalInstance, dynamic parameter)
        {
            bool curVal = Owner.GetParameter(port, parameter);
            // The query is deferred, so it runs only when Any() evaluates it, and it stops at the
            // first mismatch.
            IEnumerable<IObjectBase> ports = GetPortsByRule(port, hilSignalInstance, false).Where(x => Owner.GetParameter(x, parameter) != curVal);
            if (ports.Any())
            {
                Owner.SetParameter(port, parameter, !curVal);
            }
        }

        /// <summary>
        /// Lazily yields the HIL ports under hilFrame that have both the given ECU port ID and the
        /// given monitoring flag. It throws if ecuPortId is null, or if a child port's IsMonitored
        /// value is unset, because .Value is read without a check.
        /// </summary>
        public IEnumerable<IObjectBase> GetAllHilPortsOfFrame(bool isMonitoring, string ecuPortId, IObjectBase hilFrame)
        {
            IBusCfgFrameRelations busCfgFrameRelations = this.busCfgData.Entities.Frame.Relations;
            IDataAccessor<string> ECUPortIdPropertyAccessor = this.busCfgData.Entities.AbstractPort.Data.ECUPortId;
            IDataAccessor<Nullable<bool>> IsMonitoredPropertyAccessor = this.busCfgData.Entities.AbstractPort.Data.IsMonitored;
            foreach (IObjectBase currentHilPort in busCfgFrameRelations.IsChildOfBusCfgAbstractPort.Children(hilFrame))
            {
                if (ecuPortId.Equals(ECUPortIdPropertyAccessor.GetValue(currentHilPort)))
                {
                    if (isMonitoring == IsMonitoredPropertyAccessor.GetValue(currentHilPort).Value)
                    {
                        yield return currentHilPort;
                    }
                }
            }

            yield break;
        }

        /// <summary>
        /// Filters the frames reachable through hilPort's ECU down to those whose KMatrix frame has
        /// the given slot ID. Evaluation is lazy, but GetAllHilFrames builds its whole list when
        /// enumeration starts.
        /// </summary>
        public IEnumerable<IObjectBase> GetAllHilFramesWithSlotId(IObjectBase hilPort, int slotId)
        {
            foreach (IObjectBase hilFrame in GetAllHilFrames(hilPort))
            {
                if (IsFrameInSlot(slotId, hilFrame))
                {
                    yield return hilFrame;
                }
            }

            yield break;
        }

        /// <summary>
        /// Returns false when the element (a signal instance, frame or LPDU) has an in-port parent,
        /// and true otherwise. An element with no port at all therefore counts as sending. Any
        /// other entity type throws ArgumentException.
        /// </summary>
        public static bool IsSending(IFlexRayConfigurationManager configManager, IObjectBase element)
        {
            bool returnValue = true;
            if (configManager.GetBusCfgData().Entities.SignalInstance.CanHandleEntity(element))
            {
                IBusCfgSignalInstanceRelations instanceRelations = configManager.GetBusCfgData().Entities.SignalInstance.Relations;
                if (instanceRelations.IsChildOfBusCfgInPort.Children(element).Any())
                {
                    returnValue = false;
                }
            }
            else if (configManager.GetBusCfgData().Entities.Frame.CanHandleEntity(element))
            {
                IBusCfgFrameRelations frameRelations = configManager.GetBusCfgData().Entities.Frame.Relations;
                if (frameRelations.IsChildOfBusCfgInPort.Children(element).Any())
                {
                    returnValue = false;
                }
            }
            else if (configManager.GetBusCfgData().Entities.LPDU.CanHandleEntity(element))
            {
                IBusCfgLPDURelations lpduRelations = configManager.GetBusCfgData().Entities.LPDU.Relations;
                if (lpduRelations.IsChildOfBusCfgInPort.Children(element).Any())
                {
                    returnValue = false;
                }
            }
            else
            {
                throw new ArgumentException("The given element type is not supported.");
            }

            return returnValue;
        }

        /// <summary>
        /// Accepts a range only if start &lt;= stop, step &gt;= 0 and step fits in the span.
        /// Example: start 0, stop 15, step 1 passes; start 10, stop 5 fails the first check; start
        /// 0, stop 15, step 20 fails the third. A zero step always passes the last two checks once
        /// the order check holds.
        /// </summary>
        private static void CheckAliveCounterValues(decimal start, decimal stop, decimal step)
        {
            if (stop < start)
            {
                throw new ArgumentOutOfRangeException(null, Resources.AliveCounterStartStopError);
            }

            if (step < 0)
            {
                throw new ArgumentOutOfRangeException(null, Resources.NegativeAliveCounterStepError);
            }

            if (stop - start < step)
            {
                throw new ArgumentOutOfRangeException(null, Resources.AliveCounterStepError);
            }
        }

        /// <summary>
        /// The three getters read the values currently stored on the out-port. CheckAliveCounter*
        /// pass them through Convert.ToDecimal, which turns a null object into 0.
        /// </summary>
        private object GetAliveCounterStopValue(IObjectBase hilPort)
        {
            IDataAccessor<object> stopValue = this.busCfgData.Entities.OutPort.Data.AliveCounterStop;
            return Owner.GetParameter<object>(hilPort, stopValue);
        }

        private object GetAliveCounterStartValue(IObjectBase hilPort)
        {
            IDataAccessor<object> startValue = this.busCfgData.Entities.OutPort.Data.AliveCounterStart;
            return Owner.GetParameter<object>(hilPort, startValue);
        }

        private object GetAliveCounterStepValue(IObjectBase hilPort)
        {
            IDataAccessor<object> stepValue = this.busCfgData.Entities.OutPort.Data.AliveCounterIncrement;
            return Owner.GetParameter<object>(hilPort, stepValue);
        }

        /// <summary>
        /// Resolves the HIL frame to its KMatrix frame through the first ECUFrameRef child and
        /// tests whether its content type is NM. It throws if there is no such child or the content
        /// type is unset.
        /// </summary>
        private bool IsNM(IObjectBase hilFrame)
        {
            IBusCfgFrameRelations frameRelations = this.busCfgData.Entities.Frame.Relations;
            IObjectBase frame = frameRelations.ECUFrameRef.Children(hilFrame).First();
            IDataAccessor<Nullable<EFrameContentType>> frameContentTypeAccessor = this.kMatrixData.Entities.Frame.Data.FrameContentType;
            return frameContentTypeAccessor.GetValue(frame).Value == EFrameContentType.NM;
        }

        /// <summary>
        /// Appends to frames each HIL frame under the ECU's out-ports (when sending) or in-ports,
        /// skipping frames that are already in the list. Because the check uses List.Contains, a
        /// frame shared by several ports appears only once.
        /// </summary>
        private void InsertAllHilFramesConnectedWithEcuAndPorts(IList<IObjectBase> frames, IObjectBase torneTecNode, bool sending)
        {
            IList<IObjectBase> hilPorts;
            IBusCfgECURelations ecuRelations = this.busCfgData.Entities.ECU.Relations;
            IBusCfgAbstractPortRelations abstractPortRelations = this.busCfgData.Entities.AbstractPort.Relations;
            hilPorts = sending ?
                ecuRelations.IsParentOfBusCfgOutPort.Children(torneTecNode).ToList() :
                ecuRelations.IsParentOfBusCfgInPort.Children(torneTecNode).ToList();

            foreach (IObjectBase hilPort in hilPorts)
            {
                foreach (IObjectBase hilFrame in abstractPortRelations.IsParentOfBusCfgFrame.Children(hilPort))
                {
                    if (!frames.Contains(hilFrame))
                    {
                        frames.Add(hilFrame);
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the frames of every port on hilPort's ECU: frames from in-ports first, then new
        /// frames from out-ports. A port with no ECU parent yields an empty list.
        /// </summary>
        private IList<IObjectBase> GetAllHilFrames(IObjectBase hilPort)
        {
            IBusCfgAbstractPortRelations abstractPortRelations = this.busCfgData.Entities.AbstractPort.Relations;
            if (abstractPortRelations.IsChildOfBusCfgECU.Children(hilPort).Any())
            {
                IObjectBase ecu = abstractPortRelations.IsChildOfBusCfgECU.Children(hilPort).First();
                IList<IObjectBase> frames = new List<IObjectBase>();
                this.InsertAllHilFramesConnectedWithEcuAndPorts(frames, ecu, false);
                this.InsertAllHilFramesConnectedWithEcuAndPorts(frames, ecu, true);
                return frames;
            }

            return new List<IObjectBase>();
        }

        private bool IsFrameInSlot(int slotId, IObjectBase hilFrame)
        {
            IBusCfgFrameRelations frameRelations = this.busCfgData.Entities.Frame.Relations;
            // Slot IDs live on the KMatrix frame, not on the HIL frame, so the frame is resolved
            // through ECUFrameRef first.
            IObjectBase frameOnTorneTecNode = frameRelations.ECUFrameRef.Children(hilFrame).First();
            IDataAccessor<Nullable<int>> slotIdAccessor = this.kMatrixData.Entities.Frame.Data.SlotId;
            // A null slot ID never equals the int, so frames with no slot are excluded.
            return slotId == Owner.GetParameter<Nullable<int>>(frameOnTorneTecNode, slotIdAccessor);
        }

        /// <summary>
        /// Follows the HIL signal instance to its KMatrix instance and returns the ECU that owns
        /// that instance's first KMatrix out-port. It returns null when the instance has no
        /// out-port parent.
        /// </summary>
        private IObjectBase GetSendingEcu(IObjectBase hilSignalInstance)
        {
            IObjectBase ecu = null;
            IBusCfgSignalInstanceRelations hilInstanceRelations = this.busCfgData.Entities.SignalInstance.Relations;
            IKMatrixSignalInstanceRelations kmatrixInstanceRelations = this.kMatrixData.Entities.SignalInstance.Relations;
            IKMatrixOutPortRelations kmatrixPortRelations = this.kMatrixData.Entities.OutPort.Relations;
            IObjectBase kmatrixInstance = hilInstanceRelations.ECUSignalInstanceRef.Children(hilSignalInstance).First();
            var sendingPorts = kmatrixInstanceRelations.IsChildOfKMatrixOutPort.Children(kmatrixInstance);
            if (sendingPorts.Any())
            {
                ecu = kmatrixPortRelations.IsChildOfKMatrixECU.Children(sendingPorts.First()).First();
            }

            return ecu;
        }

        /// <summary>
        /// Finds the ports that should share a parameter with port. This happens only when the
        /// port's ID is known to the Element entity; otherwise the result is an empty list. The
        /// result is a deferred query that is re-evaluated on each enumeration.
        /// </summary>
        private IEnumerable<IObjectBase> GetPortsByRule(IObjectBase port, IObjectBase hilSignalInstance, bool considerNM)
        {
            IdAccessor = this.Owner.ConfigurationManager.GetBusCfgData().Entities.Element.Data.Id;
            IBusCfgSignalInstanceRelations instanceRelations = this.busCfgData.Entities.SignalInstance.Relations;
            IBusCfgSignalRelations signalRelations = this.busCfgData.Entities.Signal.Relations;
            if (((IAbstractBusEntity)this.Owner.ConfigurationManager.GetBusCfgData().Entities.Element)
                .ContainsEntity(IdAccessor.GetValue(port)))
            {
                IBusCfgAbstractPortRelations relations = this.busCfgData.Entities.AbstractPort.Relations;
                IObjectBase frame = relations.IsParentOfBusCfgFrame.Children(port).First();
                bool isNM = this.IsNM(frame);
                IEnumerable<IObjectBase> instances = null;
                // For an NM frame the candidates are all signal instances in the same frame.
                // Otherwise they are all instances of the same signal as hilSignalInstance,
                // wherever they are mapped.
                if (isNM)
                {
                    IBusCfgFrameRelations frameRelations = this.busCfgData.Entities.Frame.Relations;
                    instances = frameRelations.IsParentOfBusCfgSignalInstance.Children(frame);
                }
                else
                {
                    var signal = instanceRelations.IsChildOfBusCfgSignal.Children(hilSignalInstance).First();
                    instances = signalRelations.IsParentOfBusCfgSignalInstance.Children(signal);
                }

                // Keeps only candidates whose own frame has the same NM status as the source
                // frame.
                instances = instances.Where(x => this.IsNM(instanceRelations.IsChildOfBusCfgFrame.Children(x).First()) == isNM);

                // Keeps only candidates sent by the same KMatrix ECU, compared by reference. Two
                // instances that both have no sending ECU return null from GetSendingEcu and
                // therefore match.
                instances = instances.Where(x => object.ReferenceEquals(this.GetSendingEcu(x), this.GetSendingEcu(hilSignalInstance)));

                // Pairs each candidate with its in-ports when port is an InPort, or with its
                // out-ports otherwise. Candidates with no such port are dropped. Of the rest, only
                // those whose first port belongs to the same ECU as port are kept.
                var parameters = instances.Select(x => new { x, list = this.Owner.ConfigurationManager.GetBusCfgData().Entities.InPort.CanHandleEntity(port) ? instanceRelations.IsChildOfBusCfgInPort.Children(x) : instanceRelations.IsChildOfBusCfgOutPort.Children(x) })
                    .Where(e => e.list.Any()).Where(e =>
                        relations.ECURef.Children(port).First() == relations.ECURef.Children(e.list.First()).First());

                IEnumerable<IObjectBase> returnList = parameters.Select(e => this.Owner.ConfigurationManager.GetBusCfgData().Entities.InPort
                    .CanHandleEntity(port) ? instanceRelations.IsChildOfBusCfgInPort.Children(e.x).First() : instanceRelations.IsChildOfBusCfgOutPort.Children(e.x).First());

                // Interface-typed operands compare by reference, so this removes the source port
                // itself.
                returnList = returnList.Where(x => x != port);

                return returnList;
            }

            return new List<IObjectBase>();
        }

        /// <summary>
        /// Each of the three checks replaces one alive-counter value with the proposed one and
        /// validates it against the other two stored values. A change is therefore rejected if it
        /// breaks the range formed with the existing settings.
        /// </summary>
        internal void CheckAliveCounterStartValue(IObjectBase port, object startValue)
        {
            CheckAliveCounterValues(
                Convert.ToDecimal(startValue),
                Convert.ToDecimal(this.GetAliveCounterStopValue(port)),
                Convert.ToDecimal(this.GetAliveCounterStepValue(port)));
        }

        internal void CheckAliveCounterStopValue(IObjectBase port, object stopValue)
        {
            CheckAliveCounterValues(
                Convert.ToDecimal(this.GetAliveCounterStartValue(port)),
                Convert.ToDecimal(stopValue),
                Convert.ToDecimal(this.GetAliveCounterStepValue(port)));
        }

        internal void CheckAliveCounterStepValue(IObjectBase port, object stepValue)
        {
            CheckAliveCounterValues(
                Convert.ToDecimal(this.GetAliveCounterStartValue(port)),
                Convert.ToDecimal(this.GetAliveCounterStopValue(port)),
                Convert.ToDecimal(stepValue));
        }

        /// <summary>
        /// Writes value to every out-port that carries any instance of the same signal as the
        /// port's first signal instance. If the port is itself an out-port of that signal, it is
        /// written as well. A port without signal instances is left alone.
        /// </summary>
        internal void PropagateToOtherSignals<T>(IObjectBase port, object parameter, T value)
        {
            IBusCfgAbstractPortRelations relations = this.busCfgData.Entities.AbstractPort.Relations;
            if (relations.IsParentOfBusCfgSignalInstance.Children(port).Any())
            {
                IObjectBase instance = relations.IsParentOfBusCfgSignalInstance.Children(port).First();
                IBusCfgSignalInstanceRelations instanceRelations = this.busCfgData.Entities.SignalInstance.Relations;
                foreach (IObjectBase outPort in this.GetOutPortsConnectedWithSignal(instanceRelations.IsChildOfBusCfgSignal.Children(instance).First()))
                {
                    Owner.SetParameterInternal(outPort, parameter, value, false);
                }
            }
        }

        /// <summary>
        /// Writes value to every port that GetPortsByRule relates to this port's first signal
        /// instance. The results are computed lazily while the writes happen, so each filter sees
        /// data that earlier writes may already have changed.
        /// </summary>
        internal void PropagateToOtherPorts<T>(IObjectBase port, T value, dynamic param, bool considerNM)
        {
            IBusCfgAbstractPortRelations relations = this.busCfgData.Entities.AbstractPort.Relations;
            if (relations.IsParentOfBusCfgSignalInstance.Children(port).Any())
            {
                IBusCfgSignalInstanceRelations instanceRelations = this.busCfgData.Entities.SignalInstance.Relations;
                var isSLBlockParameterAccessor = this.busCfgData.Entities.AbstractPort.Data.SLBlockGeneration;
                foreach (IObjectBase newPort in this.GetPortsByRule(port, relations.IsParentOfBusCfgSignalInstance.Children(port).First(), considerNM))
                {
                    // The SLBlockGeneration parameter is not pushed onto ports whose first frame
                    // the owner reports as used for XCP; every other parameter is always written.
                    if (!(param == isSLBlockParameterAccessor && Owner.IsFrameUsedForXCP(relations.IsParentOfBusCfgFrame.Children(newPort).First())))
                    {
                        Owner.SetParameterInternal(newPort, param, value, false);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the frames in slotID on the ECU reached from port, then writes value to each of
        /// them except port's own first frame. If port has no frame, the Any() check fails on every
        /// iteration and nothing is written.
        /// </summary>
        internal void PropagateToOtherFramesWithSlotID<T>(IObjectBase port, T value, object parameter, int slotID)
        {
            IBusCfgAbstractPortRelations relations = this.busCfgData.Entities.AbstractPort.Relations;
            foreach (IObjectBase newPort in this.GetAllHilFramesWithSlotId(port, slotID))
            {
                if (relations.IsParentOfBusCfgFrame.Children(port).Any() && newPort != relations.IsParentOfBusCfgFrame.Children(port).First())
                {
                    Owner.SetParameterInternal(newPort, parameter, value, false);
                }
            }
        }

        /// <summary>
        /// Uses the port's monitoring flag, ECU port ID and first frame to find sibling ports in
        /// that frame with the same ID and direction, then writes value to each one except the port
        /// itself. It throws if the port has no frame or its IsMonitored value is unset.
        /// </summary>
        internal void PropagateToOtherFrames<T>(IObjectBase port, T value, object parameter)
        {
            IBusCfgAbstractPortRelations abstractPortRelations = this.busCfgData.Entities.AbstractPort.Relations;
            IDataAccessor<Nullable<bool>> isMonitoredAccessor = this.busCfgData.Entities.AbstractPort.Data.IsMonitored;
            IDataAccessor<string> ecuPortIdAccessor = this.busCfgData.Entities.AbstractPort.Data.ECUPortId;
            foreach (IObjectBase newPort in this.GetAllHilPortsOfFrame(isMonitoredAccessor.GetValue(port).Value, ecuPortIdAccessor.GetValue(port), abstractPortRelations.IsParentOfBusCfgFrame.Children(port).First()))
            {
                if (newPort != port)
                {
                    Owner.SetParameterInternal(newPort, parameter, value, false);
                }
            }
        }

        /// <summary>
        /// Goes through the owner's public SetParameter rather than SetParameterInternal, one call
        /// per LPDU of hilFrame.
        /// </summary>
        internal void SetKeyFrameTypeToAllLPDUsOfFrame(EFlexRayKeySlotType keyFrameType, IObjectBase hilFrame, IObjectBase port)
        {
            IBusCfgFrameRelations isChildOfBusCfgFrameRelations = this.busCfgData.Entities.Frame.Relations;
            IDataAccessor<Nullable<EFlexRayKeySlotType>> flexRayKeyFrameTypeParameterAccessor = this.busCfgData.Entities.LPDU.Data.FlexRayKeyFrameType;
            foreach (IObjectBase lpdu in isChildOfBusCfgFrameRelations.IsChildOfBusCfgLPDU.Children(hilFrame))
            {
                Owner.SetParameter(lpdu, flexRayKeyFrameTypeParameterAccessor, keyFrameType);
            }
        }

        /// <summary>
        /// Lazily yields the out-ports of all instances of hilSignal. A port mapping several
        /// instances of the signal is yielded once per instance.
        /// </summary>
        internal IEnumerable<IObjectBase> GetOutPortsConnectedWithSignal(IObjectBase hilSignal)
        {
            IBusCfgSignalRelations signalRelations = this.busCfgData.Entities.Signal.Relations;
            IBusCfgSignalInstanceRelations instanceRelations = this.busCfgData.Entities.SignalInstance.Relations;
            foreach (IObjectBase signalInstance in signalRelations.IsParentOfBusCfgSignalInstance.Children(hilSignal))
            {
                foreach (IObjectBase port in instanceRelations.IsChildOfBusCfgOutPort.Children(signalInstance))
                {
                    yield return port;
                }
            }
        }

        /// <summary>
        /// The first ECU top node in the bus configuration, or null when there are none.
        /// </summary>
        internal IObjectBase TORNETECNode 
        {
            get
            {
                var topNodes = this.Owner.ConfigurationManager.GetBusCfgData().Entities.ECU.TopNodes.ToList();
                if (topNodes != null && topNodes.Any())
                {
                    return topNodes.First();
                }
                return null;
            }
        }
    }
}
