using System;
using System.Linq;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
using TorneTec.Hbc.Data;
using Microsoft.CSharp;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// This implementation of the IdSPACENodeConfigurationSupporter interface is to support the configuration of the torneTec node.
    /// The purpose of this class is to add, remove or do the configuration for the signal, message or port.
    /// </summary>
    partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended, IdSPACENodeConfigurationSupporter
    {
        # region IdSPACENodeConfigurationSupporter Explicit Implementation

        /// <summary>
        /// This method is used to update the transmission mode.
        /// </summary>
        /// <param name="hilFrame">The Hil Frame object.</param>
        public void UpdateTransmissionMode(IObjectBase hilFrame)
        {
            // Get the ECU frame from the HIL frame
            IObjectBase ecuFrame = busCfgData.Entities.Frame.Relations.ECUFrameRef.Children(hilFrame).FirstOrDefault();

            // Get the KM frame multiplexer from the ECU frame
            IObjectBase kmFrame = kMatrixData.Entities.Frame.Relations.IsParentOfKMatrixFrameMultiplexer.Children(ecuFrame).FirstOrDefault();

            // Get default transmission mode ID of the HIL frame
            string defaultTransmissionModeID = busCfgData.Entities.Frame.Data.DefaultTransmissionModeTimingId[hilFrame];

            // If ID is valid, identify the valid transmission mode i.e. 1 or 2
            if (!string.IsNullOrEmpty(defaultTransmissionModeID))
            {
                // The text after the last underscore is the mode number, e.g. "Timing_2" gives
                // "2". With no underscore, the whole ID is parsed.
                string subStringID = defaultTransmissionModeID.Split('_').Last();

                uint transmissionModeAsUint;

                // And set the transmission mode.
                if (uint.TryParse(subStringID, out transmissionModeAsUint))
                {
                    // A frame with a KMatrix multiplexer child goes through the mux path.
                    // Otherwise the parsed mode is applied directly to the HIL PDU.
                    if (kmFrame == null)
                        this.SetTransmissionModeOfHilPDU(hilFrame, transmissionModeAsUint, null, kMatrixData);
                    else
                        this.SetTransmissionModeForMuxPDU(hilFrame, 1, kMatrixData);
                }
            }
        }

        /// <summary>
        /// This method is used to configure the common buffer mode.
        /// </summary>
        /// <param name="ECULPDU">he ECU LPDU for which the other LPDU need to be configured.</param>
        /// <param name="HILLPDU">The HIL LPDU for which the other LPDU need to be configured.</param>
        public void ConfigureLPDUCommonBufferMode(IObjectBase ECULPDU, IObjectBase HILLPDU)
        {
            // This overload uses this instance's KMatrix entities. Callers with other KMatrix data
            // use the three-argument overload.
            this.ConfigureLPDUCommonBufferMode(ECULPDU, HILLPDU, this.kMatrixData.Entities);
        }

        /// <summary>
        /// This method is used to configure the common buffer mode.
        /// </summary>
        /// <param name="ECULPDU">he ECU LPDU for which the other LPDU need to be configured.</param>
        /// <param name="HILLPDU">The HIL LPDU for which the other LPDU need to be configured.</param>
        /// <param name="kMatrixEntitiesIfc">The KMatrix entity.</param>
        public void ConfigureLPDUCommonBufferMode(IObjectBase ECULPDU, IObjectBase HILLPDU, IKMatrixEntities kMatrixEntitiesIfc)
        {
            IKMatrixLPDUData kmatrixLpduData = kMatrixEntitiesIfc.LPDU.Data;
            IBusCfgLPDUData busCfgLPDIUData = this.busCfgData.Entities.LPDU.Data;
            IBusCfgLPDURelations busCfgLPDIUrelation = this.busCfgData.Entities.LPDU.Relations;
            // Only static frames can share a common TX buffer across channels. Dynamic frames
            // always fall through to the reset below.
            if (kmatrixLpduData.IsDynamicFlexRayFrame[ECULPDU] == false)
            {
                // Pairing needs a counterpart on the second channel. Only the first related LPDU
                // is used, and both sides become settable while this LPDU's own mode is cleared.
                if (busCfgLPDIUrelation.RelatedHILLPDUOnTheSecondChannel.Children(HILLPDU).Any())
                {
                    //Get related HIL LPDU instance on the second channel from HIL LPDU instance.
                    IObjectBase relatedHILLPDU = busCfgLPDIUrelation.RelatedHILLPDUOnTheSecondChannel.Children(HILLPDU).First();

                    //If the related LPDU on the second channel exists, then reset common buffer mode value for the selected LPDU.
                    busCfgLPDIUData.CommonTXBufferMode[HILLPDU] = false;

                    //Set CommonTXBufferModeSettable property to true.
                    busCfgLPDIUData.CommonTXBufferMode.SetSettable(HILLPDU, true);

                    //Set CommonTXBufferModeSettable property to true for the related LPDU.
                    busCfgLPDIUData.CommonTXBufferMode.SetSettable(relatedHILLPDU, true);
                }
                else  // Reset Common Buffer mode.
                {
                    // A static frame without a second-channel partner is reset the same way as a
                    // dynamic one.
                    this.ResetLPDUCommonTXBufferMode(HILLPDU);
                }
            }
            else  // Reset Common Buffer mode.
            {
                this.ResetLPDUCommonTXBufferMode(HILLPDU);
            }
        }

        /// <summary>
        /// This method is used to set the related port on the second channel.
        /// </summary>
        /// <param name="HILPort">The HIL port.</param>
        /// <param name="HILElement">The HIL element.</param>
        /// <param name="RelatedElementRelationAccessor">The related element relation accessor.</param>
        public void SetRelatedPortOnTheSecondChannel(IObjectBase HILPort,
            IObjectBase HILElement,
            IRelationAccessor RelatedElementRelationAccessor)
        {
            IBusCfgFrameRelations busCfgFrameRelations = this.busCfgData.Entities.Frame.Relations;

            IBusCfgAbstractPortData busCfgAbstractPortData = this.busCfgData.Entities.AbstractPort.Data;

            // Every branch below assigns both accessors or throws, so they are always set before
            // the port loops.
            IRelationAccessor isChildOfBusCfgOutPort, isChildOfBusCfgInPort;

            //In case of first channel check whether its Frame, LPDU or Signal and set the corresponding parent and child relations. 
            if (this.busCfgData.Entities.Frame.CanHandleEntity(HILElement))
            {
                isChildOfBusCfgOutPort = this.busCfgData.Entities.Frame.Relations.IsChildOfBusCfgOutPort;
                isChildOfBusCfgInPort = this.busCfgData.Entities.Frame.Relations.IsChildOfBusCfgInPort;
            }
            else if (this.busCfgData.Entities.LPDU.CanHandleEntity(HILElement))
            {
                isChildOfBusCfgOutPort = this.busCfgData.Entities.LPDU.Relations.IsChildOfBusCfgOutPort;
                isChildOfBusCfgInPort = this.busCfgData.Entities.LPDU.Relations.IsChildOfBusCfgInPort;
            }
            else if (this.busCfgData.Entities.SignalInstance.CanHandleEntity(HILElement))
            {
                isChildOfBusCfgOutPort = this.busCfgData.Entities.SignalInstance.Relations.IsChildOfBusCfgOutPort;
                isChildOfBusCfgInPort = this.busCfgData.Entities.SignalInstance.Relations.IsChildOfBusCfgInPort;
            }
            else
            {
                // Only Frame, LPDU and SignalInstance elements are accepted. Any other type is
                // rejected before any port is touched.
                throw new System.ArgumentException(
                     "Incorrect element type " + this.busCfgData.Entities.Element.Data.EntityTypeName[HILElement]);
            }

            //If child relation ship of Frame or LPDU or signal found, then set the corresponding parent relation to related LPDU or Iframe or signal instance.
            if (RelatedElementRelationAccessor.Children(HILElement).Any())
            {
                // Only the first related element is used to find candidate ports.
                IObjectBase childElement = RelatedElementRelationAccessor.Children(HILElement).First();

                string hilECUPortId, hilECUID, relatedECUPortId, relatedECUId;

                //If HIL port is an in-port, then set the related in-port.
                if (this.busCfgData.Entities.InPort.CanHandleEntity(HILPort))
                {
                    foreach (IObjectBase inPort in isChildOfBusCfgInPort.Children(childElement))
                    {
                        //To configure related port on the second channel the following conditions need to be checked:
                        //1.  ECUPortID must not be equal
                        //2.	FrameECUID must be equal
                        //Ref: DSTBF-36123

                        hilECUPortId = busCfgAbstractPortData.ECUPortId[HILPort];
                        relatedECUPortId = busCfgAbstractPortData.ECUPortId[inPort];
                        hilECUID = busCfgAbstractPortData.ECUId[HILPort];
                        relatedECUId = busCfgAbstractPortData.ECUId[inPort];

                        // A port qualifies only when it has a different ECU port ID but the same
                        // ECU ID as the HIL port. Every qualifying port is passed on, so several
                        // ports can be linked in one call.
                        if (!hilECUPortId.Equals(relatedECUPortId) && hilECUID.Equals(relatedECUId))
                        {
                            SetRelatedInPortOnTheSecondChannel(HILPort, inPort);
                        }
                    }
                }
                else //HIL port is an out-port, then set the related out-port. 
                {
                    // Any port that the InPort entity cannot handle is treated as an out-port.
                    foreach (IObjectBase outPort in isChildOfBusCfgOutPort.Children(childElement))
                    {
                        //To configure related port on the second channel the following conditions need to be checked:
                        //1.  ECUPortId must not be equal
                        //2.	FrameECUID must be equal
                        //Ref: DSTBF-36123

                        hilECUPortId = busCfgAbstractPortData.ECUPortId[HILPort];
                        relatedECUPortId = busCfgAbstractPortData.ECUPortId[outPort];
                        hilECUID = busCfgAbstractPortData.ECUId[HILPort];
                        relatedECUId = busCfgAbstractPortData.ECUId[outPort];

                        // This uses the same rule as the in-port branch: a different ECU port ID
                        // and the same ECU ID. Each match is passed on.
                        if (!hilECUPortId.Equals(relatedECUPortId) && hilECUID.Equals(relatedECUId))
                        {
                            SetRelatedOutPortOnTheSecondChannel(HILPort, outPort);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method is remove the signal from the simulation
        /// </summary>
        /// <param name="nodeId">Node ID</param>
        /// <param name="signalInstanceId">Signal instance ID</param>
        /// <param name="portId">Port ID</param>
        /// <param name="silentMode">Silent mode</param>
        /// <param name="keepEmptyFrame">The empty Frames need to be kept when the last signal is deleted</param>
        public void RemoveSignalFromSimulation(string nodeId, string signalInstanceId, string portId, bool silentMode, bool keepEmptyFrame)
        {
            IBusCfgAbstractPortData busCfgAbstractPortData = this.busCfgData.Entities.AbstractPort.Data;

            // The checks run in order: node, then signal instance, then port. The first missing ID
            // is the one reported.
            if (!this.busCfgData.Entities.ECU.ContainsEntity(nodeId))
            {
                throw new EntityDoesNotExistException(nodeId);
            }

            if (!this.busCfgData.Entities.SignalInstance.ContainsEntity(signalInstanceId))
            {
                throw new EntityDoesNotExistException(signalInstanceId);
            }

            // The port ID is looked up in the KMatrix data, not the bus configuration, before the
            // HIL port is resolved.
            if (!this.kMatrixData.Entities.AbstractPort.ContainsEntity(portId))
            {
                throw new EntityDoesNotExistException(portId);
            }

            IObjectBase signalInstance = this.busCfgData.Entities.SignalInstance.GetEntity(signalInstanceId);
            // Passing true resolves the port for simulation. The monitoring variant passes false.
            IObjectBase hilPort = m_torneTecNodeConsistencyChecker.DetermineHILPort(signalInstance, portId, true);

            if (hilPort == null)
            {
                throw new System.ArgumentException(portId);
            }
            else if ((busCfgAbstractPortData.IsSimulated[hilPort] != true))
            {
                throw new System.ArgumentException("Incorrect signal".ToString(formatProvider));
            }
            else
            {
                // keepEmptyFrame is passed through so the frame can survive removal of its last
                // signal.
                this.RemoveSignalInstanceFromConfiguration(signalInstance, hilPort, keepEmptyFrame);
            }
        }

        /// <summary>
        /// This method is remove the signal from the monitoring
        /// </summary>
        /// <param name="nodeId">Node ID</param>
        /// <param name="signalInstanceId">Signal instance ID</param>
        /// <param name="portId">Port ID</param>
        /// <param name="silentMode">Silent mode</param>
        /// <param name="keepEmptyFrame">he empty Frames need to be kept when the last signal is deleted</param>
        public void RemoveSignalFromMonitoring(string nodeId, string signalInstanceId, string portId, bool silentMode, bool keepEmptyFrame)
        {
            IBusCfgAbstractPortData busCfgAbstractPortData = this.busCfgData.Entities.AbstractPort.Data;

            if (!this.busCfgData.Entities.ECU.ContainsEntity(nodeId))
            {
                throw new EntityDoesNotExistException(nodeId);
            }

            if (!this.busCfgData.Entities.SignalInstance.ContainsEntity(signalInstanceId))
            {
                throw new EntityDoesNotExistException(signalInstanceId);
            }

            // This follows the same check order as the simulation variant; the port is again
            // looked up in the KMatrix data.
            if (!this.kMatrixData.Entities.AbstractPort.ContainsEntity(portId))
            {
                throw new EntityDoesNotExistException(portId);
            }

            IObjectBase signalInstance = this.busCfgData.Entities.SignalInstance.GetEntity(signalInstanceId);
            // Passing false resolves the port for monitoring rather than simulation.
            IObjectBase hilPort = m_torneTecNodeConsistencyChecker.DetermineHILPort(signalInstance, portId, false);

            if (hilPort == null)
            {
                throw new System.ArgumentException(portId);
            }
            else if ((busCfgAbstractPortData.IsMonitored[hilPort] != true))
            {
                throw new System.ArgumentException("Incorrect signal".ToString(formatProvider));
            }
            else
            {
                this.RemoveSignalInstanceFromConfiguration(signalInstance, hilPort, keepEmptyFrame);
            }
        }

        #endregion

        #region IdSPACENodeConfigurationSupporterExtended Implementation

        /// <summary>
        /// This method is used to Refresh the WCET information.
        /// </summary>
        /// <param name="HILNode">The HIL node variable.</param>
        public void RefreshAllTasksWCETs(IObjectBase HILNode)
        {
            IBusCfgAbstractTaskData busCfgAbstractTaskData = this.busCfgData.Entities.AbstractTask.Data;


            // Recalculation starts only from top-level tasks. Each one is addressed by its Id,
            // with true passed to RecalculateWCET.
            foreach (var rootNode in this.busCfgData.Entities.AbstractTask.TopNodes)
            {
                this.RecalculateWCET(busCfgAbstractTaskData.Id[rootNode],true);
            }
        }
 
        #endregion
    }
}
