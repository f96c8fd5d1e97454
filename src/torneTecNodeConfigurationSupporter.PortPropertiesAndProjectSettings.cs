/*
 * Works out, on the bus configuration model, whether a frame's payload length may be manipulated.
 * It does this from the port direction, XCP use, PDU mode, the K-matrix slot id and how frames map
 * to LPDUs, then writes value and settable flags to the frame, its LPDUs and its in or out ports.
 * It also sets an out port's alive counter initial value and rebuilds the task-to-frame direction
 * cache from the communication tasks. Finally it creates the project settings element with
 * defaults under the first root node. The methods share busCfgData, kMatrixData, m_PDUMode,
 * formatProvider and TaskFrameDirectionCache.
 */
using System;
using System.Linq;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    internal partial class torneTecNodeConfigurationSupporter :
        IdSPACENodeConfigurationSupporterExtended,
        IdSPACENodeConfigurationSupporter
    {
        /// <summary>
        /// The order of boolean attributes has changed because in the BusDataAccess / BusMAPParserAggregator
        /// with SubsequentNodeDependencyBehaviorEntry false is the default value.
        /// </summary>
        internal void SetPayloadLengthManipulationProperty(string frameId, string portId, bool silentMode)
        {
            //Check whether the given frame exists in bus database.
            if (!busCfgData.Entities.Frame.ContainsEntity(frameId))
            {
                // The frame is checked before GetEntity, so an unknown id fails at once with that
                // id in the exception.
                throw new EntityDoesNotExistException(frameId);
            }

            //Access Bus entity Ecuport frame.
            var frameEntity = busCfgData.Entities.Frame.GetEntity(frameId);
            // The frame relations give both the link to the K-matrix ECU frame and the child
            // LPDUs, in ports and out ports written further down.
            var framebusCfgFrameRelation = busCfgData.Entities.Frame.Relations;

            //check: if the object is not type of bus frame then throw an exception
            if (!busCfgData.Entities.Frame.CanHandleEntity(frameEntity))
            {
                throw new torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions.IncorrectEntityTypeException(frameId, busCfgData.Entities.ECU.GetType().ToString());
            }

            //Check whether the given port exists in bus database.
            if (!busCfgData.Entities.AbstractPort.ContainsEntity(portId))
            {
                // The port is checked the same way as the frame, through the abstract port set,
                // before its kind is tested.
                throw new EntityDoesNotExistException(portId);
            }

            //Access Bus entity FRPort.
            var portEntity = busCfgData.Entities.AbstractPort.GetEntity(portId);

            //Check: If the object is not a inport or outport, then throw an exception
            if (!busCfgData.Entities.InPort.CanHandleEntity(portEntity) && !busCfgData.Entities.OutPort.CanHandleEntity(portEntity))
            {
                // Only in ports and out ports get past this point; any other abstract port kind is
                // rejected.
                throw new torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions.IncorrectEntityTypeException(portId, busCfgData.Entities.InPort.GetType().ToString());
            }

            // Access KMatrix entity Frame, Cluster, bus top node and Ecuport frame
            var framekmatrixFrameEcuFrameRel = framebusCfgFrameRelation.ECUFrameRef.Children(frameEntity).First();
            // First throws if the root has no top node, and only the first top node and its first
            // cluster are looked at.
            var rootObject = busCfgData.Entities.Root.TopNodes.First();
            var root = busCfgData.Entities.Root.Relations;
            var isParentOfBusCfgCluster = root.IsParentOfBusCfgCluster.Children(rootObject).First();
            // Cluster data containing information about number and id of slots
            var clutsterData = busCfgData.Entities.Cluster.Data;
            // The cluster's static slot count is the limit against which the frame's K-matrix slot
            // id is compared below.
            var numberOfSlots = Convert.ToUInt32(clutsterData.GNumberOfStaticSlots.GetValue(isParentOfBusCfgCluster));
            var kmatrixFrameData = kMatrixData.Entities.Frame.Data;
            // The slot id comes from the K-matrix frame reached through the frame's first ECU
            // frame reference. An id above the static slot count marks a slot in the FlexRay
            // dynamic segment.
            var framekmatrixFrameSlotId = Convert.ToUInt32(kmatrixFrameData.SlotId.GetValue(framekmatrixFrameEcuFrameRel));
            var kmatrixFrameRel = kMatrixData.Entities.Frame.Relations;
            var framebusCfgFrameData = busCfgData.Entities.Frame.Data;
            var busCfgFrameLpduData = busCfgData.Entities.LPDU.Data;
            var busCfgFrameOutPortData = busCfgData.Entities.OutPort.Data;
            var busCfgFrameInPortData = busCfgData.Entities.InPort.Data;

            // hasLowToHighId selects the TX or the RX family of manipulable attributes. Each
            // branch below sets it equal to isTX: true for out ports and false for in ports.
            var hasLowToHighId = true;

            var rawDataSlListGeneration = false;
            // In every branch below, disablePayloadLengthManipulation is the negation of
            // enablePayloadLengthManipulation. The first is written as the value and the second as
            // the settable flag, so an enabled flag ends up locked and a disabled one stays
            // editable.
            bool isTX;
            bool enablePayloadLengthManipulation;
            bool disablePayloadLengthManipulation;

            //check whether the access is happened on a bus port or on a K-matrix port.
            if (busCfgData.Entities.InPort.CanHandleEntity(portEntity))
            {
                // The raw data SL generation flag is read for the port's direction, and .Value
                // throws if the attribute holds no value.
                rawDataSlListGeneration = framebusCfgFrameData.RXRawDataSLGeneration.GetValue(frameEntity).Value;
                isTX = false;
                hasLowToHighId = false;

                // For an in port, manipulation is enabled only for an XCP frame outside PDU mode.
                // XCP in PDU mode and non-XCP frames are both disabled and left settable.
                if (IsFrameUsedForXCP(framekmatrixFrameEcuFrameRel))
                {
                    if (m_PDUMode)
                    {
                        enablePayloadLengthManipulation = false;
                        disablePayloadLengthManipulation = true;
                    }
                    else
                    {
                        enablePayloadLengthManipulation = true;
                        disablePayloadLengthManipulation = false;
                    }
                }
                else
                {
                    enablePayloadLengthManipulation = false;
                    disablePayloadLengthManipulation = true;
                }
            }
            else
            {
                isTX = true;
                hasLowToHighId = true;
                rawDataSlListGeneration = framebusCfgFrameData.TXRawDataSLGeneration.GetValue(frameEntity).Value;

                // For an out port, manipulation is enabled unless the frame is used for XCP while
                // in PDU mode. For example, an out port on a non-XCP frame gives enable true and
                // disable false.
                if (IsFrameUsedForXCP(framekmatrixFrameEcuFrameRel) && m_PDUMode)
                {
                    enablePayloadLengthManipulation = false;
                    disablePayloadLengthManipulation = true;
                }
                else
                {
                    enablePayloadLengthManipulation = true;
                    disablePayloadLengthManipulation = false;
                }
            }

            EFrameContentType frameContentType = kmatrixFrameData.FrameContentType.GetValue(framekmatrixFrameEcuFrameRel).Value;
            // lowToHighAllowed stays true only when the K-matrix frame has exactly one LPDU parent
            // and that LPDU holds only this frame. A count of zero falls to the else branch, where
            // First throws.
            bool lowToHighAllowed = true;

            //check that frame-lpdu is not B2M or M2B
            if(kmatrixFrameRel.IsChildOfKMatrixLPDU.Children(framekmatrixFrameEcuFrameRel).Count() > 1)
            {
                lowToHighAllowed = false;
            }
            else
            {
                var kmatrixFrameLpduRel = kmatrixFrameRel.IsChildOfKMatrixLPDU.Children(framekmatrixFrameEcuFrameRel).First();
                var kmatrixLpduData = kMatrixData.Entities.LPDU.Relations;

                //check that one lpdu contains only one frame
                if (kmatrixLpduData.IsParentOfKMatrixFrame.Children(kmatrixFrameLpduRel).Count() > 1)
                {
                    // An LPDU carrying several frames blocks manipulation just as a frame spread
                    // over several LPDUs does.
                    lowToHighAllowed = false;
                }
            }

            // All three conditions must hold: a dynamic slot, a one-to-one frame and LPDU mapping,
            // and either raw data SL generation or XCP use. Example: with 60 static slots, slot 75
            // and a single LPDU holding this frame only, a TX port with raw SL generation on
            // enters this branch; slot 40 goes to the else branch.
            if (framekmatrixFrameSlotId > numberOfSlots
                && lowToHighAllowed
                && (rawDataSlListGeneration || IsFrameUsedForXCP(framekmatrixFrameEcuFrameRel)))
            {
                // Flags are written only while the directional attribute is not settable. If it is
                // already settable, the frame, LPDU and out port values are kept as they are, but
                // the in port step at the end still runs.
                if ((
                        hasLowToHighId ? framebusCfgFrameData.IsTXPayloadLengthManipulable.IsSettable(frameEntity) : framebusCfgFrameData.IsRXPayloadLengthManipulable.IsSettable(frameEntity)
                    ) == false)
                {
                    if (hasLowToHighId == true)
                    {
                        // The frame's value and settable flag are copied to every child LPDU so
                        // that the frame and its LPDUs agree.
                        framebusCfgFrameData.IsTXPayloadLengthManipulable.SetValue(frameEntity, enablePayloadLengthManipulation );
                        framebusCfgFrameData.IsTXPayloadLengthManipulable.SetSettable(frameEntity, disablePayloadLengthManipulation);

                        foreach (var busCfgLPDU in framebusCfgFrameRelation.IsChildOfBusCfgLPDU.Children(frameEntity))
                        {
                            busCfgFrameLpduData.IsTXPayloadLengthManipulable.SetValue(busCfgLPDU, enablePayloadLengthManipulation);
                            busCfgFrameLpduData.IsTXPayloadLengthManipulable.SetSettable(busCfgLPDU, disablePayloadLengthManipulation);
                        }
                    }
                    else
                    {
                        framebusCfgFrameData.IsRXPayloadLengthManipulable.SetValue(frameEntity, enablePayloadLengthManipulation);
                        framebusCfgFrameData.IsRXPayloadLengthManipulable.SetSettable(frameEntity, disablePayloadLengthManipulation);

                        foreach (var busCfgLPDU in framebusCfgFrameRelation.IsChildOfBusCfgLPDU.Children(frameEntity))
                        {
                            busCfgFrameLpduData.IsRXPayloadLengthManipulable.SetValue(busCfgLPDU, enablePayloadLengthManipulation);
                            busCfgFrameLpduData.IsRXPayloadLengthManipulable.SetSettable(busCfgLPDU, disablePayloadLengthManipulation);
                        }
                    }

                    // When the given port is an out port, every out port of the frame gets
                    // TXPayloadLengthPort false. The flag stays settable only for frames not used
                    // for XCP.
                    if (busCfgData.Entities.OutPort.CanHandleEntity(portEntity))
                    {
                        foreach (var busCfgOutPort in framebusCfgFrameRelation.IsChildOfBusCfgOutPort.Children(frameEntity))
                        {
                            if (IsFrameUsedForXCP(framekmatrixFrameEcuFrameRel))
                            {
                                busCfgFrameOutPortData.TXPayloadLengthPort.SetValue(busCfgOutPort, false);
                                busCfgFrameOutPortData.TXPayloadLengthPort.SetSettable(busCfgOutPort, false);
                            }
                            else
                            {
                                busCfgFrameOutPortData.TXPayloadLengthPort.SetValue(busCfgOutPort, false);
                                busCfgFrameOutPortData.TXPayloadLengthPort.SetSettable(busCfgOutPort, true);
                            }
                        }
                    }
                }

                // The in port flag is derived from the frame's manipulable value read back here.
                // That value is the one just written, or the existing one when the write was
                // skipped, and .Value throws if it is unset.
                if (busCfgData.Entities.InPort.CanHandleEntity(portEntity))
                {
                    foreach (var busCfgInport in framebusCfgFrameRelation.IsChildOfBusCfgInPort.Children(frameEntity))
                    {
                        bool rxOrTxIsManipulable;
                        if (isTX == false)
                        {
                            rxOrTxIsManipulable = framebusCfgFrameData.IsRXPayloadLengthManipulable.GetValue(frameEntity).Value;
                        }
                        else
                        {
                            rxOrTxIsManipulable = framebusCfgFrameData.IsTXPayloadLengthManipulable.GetValue(frameEntity).Value;
                        }

                        // Every in port of the frame gets RXPayloadLengthPort true and settable
                        // only when the frame is manipulable and not used for XCP; otherwise it is
                        // false and locked.
                        if (rxOrTxIsManipulable == true && IsFrameUsedForXCP(framekmatrixFrameEcuFrameRel) == false)
                        {
                            busCfgFrameInPortData.RXPayloadLengthPort.SetValue(busCfgInport, true);
                            busCfgFrameInPortData.RXPayloadLengthPort.SetSettable(busCfgInport, true);
                        }
                        else
                        {
                            busCfgFrameInPortData.RXPayloadLengthPort.SetValue(busCfgInport, false);
                            busCfgFrameInPortData.RXPayloadLengthPort.SetSettable(busCfgInport, false);
                        }
                    }
                }
            }
            else
            {
                // When the conditions fail, the directional flag on the frame and all its LPDUs is
                // cleared and made non-settable, whatever its previous state.
                if (hasLowToHighId == true)
                {
                    framebusCfgFrameData.IsTXPayloadLengthManipulable.SetValue(frameEntity, false);
                    framebusCfgFrameData.IsTXPayloadLengthManipulable.SetSettable(frameEntity, false);

                    foreach (var busCfgLPDU in framebusCfgFrameRelation.IsChildOfBusCfgLPDU.Children(frameEntity))
                    {
                        busCfgFrameLpduData.IsTXPayloadLengthManipulable.SetValue(busCfgLPDU, false);
                        busCfgFrameLpduData.IsTXPayloadLengthManipulable.SetSettable(busCfgLPDU, false);
                    }
                }
                else
                {
                    framebusCfgFrameData.IsRXPayloadLengthManipulable.SetValue(frameEntity, false);
                    framebusCfgFrameData.IsRXPayloadLengthManipulable.SetSettable(frameEntity, false);

                    foreach (var busCfgLPDU in framebusCfgFrameRelation.IsChildOfBusCfgLPDU.Children(frameEntity))
                    {
                        busCfgFrameLpduData.IsRXPayloadLengthManipulable.SetValue(busCfgLPDU, false);
                        busCfgFrameLpduData.IsRXPayloadLengthManipulable.SetSettable(busCfgLPDU, false);
                    }
                }

                // Which port flags are cleared depends on the given port's kind, but each port of
                // that kind under the frame is cleared, not only the given port.
                if (busCfgData.Entities.InPort.CanHandleEntity(portEntity))
                {
                    foreach (var busCfgInport in framebusCfgFrameRelation.IsChildOfBusCfgInPort.Children(frameEntity))
                    {
                        busCfgFrameInPortData.RXPayloadLengthPort.SetValue(busCfgInport, false);
                        busCfgFrameInPortData.RXPayloadLengthPort.SetSettable(busCfgInport, false);
                    }
                }

                if (busCfgData.Entities.OutPort.CanHandleEntity(portEntity))
                {
                    foreach (var busCfgOutPort in framebusCfgFrameRelation.IsChildOfBusCfgOutPort.Children(frameEntity))
                    {
                        busCfgFrameOutPortData.TXPayloadLengthPort.SetValue(busCfgOutPort, false);
                        busCfgFrameOutPortData.TXPayloadLengthPort.SetSettable(busCfgOutPort, false);
                    }
                }
            }
        }

        /// <summary>
        /// The order of boolean attributes has changed because in the BusDataAccess / KMatrixBusMAPParserAggregator
        /// with SubsequentNodeDependencyBehaviorEntry true is the default value.
        /// </summary>
        internal void SetAliveCounterProperty(string portId, bool silentMode)
        {
            //Check whether the given port exists in bus database.
            if (!busCfgData.Entities.AbstractPort.ContainsEntity(portId))
            {
                // Same existence check as for frames and ports above, done before the entity is
                // fetched.
                throw new EntityDoesNotExistException(portId);
            }

            //Access Bus entity FRPort.
            var busCfgFrPortEntity = busCfgData.Entities.AbstractPort.GetEntity(portId);

            //Check: If the object is not a outport, then throw an exception
            if (!busCfgData.Entities.OutPort.CanHandleEntity(busCfgFrPortEntity))
            {
                // Only out ports carry the alive counter attribute used here, so in ports and
                // other kinds are rejected.
                throw new torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions.IncorrectEntityTypeException(portId, busCfgData.Entities.OutPort.GetType().ToString());
            }

            var busCfgFrameOutPortData = busCfgData.Entities.OutPort.Data;

            // An unset IsUsedAsAliveCounter is treated as false, so AliveCounterInitialValue
            // receives true only when the attribute holds true.
            if (busCfgFrameOutPortData.IsUsedAsAliveCounter.GetValue(busCfgFrPortEntity).HasValue)
            {
                if (Convert.ToBoolean(busCfgFrameOutPortData.IsUsedAsAliveCounter.GetValue(busCfgFrPortEntity), formatProvider) == true)
                {
                    AliveCounterInitialValue(busCfgFrPortEntity, true);
                }
                else
                {
                    AliveCounterInitialValue(busCfgFrPortEntity, false);
                }
            }
            else
            {
                AliveCounterInitialValue(busCfgFrPortEntity, false);
            }
        }

        /// <summary>
        /// Empties the task-to-frame direction cache and refills it from every communication task
        /// top node.
        /// </summary>
        internal void InitializeTaskFrameDirectionCache()
        {
            //Check if relations are available
            var taskRelations = busCfgData.Entities.CommunicationTask.Relations;
            var ecuRelations = busCfgData.Entities.ECU.Relations;
            var frameRelations = busCfgData.Entities.Frame.Relations;

            //First of all clean up the cache
            var keys = TaskFrameDirectionCache.Keys.Distinct().ToList();
            // The keys are copied into a list first, so RemoveTaskFromTaskFrameDirection can
            // change the cache while this loop runs.
            foreach (var task in keys)
            {
                RemoveTaskFromTaskFrameDirection(task);
            }

            // Each frame that is a child of a task is classified by its input and output links to
            // that task.
            foreach (var task in busCfgData.Entities.CommunicationTask.TopNodes)
            {
                //Scan all frames used by this task
                var taskFrameList = taskRelations.IsParentOfBusCfgFrame.Children(task);

                foreach (var frame in taskFrameList)
                {
                    var isInput = IsFrameAnInputAndConnectedWithTask(frame, task);
                    var isOutput = IsFrameAnOutputAndConnectedWithTask(frame, task);
                    // The three checks exclude one another, so each frame gets at most one entry.
                    // A frame that is neither input nor output for the task gets none.
                    if (isInput && !isOutput)
                    {
                        SetTaskFrameDirection(task, frame, EFrameDirection.Rx);
                    }
                    if (!isInput && isOutput)
                    {
                        SetTaskFrameDirection(task, frame, EFrameDirection.Tx);
                    }
                    if (isInput && isOutput)
                    {
                        SetTaskFrameDirection(task, frame, EFrameDirection.TxRx);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new project settings node under the first root node, with a generated GUID id,
        /// a CRC settings child and default values.
        /// </summary>
        internal void CreateProjectSettingsElement()
        {
            IObjectBase crcSettingsNode;
            //Access root entity, model root
            var rootObject = busCfgData.Entities.Root.TopNodes.First();
            // First throws if the root set has no top node, and the new settings node is attached
            // only to that first node.
            var busCfgProjectSettingsData = busCfgData.Entities.ProjectSettings.Data;
            var busCfgProjectSettingsRelations = busCfgData.Entities.ProjectSettings.Relations;
            var root = busCfgData.Entities.Root.Relations;

            //Create and generate a new ProjectSettings
            IObjectBase parentObject = busCfgData.Entities.ProjectSettings.Generate(Guid.NewGuid().ToString());
            // The short name is fixed, so every settings node created here carries the same name
            // whatever its generated id.
            busCfgProjectSettingsData.ShortName.SetValue(parentObject, "ProjectSettings");

            // The ProjectSettings is a member of the model root
            root.IsParentOfBusCfgProjectSettings.Add(parentObject, rootObject);

            //CRC Settings
            crcSettingsNode = busCfgData.Entities.CrcSettings.Generate("CRCDataStructure");
            // The CRC settings node has a fixed id and is attached as a child of the new project
            // settings node.
            busCfgProjectSettingsRelations.IsParentOfBusCfgCrcSettings.Add(crcSettingsNode, parentObject);

            //set default values
            busCfgProjectSettingsData.ConfigurationId.SetValue(parentObject, 0);
            // Defaults: partition buffering, conversion at port level, and no multiple buses on
            // the CN.
            busCfgProjectSettingsData.BufferTransmissionMode.SetValue(parentObject, EBufferTransmissionMode.PartitionBuffering);
            busCfgProjectSettingsData.PhysicalDataTypeConversionLayer.SetValue(parentObject, EPhysicalDataTypeConversionLayer.Port);
            busCfgProjectSettingsData.PreparedForMultipleBussesOnCN.SetValue(parentObject, false);
            // ConfigurationId is the only attribute whose settable flag this method changes. It is
            // fixed at 0 and locked.
            busCfgProjectSettingsData.ConfigurationId.SetSettable(parentObject, false);
            // The task offset shift starts at 0, and deduced physical data types and fill bits
            // both start switched off.
            busCfgProjectSettingsData.AutomaticComDeliverTaskOffsetShift.SetValue(parentObject, 0);
            busCfgProjectSettingsData.ArePhysicalDataTypesDeduced.SetValue(parentObject, false);
            busCfgProjectSettingsData.UseFillBits.SetValue(parentObject, false);
        }
    }
}
