using System;
using System.Collections.Generic;
using System.Linq;

using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.FlexRayMM.KMatrixImporter.Interfaces;
using torneTec.FlexRayMM.ProjectManager.Interfaces;

using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    internal partial class torneTecNodeConsistencyChecker : IdSPACENodeConsistencyChecker
    {
        /// <summary>
        /// Returns the name of the parameter as string that is given by argument dataAccessor.
        /// </summary>
        /// <typeparam name="T">The type of the paramter that is specified by dataAccessor.</typeparam>
        /// <param name="dataAccessor">The data accessor from that the name should be returned.</param>
        /// <returns>The name of the paramter that belongs to the given data accessor as string.</returns>
        private string GetParameterName<T>(TorneTec.Hbc.Data.IDataAccessor<T> dataAccessor)
        {
            // The accessor must also implement IAdditionalInformation and provide a "Name" entry.
            // Otherwise the cast throws InvalidCastException, and a null entry makes ToString
            // throw.
            return ((IAdditionalInformation)dataAccessor).AdditionalInformation("Name").ToString();
        }

        /// <summary>
        /// Finds the HIL port within the passed enumerable of HIL ports by looking upwards at the passed ECUPortId and the port property "IsSimulated" or "IsMonitored".
        /// </summary>
        /// <param name="HILPorts">Enumerable of HIL ports in which the function should look for the HIL port.</param>
        /// <param name="ECUPortId">Id of the ECU port system constant.</param>
        /// <param name="IsSimulated">'true' if ECU port has simulated port and 'false' if ECU port has monitored port.</param>
        /// <returns>Found HIL port.</returns>
        internal IObjectBase FindHILPort(IEnumerable<IObjectBase> HILPorts, string ECUPortId, bool IsSimulated)
        {
            // The last port in HILPorts that points at the ECU port and carries the requested flag
            // wins, because the loop never stops at a match. Null is returned when the ECU port id
            // is unknown to the k-matrix or nothing matches.
            IBusCfgAbstractPortData busCfgABSPortData = busCfgData.Entities.AbstractPort.Data;
            IRelationAccessor ksic = busCfgData.Entities.AbstractPort.Relations.IsParentOfKMatrixAbstractPort;
            IObjectBase foundHILPort = null;

            // The id is resolved in the k-matrix, not in the bus configuration; an unknown id
            // returns null before any port is inspected.
            if (kMatrixData.Entities.Element.GetEntity(ECUPortId) == null)
            {
                return foundHILPort;
            }
            IObjectBase cECUPort = kMatrixData.Entities.Element.GetEntity(ECUPortId);
            foreach (IObjectBase cHILPort in HILPorts)
            {
                if (IsSimulated)
                {
                    // Every HIL port must have at least one k-matrix abstract port child, since
                    // First throws on an empty sequence. Only that first child is compared with
                    // the ECU port.
                    if (ksic.Children(cHILPort).First() == cECUPort)
                    {
                        bool? portSimulated = busCfgABSPortData.IsSimulated.GetValue(cHILPort);
                        // An unset flag (null) counts as false, so such a port is never chosen.
                        if (portSimulated.HasValue && portSimulated.Value)
                        {
                            foundHILPort = cHILPort;
                        }
                    }
                }
                else
                {
                    if (ksic.Children(cHILPort).First() == cECUPort)
                    {
                        bool? portMonitored = busCfgABSPortData.IsMonitored.GetValue(cHILPort);
                        if (portMonitored.HasValue && portMonitored.Value)
                        {
                            foundHILPort = cHILPort;
                        }
                    }
                }
            }

            return foundHILPort;
        }

        /// <summary>
        /// Determines the HIL port of the passed parameters.
        /// </summary>
        /// <param name="portConnectedElement">Whatever element where the given port id is the model port constant.</param>
        /// <param name="PortId">Id of the ECU port system constant.</param>
        /// <param name="IsSimulated">'true' if ECU port has simulated port and 'false' if ECU port has monitored port.</param>
        /// <returns>HIL port that is connected to the given ECU port.</returns>
        internal IObjectBase DetermineHILPort(IObjectBase portConnectedElement, string PortId, bool IsSimulated)
        {
            IBusCfgSignalInstance findAbstractElements = busCfgData.Entities.SignalInstance;
            IBusCfgECU findECUs = busCfgData.Entities.ECU;
            IBusCfgFrame findFrames = busCfgData.Entities.Frame;

            IBusCfgSignalInstanceRelations cSignalInstanceRelations = findAbstractElements.Relations;
            IBusCfgECURelations cECURelations = findECUs.Relations;
            IBusCfgFrameRelations cFrameRelations = findFrames.Relations;

            IObjectBase HILPort = null;

            // An id that already names a bus-configuration element is returned as that element
            // directly; only other ids go through the port search.
            if (!busCfgData.Entities.Element.ContainsEntity(PortId))
            {
                kMatrixData.Entities.Element.GetEntity(PortId);
                // The element kind is tested in the order signal instance, ECU, frame, and only
                // the first kind that can handle the element is searched. An element of none of
                // these kinds yields null.
                if (findAbstractElements.CanHandleEntity(portConnectedElement))
                {
                    HILPort = FindHILPort(cSignalInstanceRelations.IsChildOfBusCfgInPort.Children(portConnectedElement), PortId, IsSimulated);
                }
                else if (findECUs.CanHandleEntity(portConnectedElement))
                {
                    HILPort = FindHILPort(cECURelations.IsParentOfBusCfgInPort.Children(portConnectedElement), PortId, IsSimulated);
                }
                else if (findFrames.CanHandleEntity(portConnectedElement))
                {
                        HILPort = FindHILPort(cFrameRelations.IsChildOfBusCfgInPort.Children(portConnectedElement), PortId, IsSimulated);
                }

                // Out-ports are searched only when no in-port matched, so an in-port match always
                // takes precedence.
                if (HILPort == null)
                {
                    if (findAbstractElements.CanHandleEntity(portConnectedElement))
                    {
                        HILPort = FindHILPort(cSignalInstanceRelations.IsChildOfBusCfgOutPort.Children(portConnectedElement), PortId, IsSimulated);
                    }
                    else if (findECUs.CanHandleEntity(portConnectedElement))
                    {
                        HILPort = FindHILPort(cECURelations.IsParentOfBusCfgOutPort.Children(portConnectedElement), PortId, IsSimulated);
                    }
                    else if (findFrames.CanHandleEntity(portConnectedElement))
                    {
                        HILPort = FindHILPort(cFrameRelations.IsChildOfBusCfgOutPort.Children(portConnectedElement), PortId, IsSimulated);
                    }
                }
            }
            else
            {
                HILPort = busCfgData.Entities.Element.GetEntity(PortId);
            }

            return HILPort;
        }

        /// <summary>
        /// Checks if the task has incompatible signal parameters.
        /// </summary>
        /// <param name="task">Task to check.</param>
        /// <param name="fullCheck"><code>true</code> if check should continue if a conflict is found.</param>
        /// <param name="silentMode"><code>true</code> if check should not send messages.</param>
        /// <returns>Returns <code>true</code> if the check found no conflict</returns>
        internal bool AreSignalsOfTaskCompatible(IObjectBase task, bool fullCheck, bool silentMode)
        {
            IBusCfgCommunicationTaskRelations cABSCommTaskRelations = busCfgData.Entities.CommunicationTask.Relations;
            IBusCfgCommunicationTaskData cABSCommTaskData = busCfgData.Entities.CommunicationTask.Data;
            IBusCfgAbstractPortRelations cPortRelations = busCfgData.Entities.AbstractPort.Relations;
            IBusCfgSignalInstanceRelations cSignalInstanceRelations = busCfgData.Entities.SignalInstance.Relations;
            IBusCfgFrameData cFrameData = busCfgData.Entities.Frame.Data;
            IBusCfgSignalData cSignalData = busCfgData.Entities.Signal.Data;
            bool isCompatible = true;

            // In-ports are checked before out-ports. With fullCheck false the method returns at
            // the first conflict, so after an in-port conflict no out-port is examined.
            foreach (IObjectBase cInPort in cABSCommTaskRelations.IsParentOfBusCfgInPort.Children(task))
            {
                foreach (IObjectBase cSignalInstance in cPortRelations.IsParentOfBusCfgSignalInstance.Children(cInPort))
                {
                    if (!AreSignalParametersWithTaskCompatible(cSignalInstance, task, cInPort))
                    {
                        isCompatible = false;
                        // silentMode only suppresses the message; the result is still false.
                        if (!silentMode)
                        {
                            // The message needs the frame and the signal of the instance, so every
                            // checked signal instance must have both parents, otherwise First
                            // throws.
                            m_SendMessage.Invoke(MessageIDList.ID_25104, MessagePriority.Normal, this,
                                                 cFrameData.ShortName.GetValue(cSignalInstanceRelations.IsChildOfBusCfgFrame.Children(cSignalInstance).First()),
                                                 cSignalData.ShortName.GetValue(cSignalInstanceRelations.IsChildOfBusCfgSignal.Children(cSignalInstance).First()),
                                                 cABSCommTaskData.ShortName.GetValue(task));
                        }
                        if (!fullCheck)
                        {
                            return isCompatible;
                        }
                    }
                }
            }

            foreach (IObjectBase cOutPort in cABSCommTaskRelations.IsParentOfBusCfgOutPort.Children(task))
            {
                foreach (IObjectBase cSignalInstance in cPortRelations.IsParentOfBusCfgSignalInstance.Children(cOutPort))
                {
                    if (!AreSignalParametersWithTaskCompatible(cSignalInstance, task, cOutPort))
                    {
                        isCompatible = false;
                        if (!silentMode)
                        {
                            m_SendMessage.Invoke(MessageIDList.ID_25104, MessagePriority.Normal, this,
                                                 cFrameData.ShortName.GetValue(cSignalInstanceRelations.IsChildOfBusCfgFrame.Children(cSignalInstance).First()),
                                                 cSignalData.ShortName.GetValue(cSignalInstanceRelations.IsChildOfBusCfgSignal.Children(cSignalInstance).First()),
                                                 cABSCommTaskData.ShortName.GetValue(task));
                        }
                        if (!fullCheck)
                        {
                            return isCompatible;
                        }
                    }
                }
            }

            return isCompatible;
        }

        /// <summary>
        /// Checks if one of the given task is a preemptive task and checks if the tasks overlaps.
        /// </summary>
        /// <param name="Task">Given task.</param>
        /// <returns><code>true</code> if there is a task that will be preempted by application task.</returns>
        internal bool IsPreemptionPresent(IObjectBase Task)
        {
            IBusCfgRootRelations cRootRelations = busCfgData.Entities.Root.Relations;
            IBusCfgClusterRelations cClusterRelations = busCfgData.Entities.Cluster.Relations;
            IBusCfgECURelations cECURelations = busCfgData.Entities.ECU.Relations;			
            IBusCfgCommunicationTaskRelations cCommTaskRelations = busCfgData.Entities.CommunicationTask.Relations;
            bool result = false;

            // Only the first root, its first cluster and that cluster's first ECU are examined;
            // tasks of other ECUs are never candidates. Each First throws if its level is empty.
            IObjectBase cRoot = busCfgData.Entities.Root.TopNodes.First();
            IObjectBase cCluster = cRootRelations.IsParentOfBusCfgCluster.Children(cRoot).First();
            IObjectBase cECU = cClusterRelations.IsParentOfBusCfgECU.Children(cCluster).First();
            IList<IObjectBase> PreemptiveTasks = new List<IObjectBase>();

            foreach (IObjectBase cGroundStateTask in cECURelations.IsParentOfBusCfgGroundStateTask.Children(cECU))
            {
                PreemptiveTasks.Add(cGroundStateTask);
            }

            foreach (IObjectBase cCommunicationTask in cECURelations.IsParentOfBusCfgCommunicationTask.Children(cECU))
            {
                // Communication tasks that are children of an application task are not added; only
                // free-standing ones become candidates.
                if (!cCommTaskRelations.IsChildOfBusCfgApplicationTask.Children(cCommunicationTask).Any())
                {
                    PreemptiveTasks.Add(cCommunicationTask);
                }
            }

            foreach (IObjectBase cApplicationTask in cECURelations.IsParentOfBusCfgApplicationTask.Children(cECU))
            {
                PreemptiveTasks.Add(cApplicationTask);
            }

            // Stops at the first overlapping candidate; with no candidates the result is false.
            for (int i = 0; i < PreemptiveTasks.Count; ++i)
            {
                if (AreTasksOverlapped(Task, PreemptiveTasks[i]))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if the placement of the given GST task in regards to the given hardware carrier board type and the flexray cycle is correct.
        /// </summary>
        /// <param name="task">The GST task.</param>
        /// <param name="silentMode"><code>true</code>, if no message should be sent to GUI.</param>
        /// <returns><code>true</code>, if the placement is correct.</returns>
        internal bool IsGSTTaskDefaultPlacementCorrect(IObjectBase task, bool silentMode)
        {
            IBusCfgGroundStateTaskRelations cGroundStateTaskRelations = busCfgData.Entities.GroundStateTask.Relations;
            IBusCfgGroundStateTaskData cGroundStateTaskData = busCfgData.Entities.GroundStateTask.Data;
            IBusCfgECUData cECUData = busCfgData.Entities.ECU.Data;

            bool result = true;
            IList<uint> offsetValues = new List<uint>();

            // The task must belong to an ECU, and that ECU must have a BoardType set, since First
            // and .Value throw otherwise.
            IObjectBase cECU = cGroundStateTaskRelations.IsChildOfBusCfgECU.Children(task).First();
            uint execTime = Convert.ToUInt32(cGroundStateTaskData.WCET.GetValue(task), formatProvider);
            ESupportedBoardType boardTypeValue = cECUData.BoardType.GetValue(cECU).Value;

            offsetValues.Add(Convert.ToUInt32(cGroundStateTaskData.Offset.GetValue(task), formatProvider));
            foreach (uint offset in offsetValues)
            {
                   // The task must end before the board-specific free space at the end of the
                   // cycle. Example: gdCycle 5000 with 200 free space gives a limit of 4800.
                   // Offset 4700 plus WCET 150 is 4850, so the placement is rejected. Offset 4600
                   // (4750) passes.
                   if ((offset + execTime) > (gdCycle - TimingAnalyzer.FreeSpaceBeforeCycleEnd(boardTypeValue)))
                   {
                        if (!silentMode)
                        {

                            m_SendMessage.Invoke(MessageIDList.ID_25117, MessagePriority.Normal, this, cGroundStateTaskData.ShortName.GetValue(task));
                        }
                        result = false;
                    }
            }
            return result;
        }
    }
}
