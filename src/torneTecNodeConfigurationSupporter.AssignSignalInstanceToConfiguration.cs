/*
 * Maps one KMatrix signal instance, seen through one ECU port, into the BusCfg model and returns
 * the new BusCfg port. A fresh in- or out-port is created under the matching channel and node ECU.
 * The BusCfg signal instance, frame, LPDUs and signal are then created or reused, keyed by KMatrix
 * ids that carry the channel name on a dual-channel cluster. Later steps look entities up by those
 * ids, so creation must come first. Final steps set frame and port properties, copy CC membership
 * for monitored ports, and may take a simulated out-port's signal out of simulation again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Internal.Handler;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using TorneTec.Hbc.Data;

// ReSharper disable CheckNamespace
namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    #region Using Directives

    #endregion
#pragma warning disable
    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
    {
        #region Private Methods

        /// <summary>
        /// Creates one BusCfg port per call and reuses shared entities that already exist under the
        /// derived ids. The .First() lookups require the signal instance to have a KMatrix frame
        /// and signal, and the port to have a channel and an ECU; if any is missing,
        /// InvalidOperationException is thrown before anything is generated.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502",
            Justification = "This is CN code optimized not to fail Sonar queries.")]
        private IObjectBase AssignSignalInstanceToConfiguration(string nodeId, string signalInstanceId,
            string ECUPortId, bool IsSimulated)
        {
            // Accessors are taken up front: KMatrix tables are only read here, while BusCfg tables
            // receive the generated entities, attribute values and links.
            IKMatrixAbstractPortRelations kMatrixAbstractPortRelations =
                kMatrixData.Entities.AbstractPort.Relations;
            IKMatrixAbstractPortData kMatrixAbstractPortData = kMatrixData.Entities.AbstractPort.Data;
            IKMatrixFrameRelations kMatrixFrameRelations = kMatrixData.Entities.Frame.Relations;
            IBusCfgAbstractPortData busCfgAbstractPortData = busCfgData.Entities.AbstractPort.Data;
            IBusCfgAbstractPortRelations busCfgAbstractPortRelations =
                busCfgData.Entities.AbstractPort.Relations;
            IBusCfgInPortRelations busCfgInPortRelations = busCfgData.Entities.InPort.Relations;
            IBusCfgInPortData busCfgInPortData = busCfgData.Entities.InPort.Data;
            IBusCfgOutPortRelations busCfgOutPortRelations = busCfgData.Entities.OutPort.Relations;
            IBusCfgOutPortData busCfgOutPortData = busCfgData.Entities.OutPort.Data;
            IBusCfgChannelRelations busCfgChannelRelations = busCfgData.Entities.Channel.Relations;
            IBusCfgChannelData busCfgChannelData = busCfgData.Entities.Channel.Data;
            IBusCfgECURelations busCfgECURelations = busCfgData.Entities.ECU.Relations;
            IBusCfgFrameRelations busCfgFrameRelations = busCfgData.Entities.Frame.Relations;
            IBusCfgFrameData busCfgFrameData = busCfgData.Entities.Frame.Data;
            IKMatrixFrameData kMatrixFrameData = kMatrixData.Entities.Frame.Data;
            IKMatrixLPDURelations kMatrixLPDURelations = kMatrixData.Entities.LPDU.Relations;
            IKMatrixLPDUData kMatrixLPDUData = kMatrixData.Entities.LPDU.Data;
            IBusCfgLPDURelations busCfgLPDURelations = busCfgData.Entities.LPDU.Relations;
            IBusCfgLPDUData busCfgLPDUData = busCfgData.Entities.LPDU.Data;
            IBusCfgECUMembershipData busCfgECUMembershipData =
                busCfgData.Entities.ECUMembership.Data;
            IKMatrixChannelData kMatrixChannelData = kMatrixData.Entities.Channel.Data;
            IKMatrixSignalInstanceRelations kMatrixSignalInstanceRelations =
                kMatrixData.Entities.SignalInstance.Relations;
            IKMatrixSignalInstanceData kMatrixSignalInstanceData =
                kMatrixData.Entities.SignalInstance.Data;
            IKMatrixSignalData kMatrixSignalData = kMatrixData.Entities.Signal.Data;
            IBusCfgSignalRelations busCfgSignalRelations = busCfgData.Entities.Signal.Relations;
            IBusCfgSignalData busCfgSignalData = busCfgData.Entities.Signal.Data;
            IKMatrixECUData kMatrixECUData = kMatrixData.Entities.ECU.Data;
            IBusCfgSignalInstanceRelations busCfgSignalInstanceRelations =
                busCfgData.Entities.SignalInstance.Relations;
            IBusCfgSignalInstanceData busCfgSignalInstanceData = busCfgData.Entities.SignalInstance.Data;

            IObjectBase busCfgSignalInstanceObject;
            IObjectBase busCfgSignalObject;
            // Stays null when the BusCfg signal instance already exists, until the LPDU loop or
            // the reload by frameObjectID further down fills it.
            IObjectBase busCfgFrameObject = null;
            // Collects every LPDU of the frame that belongs to this port, whether new or reused,
            // so that all of them can be linked under a newly created frame.
            IList<IObjectBase> busCfgLPDUObjects = new List<IObjectBase>();
            // One builder is handed to every AppendChannelPrefix and SetRelated... call, so it is
            // shared scratch space for building ids.
            StringBuilder channelPrefixBuilder = new StringBuilder();

            IObjectBase signalInstanceObject =
                kMatrixData.Entities.SignalInstance.GetEntity(signalInstanceId);
            IObjectBase kMatrixFrameObject =
                kMatrixSignalInstanceRelations.IsChildOfKMatrixFrame.Children(signalInstanceObject)
                    .First();
            IObjectBase signalObject =
                kMatrixSignalInstanceRelations.IsChildOfKMatrixSignal.Children(signalInstanceObject).First();

            // portObjects
            IObjectBase djahPort = kMatrixData.Entities.AbstractPort.GetEntity(ECUPortId);
            // The port's parent channel in KMatrix selects the BusCfg channel with the same id,
            // under which the new port is placed.
            IObjectBase kMatrixChannelObject =
                kMatrixAbstractPortRelations.IsChildOfKMatrixChannel.Children(djahPort)
                    .First();
            IObjectBase busCfgChannelObject =
                busCfgData.Entities.Channel.GetEntity(IdAccessor.GetValue(kMatrixChannelObject));

            IObjectBase busCfgPortObject;
            // An in-port is generated when the KMatrix port is an in-port or the port is not
            // simulated; only a simulated, non-in KMatrix port yields an out-port. The OutPort
            // checks further down depend on this choice.
            if (kMatrixData.Entities.InPort.CanHandleEntity(djahPort) || IsSimulated == false)                
            {
                busCfgPortObject = busCfgData.Entities.InPort.Generate(Guid.NewGuid().ToString());
            }
            else
            {
                busCfgPortObject = busCfgData.Entities.OutPort.Generate(Guid.NewGuid().ToString());
            }

            // In these Add calls the linked entity comes first and the entity owning the relation
            // second; here the port goes under the channel.
            busCfgChannelRelations.IsParentOfBusCfgAbstractPort.Add(busCfgPortObject, busCfgChannelObject);

            // These ids become the keys for the BusCfg signal instance, frame and signal, so two
            // calls for the same KMatrix entities meet the same BusCfg entities.
            string signalInstanceObjectID =
                kMatrixSignalData.Id.GetValue(signalInstanceObject);
            string frameObjectID =
                busCfgFrameData.Id.GetValue(kMatrixFrameObject);
            string signalObjectID =
                busCfgSignalData.Id.GetValue(signalObject);

            string signalChannelPostfix = "";
            // On a dual-channel cluster the BusCfg channel's FlexRay channel name is worked into
            // each key. The same KMatrix signal, frame or signal instance then maps to a separate
            // BusCfg entity per channel instead of one shared entity.
            if (IsDualChannelCluster)
            {
                signalChannelPostfix = busCfgChannelData.FlexRayChannelName.GetValue(busCfgChannelObject).ToString();

                signalInstanceObjectID =
                    AppendChannelPrefix(channelPrefixBuilder, signalChannelPostfix, signalInstanceObjectID);
                frameObjectID = AppendChannelPrefix(channelPrefixBuilder, signalChannelPostfix, frameObjectID);
                signalObjectID = AppendChannelPrefix(channelPrefixBuilder, signalChannelPostfix, signalObjectID);
            }
            // The port records the KMatrix port id and links back to it, so the BusCfg port can be
            // traced to its source.
            busCfgAbstractPortData.ECUPortId.SetValue(busCfgPortObject,
                kMatrixAbstractPortData.Id.GetValue(djahPort));
            busCfgAbstractPortRelations.IsParentOfKMatrixAbstractPort.Add(djahPort,
                busCfgPortObject);

            // The KMatrix port's parent ECU supplies both the ECUId value and the ECURef link;
            // that ECUId is read back later to find the CC membership.
            busCfgAbstractPortData.ECUId.SetValue(busCfgPortObject,
                kMatrixECUData.Id.GetValue(
                    kMatrixAbstractPortRelations.IsChildOfKMatrixECU.Children(djahPort).First()));
            busCfgAbstractPortRelations.ECURef.Add(
                kMatrixAbstractPortRelations.IsChildOfKMatrixECU.Children(djahPort).First(),
                busCfgPortObject);
            // IsSimulated and IsMonitored are always set opposite to each other.
            busCfgAbstractPortData.IsSimulated.SetValue(busCfgPortObject, IsSimulated);
            busCfgAbstractPortData.IsMonitored.SetValue(busCfgPortObject, !IsSimulated);

            // The port is placed under the BusCfg ECU named by nodeId, which must already exist;
            // the slot scan below walks this ECU's out-ports.
            busCfgECURelations.IsParentOfBusCfgAbstractPort.Add(busCfgPortObject,
                busCfgData.Entities.ECU.GetEntity(nodeId));

           SetInitialHILPortParameters(kMatrixFrameObject, busCfgPortObject);

           // The shared signal instance, frame and signal are created only when the signal
           // instance id is new. A later call for another port of the same instance skips to the
           // else branch and reuses the existing entities.
           if (!busCfgData.Entities.SignalInstance.ContainsEntity(signalInstanceObjectID))
            {
                busCfgSignalInstanceObject =
                    busCfgData.Entities.SignalInstance.Generate(signalInstanceObjectID);
                busCfgSignalInstanceData.ShortName.SetValue(busCfgSignalInstanceObject,
                    kMatrixSignalInstanceData.ShortName.GetValue(signalInstanceObject));
                busCfgSignalInstanceData.ECUSignalInstanceId.SetValue(
                    busCfgSignalInstanceObject, kMatrixSignalInstanceData.Id.GetValue(signalInstanceObject));
                busCfgSignalInstanceRelations.ECUSignalInstanceRef.Add(signalInstanceObject,
                    busCfgSignalInstanceObject);

                // For dual-channel clusters the new instance is tied to its counterpart on the
                // other channel.
                if (IsDualChannelCluster)
                    SetRelatedSignalInstanceOnTheSecondChannel(signalInstanceObject, channelPrefixBuilder,
                        signalChannelPostfix, busCfgSignalInstanceObject);
                // A frame may already exist from another signal instance in it; then it is only
                // fetched, and its LPDUs are handled by the loop after this block.
                if (!busCfgData.Entities.Frame.ContainsEntity(frameObjectID))
                {
                    // DynamicSlot is the fallback key slot type when no existing frame of this
                    // node shares the slot.
                    var frameFRKeySlotType = EFlexRayKeySlotType.DynamicSlot;

                    bool hasCompositeFRKeySlotAtCurrentFrameSlot = false;

                    // Scans the frames under this node's BusCfg out-ports and compares their
                    // KMatrix slot ids, as strings, with the new frame's. Example: if the new
                    // frame uses slot 5 and an existing frame of the node also uses slot 5, that
                    // frame's key frame type is adopted. The break leaves only the inner loop, so
                    // a match under a later out-port can still overwrite the type.
                    foreach (IObjectBase busCfgOutPortObject in
                        busCfgECURelations.IsParentOfBusCfgOutPort.Children(
                            busCfgData.Entities.ECU.GetEntity(nodeId)))
                    {
                        foreach (IObjectBase frameObject in busCfgOutPortRelations.IsParentOfBusCfgFrame
                            .Children(busCfgOutPortObject))
                        {
                            IObjectBase kMatrixFrameObjectWithComposite =
                                busCfgFrameRelations.ECUFrameRef.Children(frameObject).First();
                            if (kMatrixFrameData.SlotId.GetValue(kMatrixFrameObject).ToString().CompareTo(
                                kMatrixFrameData.SlotId.GetValue(kMatrixFrameObjectWithComposite).ToString()) ==
                                0)
                            {
                                hasCompositeFRKeySlotAtCurrentFrameSlot = true;
                                frameFRKeySlotType = busCfgFrameData.FlexRayKeyFrameType
                                    .GetValue(frameObject).Value;
                                break;
                            }
                        }
                    }

                    busCfgFrameObject = busCfgData.Entities.Frame.Generate(frameObjectID);

                    busCfgFrameData.ShortName.SetValue(busCfgFrameObject,
                        kMatrixFrameData.ShortName.GetValue(kMatrixFrameObject));
                    busCfgFrameData.ECUFrameId.SetValue(busCfgFrameObject,
                        kMatrixFrameData.Id.GetValue(kMatrixFrameObject));
                    busCfgFrameRelations.ECUFrameRef.Add(kMatrixFrameObject, busCfgFrameObject);

                    if (IsDualChannelCluster)
                        SetRelatedFrameOnTheSecondChannel(kMatrixFrameObject, channelPrefixBuilder,
                            signalChannelPostfix, busCfgFrameObject);
                    // With a slot match the inherited key type is written directly; otherwise the
                    // type is derived from the KMatrix frame by ConfigureFlexRayPDUType.
                    if (hasCompositeFRKeySlotAtCurrentFrameSlot)
                        busCfgFrameData.FlexRayKeyFrameType.SetValue(busCfgFrameObject,
                            frameFRKeySlotType);
                    else
                        ConfigureFlexRayPDUType(kMatrixFrameObject, busCfgFrameObject);

                    // Only LPDUs of the frame that list this KMatrix port as an in- or out-port
                    // are taken over; LPDUs of other ports are ignored.
                    foreach (IObjectBase kMatrixLPDUObject in kMatrixFrameRelations.IsChildOfKMatrixLPDU
                        .Children(kMatrixFrameObject))
                    {
                        if (kMatrixLPDURelations.IsChildOfKMatrixInPort.Children(kMatrixLPDUObject)
                                .Contains(djahPort)
                            || kMatrixLPDURelations.IsChildOfKMatrixOutPort.Children(kMatrixLPDUObject)
                                .Contains(djahPort))
                        {
                            string busCfgLPDUObjectId =
                                kMatrixLPDUData.Id.GetValue(kMatrixLPDUObject);

                            // This call runs without the IsDualChannelCluster check, so the LPDU
                            // id always passes through AppendChannelPrefix with the postfix
                            // computed above.
                            busCfgLPDUObjectId =
                                AppendChannelPrefix(channelPrefixBuilder, signalChannelPostfix,
                                    busCfgLPDUObjectId);
                            IObjectBase busCfgLPDUObject;
                            // A new LPDU gets the same treatment as the frame, including the
                            // inherited key type when the slot matched; an existing one is only
                            // collected.
                            if (!busCfgData.Entities.LPDU.ContainsEntity(busCfgLPDUObjectId))
                            {
                                busCfgLPDUObject = busCfgData.Entities.LPDU.Generate(busCfgLPDUObjectId);
                                busCfgLPDUData.ShortName.SetValue(busCfgLPDUObject,
                                    kMatrixLPDUData.ShortName.GetValue(kMatrixLPDUObject));
                                busCfgLPDUData.ECULPDUId.SetValue(busCfgLPDUObject,
                                    kMatrixLPDUData.Id.GetValue(kMatrixLPDUObject));
                                busCfgLPDURelations.ECULPDURef.Add(kMatrixLPDUObject, busCfgLPDUObject);

                                if (IsDualChannelCluster)
                                    SetRelatedLPDUOnTheSecondChannel(kMatrixLPDUObject, channelPrefixBuilder,
                                        signalChannelPostfix, busCfgLPDUObject);
                                ConfigureLPDUCommonBufferMode(kMatrixLPDUObject, busCfgLPDUObject);
                                if (hasCompositeFRKeySlotAtCurrentFrameSlot)
                                    busCfgLPDUData.FlexRayKeyFrameType.SetValue(busCfgLPDUObject,
                                        frameFRKeySlotType);
                                else
                                    ConfigureFlexRayPDUType(kMatrixFrameObject, busCfgLPDUObject);
                                busCfgLPDUObjects.Add(busCfgData.Entities.LPDU.GetEntity(busCfgLPDUObjectId));
                            }
                            else
                            {
                                busCfgLPDUObjects.Add(busCfgData.Entities.LPDU.GetEntity(busCfgLPDUObjectId));
                            }
                        }
                    }

                    // Every collected LPDU, new or reused, is placed under the new frame.
                    foreach (IObjectBase busCfgLPDUObject in busCfgLPDUObjects)
                    {
                        busCfgLPDURelations.IsParentOfBusCfgFrame.Add(busCfgFrameObject, busCfgLPDUObject);
                    }

                    SetInitialFrameParameters(busCfgFrameObject, busCfgPortObject, IsSimulated, 1u);
                    // First() needs at least one LPDU of this frame attached to the port; with
                    // none, it throws here.
                    ConfigureGenerateCommitAPIFunctionParameter(busCfgFrameObject, busCfgLPDUObjects.First());
                }
                else
                {
                    // The existing frame is reused; new LPDUs for this port are created and linked
                    // in the loop after the signal-instance block.
                    busCfgFrameObject = busCfgData.Entities.Frame.GetEntity(frameObjectID);
                }

                // The new signal instance goes under the frame, whether the frame was just created
                // or reused.
                busCfgFrameRelations.IsParentOfBusCfgSignalInstance.Add(busCfgSignalInstanceObject,
                    busCfgFrameObject);

                // The signal is created once per derived id. SetInitialSignalParameters runs in
                // both branches, so an existing signal is set up again from the current KMatrix
                // frame.
                if (!busCfgData.Entities.Signal.ContainsEntity(signalObjectID))
                {
                    busCfgSignalObject = busCfgData.Entities.Signal.Generate(signalObjectID);
                    busCfgSignalData.ShortName.SetValue(busCfgSignalObject,
                        kMatrixSignalData.ShortName.GetValue(signalObject));
                    busCfgSignalData.ECUSignalId.SetValue(busCfgSignalObject,
                        kMatrixSignalData.Id.GetValue(signalObject));
                    busCfgSignalRelations.ECUSignalRef.Add(signalObject, busCfgSignalObject);

                    if (IsDualChannelCluster)
                        SetRelatedSignalOnTheSecondChannel(signalObject, channelPrefixBuilder,
                            signalChannelPostfix, busCfgSignalObject);
                    SetInitialSignalParameters(kMatrixFrameObject, busCfgSignalObject);
                }
                else
                {
                    busCfgSignalObject = busCfgData.Entities.Signal.GetEntity(signalObjectID);
                    SetInitialSignalParameters(kMatrixFrameObject, busCfgSignalObject);
                }

                // The lookup by signalObjectID returns the same entity held in busCfgSignalObject.
                busCfgSignalRelations.IsParentOfBusCfgSignalInstance.Add(busCfgSignalInstanceObject,
                    busCfgData.Entities.Signal.GetEntity(signalObjectID));
            }
            else
            {
                // The instance already exists, so only the instance and its signal are fetched;
                // frame and LPDU links come from the steps below.
                busCfgSignalInstanceObject =
                    busCfgData.Entities.SignalInstance.GetEntity(signalInstanceObjectID);
                busCfgSignalObject = busCfgData.Entities.Signal.GetEntity(signalObjectID);
            }

            // Every call links its new port to the signal instance, whether that instance is new
            // or reused.
            busCfgAbstractPortRelations.IsParentOfBusCfgSignalInstance.Add(
                busCfgSignalInstanceObject, busCfgPortObject);

            // These two frame settings apply only when an out-port was generated above, that is,
            // for a simulated port that is not a KMatrix in-port.
            if (busCfgData.Entities.OutPort.CanHandleEntity(busCfgPortObject))
                SetDefaultSwitchCode(
                    busCfgData.Entities.Frame.GetEntity(frameObjectID), kMatrixFrameObject, kMatrixData);

            if (busCfgData.Entities.OutPort.CanHandleEntity(busCfgPortObject))
                SetInitialTransmissionModeParameters(busCfgData.Entities.Frame.GetEntity(frameObjectID),
                    false, null, kMatrixData);

            // On dual-channel clusters the port is also related through the second-channel
            // relation of the signal instance.
            if (IsDualChannelCluster)
                SetRelatedPortOnTheSecondChannel(busCfgPortObject, busCfgSignalInstanceObject,
                    busCfgSignalInstanceRelations.RelatedHILSignalInstanceOnTheSecondChannel);

            // The frame exists by now in every branch, so the lookup by frameObjectID succeeds and
            // the frame goes under the port.
            busCfgAbstractPortRelations.IsParentOfBusCfgFrame.Add(
                busCfgData.Entities.Frame.GetEntity(frameObjectID), busCfgPortObject);

            // Runs on every call and attaches this port's LPDUs to the port. LPDUs just created in
            // the frame block are found by id and only linked. LPDUs missing so far, as when the
            // frame or signal instance was reused, are created here with the plain PDU type and
            // placed under the frame.
            foreach (IObjectBase kMatrixLPDUObject in kMatrixFrameRelations.IsChildOfKMatrixLPDU
                .Children(kMatrixFrameObject))
            {
                if (kMatrixLPDURelations.IsChildOfKMatrixInPort.Children(kMatrixLPDUObject).Contains(djahPort)
                    || kMatrixLPDURelations.IsChildOfKMatrixOutPort.Children(kMatrixLPDUObject)
                        .Contains(djahPort))
                {
                    string busCfgLPDUObjectId =
                        kMatrixLPDUData.Id.GetValue(kMatrixLPDUObject);

                    busCfgLPDUObjectId = AppendChannelPrefix(channelPrefixBuilder, signalChannelPostfix,
                        busCfgLPDUObjectId);

                    IObjectBase busCfgLPDUObject;
                    if (!busCfgData.Entities.LPDU.ContainsEntity(busCfgLPDUObjectId))
                    {
                        busCfgLPDUObject = busCfgData.Entities.LPDU.Generate(busCfgLPDUObjectId);
                        busCfgLPDUData.ShortName.SetValue(busCfgLPDUObject,
                            kMatrixLPDUData.ShortName.GetValue(
                                kMatrixLPDUObject));
                        busCfgLPDUData.ECULPDUId.SetValue(busCfgLPDUObject,
                            kMatrixLPDUData.Id.GetValue(kMatrixLPDUObject));
                        busCfgLPDURelations.ECULPDURef.Add(kMatrixLPDUObject, busCfgLPDUObject);

                        if (IsDualChannelCluster)
                            SetRelatedLPDUOnTheSecondChannel(kMatrixLPDUObject, channelPrefixBuilder,
                                signalChannelPostfix, busCfgLPDUObject);
                        ConfigureLPDUCommonBufferMode(kMatrixLPDUObject, busCfgLPDUObject);
                        ConfigureFlexRayPDUType(kMatrixFrameObject, busCfgLPDUObject);
                        // busCfgFrameObject is still null when the signal instance already
                        // existed, so the frame is fetched by id before linking.
                        if (busCfgFrameObject == null)
                            busCfgFrameObject = busCfgData.Entities.Frame.GetEntity(frameObjectID);
                        busCfgLPDURelations.IsParentOfBusCfgFrame.Add(busCfgFrameObject, busCfgLPDUObject);
                    }
                    else
                    {
                        busCfgLPDUObject = busCfgData.Entities.LPDU.GetEntity(busCfgLPDUObjectId);
                    }

                    busCfgAbstractPortRelations.IsParentOfBusCfgLPDU.Add(busCfgLPDUObject, busCfgPortObject);
                }
            }

            // Reloaded by id so the following calls get the frame even on paths that left the
            // local null or set it earlier.
            busCfgFrameObject = busCfgData.Entities.Frame.GetEntity(frameObjectID);
            // Payload length manipulation is set per frame and port pair, with the flag passed as
            // true.
            SetPayloadLengthManipulationProperty(IdAccessor.GetValue(busCfgFrameObject), IdAccessor.GetValue(busCfgPortObject), true);
            ConfigureAliveCounterProperty(IdAccessor.GetValue(busCfgPortObject));

            ConfigureTRCVariablesProperty(busCfgPortObject, busCfgFrameObject, busCfgSignalObject);
            // For a monitored port, if the ECU has a CC membership that is not yet in monitoring,
            // its TxCCMembership value is copied into MonitoringCCMembership. The .Value calls
            // require both parameters to be set.
            if (IsSimulated == false)
            {
                string ecuId = busCfgAbstractPortData.ECUId.GetValue(busCfgPortObject);
                IObjectBase busCfgECUMembershipObject =
                    ((FlexRayConfigurationManager) m_ConfigurationManager).GetCCMembershipHandler()
                    .GetMembership(ecuId);
                if (busCfgECUMembershipObject != null
                    && ParametersConfigurator.GetParameter<bool?>(busCfgECUMembershipObject,
                        busCfgECUMembershipData.IsInMonitoring) == false)
                {
                    int CCMembership = ParametersConfigurator.GetParameter<int?>(busCfgECUMembershipObject,
                        busCfgECUMembershipData.TxCCMembership).Value;
                    ParametersConfigurator.SetParameter<int?>(busCfgECUMembershipObject,
                        busCfgECUMembershipData.MonitoringCCMembership, CCMembership);
                }
            }

            // The frame's key frame type must be set at this point; .Value throws when it is null.
            var currentSlotFRKeyType =
                busCfgFrameData.FlexRayKeyFrameType.GetValue(busCfgFrameObject).Value;
 
               // For an out-port in a non-dynamic slot whose ECU membership has ECUDisableMode
               // None and a nonzero TxCCMembership, the signal is reported as de-activated and
               // removed from simulation.
               if ((EFlexRayKeySlotType.DynamicSlot != currentSlotFRKeyType)
                && busCfgData.Entities.OutPort.CanHandleEntity(busCfgPortObject))
            {
                string ecuId = busCfgAbstractPortData.ECUId.GetValue(busCfgPortObject);
                IObjectBase busCfgECUMembershipObject =
                    ((FlexRayConfigurationManager) m_ConfigurationManager).GetCCMembershipHandler()
                    .GetMembership(ecuId);
                if (busCfgECUMembershipObject != null
                    && busCfgECUMembershipData.ECUDisableMode.GetValue(busCfgECUMembershipObject).Value == EECUDisableMode.None)
                {
                    // RemoveSignalFromSimulation receives the derived signal instance id and the
                    // original port id. IsSimulated is true on this path, since out-ports are
                    // generated only for simulated ports.
                    if (busCfgECUMembershipData.TxCCMembership.GetValue(busCfgECUMembershipObject).Value != 0)
                    {
                        //++ Raise DE-ACTIVATE event when the signal is to be de-activated (moved to Mock-up mode)                        
                        m_SendMessage(MessageIDList.M6773_SignalChanged_TxESig__0__DeActivated,
                            MessagePriority.Normal, this,
                            busCfgData.Entities.Signal.Data.ShortName.GetValue(busCfgSignalObject));
                        //-- Raise DE-ACTIVATE event when the signal is to be de-activated (moved to Mock-up mode)

                        RemoveSignalFromSimulation(nodeId, signalInstanceObjectID, ECUPortId, IsSimulated);
                    }
                }
            }

            // The generated port is returned on every path, including the one where the signal was
            // just removed from simulation.
            return busCfgPortObject;
        }
        #endregion
    }
}
