/*
 * Upgrades a project loaded from an older format by repairing and defaulting entries in two stores
 * the class shares, busCfgData (bus configuration) and kMatrixData (K-Matrix).
 * CreateLPDUsAfterOldProjecLoad starts from each bus configuration frame and follows its reference
 * to a K-Matrix frame. It makes sure a bus configuration LPDU exists for each K-Matrix LPDU of
 * that frame, then links those LPDUs to the frame and to the frame's in ports, out ports and
 * communication tasks. The other methods walk frames or ports and pass each one to a helper on
 * this class, which sets a property default.
 */
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.FlexRayMM.ProjectManager.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended, IdSPACENodeConfigurationSupporter
    {
        #region Internal methods
        /// <summary>
        /// Function to create LPDUDef for the old project after loading, since the project folder contains the old project, will check LPDUDef, for each 
        /// outport, inport and Nm,Diag Frame. will check if we have any LPDU for the frame. if no it will create new LPDU with new LPDU Ids.
        /// </summary>
        internal void CreateLPDUsAfterOldProjecLoad(bool silentMode)
        {
            // Holds the LPDUs for the frame currently being processed; it is cleared at the end of
            // each frame so one frame's LPDUs are never linked to the next frame.
            IList<IObjectBase> newEntityList = new List<IObjectBase>();
            IBusCfgFrameRelations busCfgFrameRelations = busCfgData.Entities.Frame.Relations;
            IKMatrixFrameRelations kMatrixFrameRelations = kMatrixData.Entities.Frame.Relations;
            IBusCfgECURelations busCfgECURelations = busCfgData.Entities.ECU.Relations;
            IBusCfgAbstractPortRelations busCfgAbstractPortRelations = busCfgData.Entities.AbstractPort.Relations;
            IBusCfgOutPortRelations busCfgOutPortRelations = busCfgData.Entities.OutPort.Relations;
            IBusCfgFrameData busCfgFrameData = busCfgData.Entities.Frame.Data;
            IKMatrixFrameData kMatrixFrameData = kMatrixData.Entities.Frame.Data;
            IBusCfgLPDUData busCfgLPDUData = busCfgData.Entities.LPDU.Data;
            IBusCfgLPDURelations busCfgLPDURelations = busCfgData.Entities.LPDU.Relations;
            IBusCfgCommunicationTaskRelations busCfgCommunicationTaskRelations = busCfgData.Entities.CommunicationTask.Relations;

            foreach (IObjectBase hilFrame in busCfgData.Entities.Frame.TopNodes)
            {
                // First() throws if a frame has no K-Matrix frame reference, so every bus
                // configuration frame is expected to carry exactly one usable reference.
                IObjectBase ecuFrameRef = busCfgFrameRelations.ECUFrameRef.Children(hilFrame).First();

                foreach (IObjectBase KMatrixLPDU in kMatrixFrameRelations.IsChildOfKMatrixLPDU.Children(ecuFrameRef))
                {
                    // Startup is only a placeholder; it is applied only when a matching out port
                    // frame is found, otherwise ConfigureFlexRayPDUType decides the type.
                    EFlexRayKeySlotType keyType = EFlexRayKeySlotType.Startup;
                    bool idFound = false;

                    // Only the first ECU's out ports are searched for a frame in the same slot.
                    IObjectBase ECUObject = busCfgData.Entities.ECU.TopNodes.First();
                    foreach (IObjectBase outPort in busCfgECURelations.IsParentOfBusCfgOutPort.Children(ECUObject))
                    {
                        foreach (IObjectBase portFrame in busCfgOutPortRelations.IsParentOfBusCfgFrame.Children(outPort))
                        {
                            IObjectBase refDataForPortFrame = busCfgFrameRelations.ECUFrameRef.Children(portFrame).First();
                            // Slot IDs are compared as strings, so slot 5 against slot 5 gives "5"
                            // versus "5" and matches, and two null slot IDs both give an empty
                            // string and also match.
                            int? kmSlotId = (kMatrixFrameData.SlotId.GetValue(ecuFrameRef));
                            if (kmSlotId.ToString().CompareTo(kMatrixFrameData.SlotId.GetValue(refDataForPortFrame).ToString()) == 0)
                            {
                                idFound = true;
                                // The break leaves only the inner loop, so the out port loop
                                // continues and the last matching frame across all out ports sets
                                // keyType.
                                keyType = busCfgFrameData.FlexRayKeyFrameType.GetValue(portFrame).Value;
                                break;
                            }
                        }
                    }

                    // Bus configuration LPDUs reuse the K-Matrix LPDU ID, so an LPDU that already
                    // exists is reused instead of generated again.
                    if (!busCfgData.Entities.LPDU.ContainsEntity(IdAccessor.GetValue(KMatrixLPDU)))
                    {
                        IObjectBase ecuLpdu = busCfgData.Entities.LPDU.Generate(IdAccessor.GetValue(KMatrixLPDU));
                        busCfgLPDUData.ShortName.SetValue(ecuLpdu, busCfgLPDUData.ShortName.GetValue(KMatrixLPDU));
                        busCfgLPDUData.ECULPDUId.SetValue(ecuLpdu, IdAccessor.GetValue(KMatrixLPDU));
                        // Records the link from the K-Matrix LPDU to its new bus configuration
                        // counterpart.
                        busCfgLPDURelations.ECULPDURef.Add(KMatrixLPDU, ecuLpdu);

                        if (idFound)
                        {
                            busCfgLPDUData.FlexRayKeyFrameType.SetValue(ecuLpdu, keyType);
                        }
                        else
                        {
                            ConfigureFlexRayPDUType(ecuFrameRef, ecuLpdu);
                        }
                        // The new LPDU is looked up again by its ID so the list holds the entity
                        // the store returns.
                        newEntityList.Add(busCfgData.Entities.LPDU.GetEntity(IdAccessor.GetValue(ecuLpdu)));
                    }
                    else
                    {
                        newEntityList.Add(busCfgData.Entities.LPDU.GetEntity(IdAccessor.GetValue(KMatrixLPDU)));
                    }

                }

                foreach (IObjectBase LPDU in newEntityList)
                {
                    // Every LPDU collected for this frame, new or reused, is attached to the
                    // frame.
                    busCfgLPDURelations.IsParentOfBusCfgFrame.Add(hilFrame, LPDU);
                }

                // Each in port of the frame gets every LPDU of the referenced K-Matrix frame;
                // GetEntity only finds them because the loop above has already created any missing
                // LPDU.
                foreach (IObjectBase busIn in busCfgFrameRelations.IsChildOfBusCfgInPort.Children(hilFrame))
                {
                    foreach (IObjectBase KMatrixLPDU in kMatrixFrameRelations.IsChildOfKMatrixLPDU.Children(ecuFrameRef))
                    {
                        IObjectBase ecuLpdu = busCfgData.Entities.LPDU.GetEntity(IdAccessor.GetValue(KMatrixLPDU));
                        busCfgAbstractPortRelations.IsParentOfBusCfgLPDU.Add(ecuLpdu, busIn);
                    }
                }

                // Same linking as for in ports, applied to the frame's out ports.
                foreach (IObjectBase busOut in busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(hilFrame))
                {
                    foreach (IObjectBase KMatrixLPDU in kMatrixFrameRelations.IsChildOfKMatrixLPDU.Children(ecuFrameRef))
                    {
                        IObjectBase ecuLpdu = busCfgData.Entities.LPDU.GetEntity(IdAccessor.GetValue(KMatrixLPDU));
                        busCfgAbstractPortRelations.IsParentOfBusCfgLPDU.Add(ecuLpdu, busOut);
                    }
                }

                // Same linking again for communication tasks that contain the frame.
                foreach (IObjectBase comTask in busCfgFrameRelations.IsChildOfBusCfgCommunicationTask.Children(hilFrame))
                {
                    foreach (IObjectBase KMatrixLPDU in kMatrixFrameRelations.IsChildOfKMatrixLPDU.Children(ecuFrameRef))
                    {

                        IObjectBase ecuLpdu = busCfgData.Entities.LPDU.GetEntity(IdAccessor.GetValue(KMatrixLPDU));
                        busCfgCommunicationTaskRelations.IsParentOfBusCfgLPDU.Add(ecuLpdu, comTask);
                    }
                }
                newEntityList.Clear();
            }
                      
        }
        /// <summary>
        /// Function to update old project paramters
        /// </summary>
        internal void UpdatePortParametersAfterOldProjecLoad(bool silentMode)
        {
            // Marks SLBlockGeneration as settable on every abstract port, whatever its current
            // value.
            IBusCfgAbstractPortData busCfgAbstractPortData = busCfgData.Entities.AbstractPort.Data;
            foreach (IObjectBase abstractPort in busCfgData.Entities.AbstractPort.TopNodes)
            {
                busCfgAbstractPortData.SLBlockGeneration.SetSettable(abstractPort, true);
            }
        }

        /// <summary>
        /// Function to restore the references between data structures after loading the project. This is using the id added while porject save operation.
        /// </summary>
        /// <param name="silentMode">Whether the operation runs without user interaction.</param>
        internal void RestoreReferencesBetweenDataStructures(bool silentMode)
        {
            // Delegates to the overload with both extra flags set to false.
            RestoreReferencesBetweenDataStructures(silentMode, false, false);
        }

        /// <summary>
        /// For each frame, enables payload length manipulation on the first in port and the first
        /// out port it belongs to; any further ports of the same frame are not touched.
        /// </summary>
        internal void UpdateFramePayloadLengthManipulationProperty(bool silentMode)
        {
            IObjectBase inPort1 = null;
            IObjectBase outPort1 = null;
            IBusCfgFrameRelations busCfgFrameRelations = busCfgData.Entities.Frame.Relations;

            foreach (IObjectBase frame in busCfgData.Entities.Frame.TopNodes)
            {
                // Reset for each frame so a port found for an earlier frame is not reused when the
                // current frame has none.
                inPort1 = null; outPort1 = null;
                if (busCfgFrameRelations.IsChildOfBusCfgInPort.Children(frame).Any())
                {
                    inPort1 = busCfgFrameRelations.IsChildOfBusCfgInPort.Children(frame).First();
                }
                if (busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(frame).Any())
                {
                    outPort1 = busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(frame).First();
                }

                if (inPort1 != null)
                {
                    SetPayloadLengthManipulationProperty(IdAccessor.GetValue(frame), IdAccessor.GetValue(inPort1), true);
                }

                if (outPort1 != null)
                {
                    SetPayloadLengthManipulationProperty(IdAccessor.GetValue(frame), IdAccessor.GetValue(outPort1), true);
                }

            }

        }

        /// <summary>
        /// Only frames whose K-Matrix frame has multiplexer children get a default switch code; all
        /// other frames are skipped.
        /// </summary>
        internal void SetDefaultSwitchCodes()
        {
            IBusCfgFrameRelations busCfgFrameRelations = busCfgData.Entities.Frame.Relations;
            IKMatrixFrameRelations kMatrixFrameRelations = kMatrixData.Entities.Frame.Relations;
            foreach (IObjectBase busFrame in busCfgData.Entities.Frame.TopNodes)
            {
                // First() throws if the frame has no K-Matrix frame reference.
                IObjectBase ecuFrame = busCfgFrameRelations.ECUFrameRef.Children(busFrame).First();
                if (kMatrixFrameRelations.IsParentOfKMatrixFrameMultiplexer.Children(ecuFrame).Any())
                {
                    SetDefaultSwitchCode(busFrame, ecuFrame, kMatrixData);
                }
            }
        }

        /// <summary>
        /// Makes TX and RX payload length manipulation settable for dynamic FlexRay frames used for
        /// XCP, but only in PDU mode and only when the frame and its LPDU are in a one-to-one
        /// relation.
        /// </summary>
        internal void UpdateXCPFramePayloadLengthManipulationProperty()
        {

            IBusCfgFrameRelations busCfgFrameRelations = busCfgData.Entities.Frame.Relations;
            IBusCfgFrameData busCfgFrameData = busCfgData.Entities.Frame.Data;
            IBusCfgLPDUData busCfgLPDUData = busCfgData.Entities.LPDU.Data;
            IKMatrixFrameRelations kMatrixFrameRelations = kMatrixData.Entities.Frame.Relations;
            IKMatrixECURelations kMatrixECURelations = kMatrixData.Entities.ECU.Relations;
            IKMatrixLPDUData kMatrixLPDUData = kMatrixData.Entities.LPDU.Data;
            IKMatrixLPDURelations kMatrixLPDURelations = kMatrixData.Entities.LPDU.Relations;

            foreach (IObjectBase busFrame in busCfgData.Entities.Frame.TopNodes)
            {
                IObjectBase ecuFrame = busCfgFrameRelations.ECUFrameRef.Children(busFrame).First();
                // The first K-Matrix LPDU of the frame decides whether the frame is dynamic;
                // First() throws if the frame has no LPDU.
                IObjectBase kMatrixLPDUObject = kMatrixFrameRelations.IsChildOfKMatrixLPDU.Children(ecuFrame).First();
                // The dynamic flag is converted to bool using the class's formatProvider.
                bool isDynamicFlexRayFrame = Convert.ToBoolean(kMatrixLPDUData.IsDynamicFlexRayFrame.GetValue(kMatrixLPDUObject), formatProvider);


                //Check whether the dynamic frame is used for XCP, is not referred in multiple LPDUs and does not share its LPDU with other frames.
                if (isDynamicFlexRayFrame && IsFrameUsedForXCP(ecuFrame) && m_PDUMode == true)
                {
                    // Example: a frame in two K-Matrix LPDUs, or an LPDU holding two frames, makes
                    // this false and the frame is left unchanged.
                    bool areConditionsFulfilled = true;
                    if (kMatrixFrameRelations.IsChildOfKMatrixLPDU.Children(ecuFrame).Count() > 1)
                        areConditionsFulfilled = false;
                    else if (kMatrixLPDURelations.IsParentOfKMatrixFrame.Children(kMatrixLPDUObject).Count() > 1)
                        areConditionsFulfilled = false;

                    if(areConditionsFulfilled)
                    {
                        // The TX side applies when the frame is sent through an out port; the flag
                        // is set on the frame and on each of its bus configuration LPDUs.
                        if(busCfgFrameRelations.IsChildOfBusCfgOutPort.Children(busFrame).Any())
                        {
                            busCfgFrameData.IsTXPayloadLengthManipulable.SetSettable(busFrame, true);
                            foreach (IObjectBase busCfgLPDU in busCfgFrameRelations.IsChildOfBusCfgLPDU.Children(busFrame))
                            {
                                busCfgLPDUData.IsTXPayloadLengthManipulable.SetSettable(busCfgLPDU, true);
                            }
                        }

                        // The RX side is checked independently, so a frame with both an in port
                        // and an out port gets both flags.
                        if(busCfgFrameRelations.IsChildOfBusCfgInPort.Children(busFrame).Any())
                        {
                            busCfgFrameData.IsRXPayloadLengthManipulable.SetSettable(busFrame, true);
                            foreach (IObjectBase busCfgLPDU in busCfgFrameRelations.IsChildOfBusCfgLPDU.Children(busFrame))
                            {
                                busCfgLPDUData.IsRXPayloadLengthManipulable.SetSettable(busCfgLPDU, true);
                            }
                        }
                    }
                }

            }
        }

        internal void UpdateIgnoreUpdateBitProperty()
        {
            foreach (IObjectBase busFrame in busCfgData.Entities.Frame.TopNodes)
            {
                // Every frame is passed to SetIgnoreUpdateBitParameter with false.
                SetIgnoreUpdateBitParameter(busFrame, false);
            }
        }

        internal void UpdateAliveCounterProperty()
        {
            foreach (IObjectBase autosarPort in busCfgData.Entities.OutPort.TopNodes)
            {
                // The alive counter setting is configured for each out port, identified by its ID.
                ConfigureAliveCounterProperty(IdAccessor.GetValue(autosarPort));
            }
        }
        /// <summary>
        /// Applies the same TRC variable setting, 3u, first to every out port and then to every in
        /// port, each identified by its ID.
        /// </summary>
        internal void UpdateTRCVariableProperty()
        {
            foreach (IObjectBase autosarPort in busCfgData.Entities.OutPort.TopNodes)
            {
                ConfigureTRCVariableProperty(IdAccessor.GetValue(autosarPort), 3u);
            }

            foreach (IObjectBase autosarPort in busCfgData.Entities.InPort.TopNodes)
            {
                ConfigureTRCVariableProperty(IdAccessor.GetValue(autosarPort), 3u);
            }
        }
        #endregion
    }
}
