/*
 * Builds the hardware buffer layout of one ECU in the bus configuration from the K-matrix.
 * AutomaticallyAssignFramesToCCsAndBuffers first deletes every existing controller and CC buffer.
 * It then creates a producer or consumer buffer for each LPDU and port membership and groups those
 * buffers by membership. Round by round, a memory-configuration supporter for the ECU's CC type
 * works on the unnumbered buffers, and AssignBuffersToCC packs the numbered ones into a new
 * controller, until each buffer of a group has a number. Later passes set channels, buffer
 * numbers, termination and transmission modes, disable flags and XCP directions, then renumber
 * controllers and boards in membership order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// Creates a HIL LPDU-hardware configuration based on the K-matrix.
    /// Tries to assign the LPDUs to the buffers with sequentially increasing buffer-numbers.
    /// Uses all available buffers in CCs.
    /// </summary>
    internal class AutomaticFramesToBuffersAssignmentEngine
    {
        /// <summary>
        /// Current K-matrix model; it supplies slot IDs, payload lengths, base cycles, repetitions,
        /// triggering types and the template controller that CreateCC copies.
        /// </summary>
        private IKMatrixData                        kMatrixData;
        /// <summary>
        /// Current bus configuration model; every controller and buffer this class creates, links
        /// or deletes lives here, and every method fetches its accessors from it at call time.
        /// </summary>
        private IBusCfgData                         busCfgData;
        private IFormatProvider                     formatProvider;
        private readonly IKMatrixData               _kMatrixData;
        private readonly torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel.IBusCfgData _busCfgData;
        /// <summary>
        /// Delegate for warnings and info messages, called with a message ID, a priority and this
        /// instance.
        /// </summary>
        private SendMessage                         m_SendMessage;
        /// <summary>
        /// Id accessor shared by the buffer naming in the main method and by
        /// DeleteExistingHardwareConfiguration; several methods fetch it again from the current bus
        /// configuration before use.
        /// </summary>
        private IDataAccessor<String>               IdAccessor;
        /// <summary>
        /// Set by OptimizeBufferBasedMemberships whenever it merges two buffers of different
        /// directions; reported once at the end of a run.
        /// </summary>
        private bool                                MembershipDependencyDetected;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="kMatrixData">kMatrix</param>
        /// <param name="busCfgData">BusCfg</param>
        /// <param name="sendMessage">Sends a messages to the Debug window.</param>
        public AutomaticFramesToBuffersAssignmentEngine(IKMatrixData kMatrixData, IBusCfgData busCfgData, 
            SendMessage sendMessage)
        {
            // The callback receives every message this class sends. Each warning sent through it
            // is followed by an exception, and the membership-dependency notice is the only
            // informational message.
            this.m_SendMessage          = sendMessage;
            this.kMatrixData            = kMatrixData; 
            this.busCfgData             = busCfgData;
            // A fixed en-US culture is passed to most Convert calls in this class, so numeric
            // conversions of the nullable model values do not depend on the thread's current
            // culture.
            this.formatProvider         = CultureInfo.GetCultureInfo("en-US");
        }

        /// <summary>
        /// 
        /// Sets the DataStructures, kMatrix and BusCfg.
        /// 
        /// </summary>
        /// <param name="kMatrixData">The KMatrix data</param>
        /// <param name="busCfgData">The BusCfgData</param>
        internal void SetDataStructuresReferences(IKMatrixData kMatrixData, IBusCfgData busCfgData)
        {
            // Only the two model references are replaced; the callback and culture stay as the
            // constructor set them. Because methods read their accessors from these fields at each
            // call, the next assignment run works on the new models.
            this.kMatrixData = kMatrixData;
            this.busCfgData  = busCfgData;
        }

        /// <summary>
        /// First iteration. Distributes all available LPDUs across the buffers in a sequentially manner.
        /// </summary>
        /// <param name="nodeId">the ID of the ECU.</param>
        public void AutomaticallyAssignFramesToCCsAndBuffers(String nodeId)
        {
            // All accessors are fetched once from the current bus configuration and reused through
            // the whole run; IdAccessor goes into the field because the buffer names below read it
            // through this.
            IdAccessor                                                              = this.busCfgData.Entities.Element.Data.Id;
            IDataAccessor<EBufferDirection?> BufferDirection                        = this.busCfgData.Entities.CCBuffer.Data.BufferDirection;
            IDataAccessor<uint?> MessageBuffer1DataSize                             = this.busCfgData.Entities.CommunicationController.Data.MessageBuffer1DataSize;
            IDataAccessor<uint?> MessageBuffer2DataSize                             = this.busCfgData.Entities.CommunicationController.Data.MessageBuffer2DataSize; 
            IDataAccessor<uint?> LastMessageBufferInSegment1                        = this.busCfgData.Entities.CommunicationController.Data.LastMessageBufferInSegment1;
            IDataAccessor<int?>  CCMembership                                       = this.busCfgData.Entities.CommunicationController.Data.CCMembership;
            IDataAccessor<uint?> PKeySlotId                                         = this.busCfgData.Entities.CommunicationController.Data.PKeySlotId;
            IDataAccessor<uint?> TerminationMode                                    = this.busCfgData.Entities.CommunicationController.Data.TerminationMode;
            IDataAccessor<EBufferTransmissionMode?> BufferTransmissionMode          = this.busCfgData.Entities.ProjectSettings.Data.BufferTransmissionMode;
            IDataAccessor<ESupportedBoardType?> BoardType                           = this.busCfgData.Entities.ECU.Data.BoardType;
            IDataAccessor<ESupportedCCType?> CCTypeAccessor                         = this.busCfgData.Entities.ECU.Data.CCType;
            IDataAccessor<uint?> StaticSlotsNumber                                  = this.busCfgData.Entities.Cluster.Data.GNumberOfStaticSlots;
            IDataAccessor<bool?> LPDUIsSendingOnBothChannels                        = this.busCfgData.Entities.LPDU.Data.CommonTXBufferMode;
            IDataAccessor<uint?> BufferNumber                                       = this.busCfgData.Entities.CCBuffer.Data.BufferNumber;
            IBusCfgECURelations ReLECU                                              = this.busCfgData.Entities.ECU.Relations;
            IBusCfgClusterRelations ReLCluster                                      = this.busCfgData.Entities.Cluster.Relations;
            IBusCfgLPDURelations ReLLPDU                                            = this.busCfgData.Entities.LPDU.Relations;
            IBusCfgCommunicationControllerRelations ReLCC                           = this.busCfgData.Entities.CommunicationController.Relations;

            // Cleared per run because OptimizeBufferBasedMemberships only ever sets it, so the
            // notice at the end reflects this run alone.
            MembershipDependencyDetected                                            = false;
            // Both checks on the node run before anything is deleted, so an unknown or wrongly
            // typed nodeId leaves the configuration untouched.
            if (!this.busCfgData.Entities.ECU.ContainsEntity(nodeId))
            {
                throw new EntityDoesNotExistException(nodeId);
            }
            


            IObjectBase ECU = busCfgData.Entities.ECU.GetEntity(nodeId);
            if (this.busCfgData.Entities.ECU.CanHandleEntity(ECU) == false)
            {
                throw new IncorrectEntityTypeException(nodeId, busCfgData.Entities.ECU.GetType().ToString());                
            }

            IObjectBase CurrentECU                                                  = this.busCfgData.Entities.ECU.GetEntity(nodeId);
            // Board type and CC type must both be set on the ECU, since .Value on an empty
            // nullable throws InvalidOperationException. The board type later fixes controllers
            // per board; the CC type selects memory configuration, buffer count and termination
            // mode.
            ESupportedBoardType HILBoardType                                        = BoardType.GetValue(CurrentECU).Value;
            ESupportedCCType CCType                                                 = CCTypeAccessor.GetValue(CurrentECU).Value;
            
            // Removes every controller and CC buffer in the whole bus configuration, not only
            // those of this ECU, so buffer creation and controller numbering start from an empty
            // set.
            DeleteExistingHardwareConfiguration();

            // Counts created controllers that end up with a key slot ID; it is checked against 15
            // after all groups are placed.
            uint PKeyCounter = 0;
            // Maps a port membership ID to the buffers created for it. Because the map is sorted,
            // the per-membership groups are later built in ascending ID order.
            SortedDictionary<int, IList<IObjectBase>> CCMembershipDictionary        = new SortedDictionary<int, IList<IObjectBase>>();
            // Uses the first cluster the ECU belongs to. Its static slot count separates static
            // from dynamic slot IDs in the sorting and memory-configuration steps.
            IObjectBase Cluster                                                     = ReLECU.IsChildOfBusCfgCluster.Children(CurrentECU).First();
            uint StaticSlotCount                                                    = Convert.ToUInt32(StaticSlotsNumber.GetValue(Cluster), formatProvider);            
            // More than one channel under the cluster marks a two-channel cluster; only the memory
            // configuration used for the DS181 types receives this flag.
            bool IsCluster2Channel                                                  = ReLCluster.IsParentOfBusCfgChannel.Children(Cluster).Count() > 1;

            // Clears all frame and LPDU disable flags first. SetFramesDisability later sets them
            // only for items linked to a buffer, so items without a buffer end with both flags
            // false.
            ResetFramesDisability();
            IList<IObjectBase> releasedHILLPDUs                                     = new List<IObjectBase>();


            // For each LPDU that sends on both channels, its partner LPDU on the second channel is
            // marked as released. A released LPDU gets no producer buffer of its own, because
            // AssignFrameToBuffer attaches it to the partner's producer buffer. An LPDU already
            // released is skipped here, so it never releases its own partner in turn.
            foreach (IObjectBase LPDU in this.busCfgData.Entities.LPDU.TopNodes)
            {
                if (releasedHILLPDUs.Contains(LPDU) == false)
                {
                    if(LPDUIsSendingOnBothChannels.GetValue(LPDU).Value)
                    {
                        IObjectBase releaseHILLPDUChannel2 = ReLLPDU.RelatedHILLPDUOnTheSecondChannel.Children(LPDU).First();
                        if (releasedHILLPDUs.Contains(releaseHILLPDUChannel2) == false)
                        {
                            releasedHILLPDUs.Add(releaseHILLPDUChannel2);
                        }
                    }
                }                    
            }

            // Creates the buffers: one producer buffer per outgoing membership of each
            // non-released LPDU, and one consumer buffer per incoming membership that is not also
            // an outgoing membership of the same LPDU.
            foreach (IObjectBase LPDU in this.busCfgData.Entities.LPDU.TopNodes)
            {
                // Out is computed even for released LPDUs because the incoming loop below uses it:
                // an incoming membership listed in Out gets no consumer buffer, whether or not a
                // producer buffer was created for it.
                IList<int> Out                                                      = CollectCCMemberships(true, LPDU);                

                // A released LPDU skips only this producer part; consumer buffers for its incoming
                // memberships outside Out are still created below.
                if (releasedHILLPDUs.Contains(LPDU) == false)
                {
                    foreach (int Membership in Out)
                    {
                        IList<IObjectBase> CCBufferList;

                        if (CCMembershipDictionary.ContainsKey(Membership))
                        {
                            CCBufferList = CCMembershipDictionary[Membership];                            
                        }
                        else
                        {
                            CCBufferList = new List<IObjectBase>();
                            CCMembershipDictionary.Add(Membership, CCBufferList);                            
                        }
                        // The buffer ID joins prefix, membership and LPDU Id, e.g. membership 2
                        // and LPDU Id L7 give OutBuffer_2_L7, so each membership and LPDU pair
                        // gets its own buffer.
                        IObjectBase CCBuffer                                        = this.busCfgData.Entities.CCBuffer.Generate("OutBuffer_" + Membership + "_" + this.IdAccessor.GetValue(LPDU));
                        BufferDirection.SetValue(CCBuffer, EBufferDirection.Producer);                        
                        // Direction 1 marks a producer call, which lets AssignFrameToBuffer also
                        // link the second-channel partner LPDU to this buffer.
                        AssignFrameToBuffer(nodeId, CCBuffer, LPDU, CCType, 1);
                        CCBufferList.Add(CCBuffer);
                    }
                }

                IList<int> In                                                      = CollectCCMemberships(false, LPDU);
                foreach (int Membership in In)
                {
                    // A membership that both sends and receives the LPDU gets only the producer
                    // buffer; e.g. Out {1, 2} and In {2, 3} add a consumer buffer for membership 3
                    // only.
                    if (Out.Contains(Membership) == false)
                    {
                        IList<IObjectBase> CCBufferList;                        
                        if (CCMembershipDictionary.ContainsKey(Membership))
                        {                            
                            CCBufferList = CCMembershipDictionary[Membership];                            
                        }
                        else
                        {                            
                            CCBufferList = new List<IObjectBase>();
                            CCMembershipDictionary.Add(Membership, CCBufferList);                            
                        }                        
                        IObjectBase CCBuffer                                        = this.busCfgData.Entities.CCBuffer.Generate("InBuffer_" + Membership + "_" + this.IdAccessor.GetValue(LPDU));
                        BufferDirection.SetValue(CCBuffer, EBufferDirection.Consumer);                                                
                        // Direction 0 marks a consumer call: only this LPDU and its frames are
                        // linked, never the second-channel partner.
                        AssignFrameToBuffer(nodeId, CCBuffer, LPDU, CCType, 0);
                        CCBufferList.Add(CCBuffer);
                    }
                }
            }
            
            {
                IObjectBase                     CC = null;
                {
                    {
                        {                            
                            // Each inner list is one group. Groups are placed one after another,
                            // and no controller is shared between groups, because every round
                            // hands its buffers to a newly created controller.
                            IList<IList<IObjectBase>>       BufferGroups = new List<IList<IObjectBase>>();
                            {
                                // Besides filling BufferGroups, returns the memberships whose
                                // buffers were merged away; they are later handed to each
                                // controller filled from the buffer-based group.
                                IList<int>                  RemovedBufferMemberships = CreateBufferGroupsToBeAssigned(ref BufferGroups, CCMembershipDictionary);

                                // A group may need several rounds and therefore several
                                // controllers; the creation order gives the first names CTR0, CTR1
                                // and so on, which SortControllers rewrites at the end.
                                foreach (IList<IObjectBase> GroupToBeAssigned in BufferGroups)
                                {
                                    // Each DS181 round takes the group's unnumbered buffers, runs
                                    // the memory configuration on them, orders them by slot
                                    // frequency and moves the numbered ones into a new controller.
                                    // The do-while repeats until PrepareBufferList finds no
                                    // unnumbered buffer left in the group.
                                    if (CCType == ESupportedCCType.DS181_PCC || CCType == ESupportedCCType.DS181_QSC || CCType == ESupportedCCType.DS181_FIUC)
                                    {
                                        IList<IObjectBase> BuffersToBeAssigned;
                                        do
                                        {                                       
                                            // An empty list means every buffer of the group
                                            // already has a BufferNumber, which ends the loop
                                            // after this pass.
                                            PrepareBufferList(GroupToBeAssigned, out BuffersToBeAssigned);
                                            if (BuffersToBeAssigned.Count > 0)
                                            {
                                                int MinislotCount                   = 0;
                                                int destLatestTx;
                                                int destMinislotCount;
                                                int dynamicPayloadLength;
                                                // The list goes in by ref; the call returns minislot
                                                // count, latest TX, a second minislot count and a
                                                // dynamic payload length through its out parameters,
                                                // and the list as left by the call is what the next
                                                // steps use.
                                                MFR4300MemoryConfigurationSupporter.FlexRayMemoryConfig(this.busCfgData,
                                                    this.kMatrixData, ref BuffersToBeAssigned,
                                                    StaticSlotCount, out MinislotCount, out destLatestTx, out destMinislotCount, out dynamicPayloadLength, CCType, IsCluster2Channel);
                                                // Reorders the list before AssignBuffersToCC, which
                                                // links buffers to the controller in list order.
                                                SortBuffersAgainstUsedSlotID(ref BuffersToBeAssigned);                                                                    
                                                // Only buffers that carry a BufferNumber after the
                                                // memory configuration are moved into CC; the rest
                                                // stay unnumbered for the next round.
                                                AssignBuffersToCC(nodeId, BuffersToBeAssigned, out CC, HILBoardType, CCType);

                                                // If no buffer of the round has a number, the group
                                                // cannot progress and the do-while would repeat
                                                // forever, so the whole configuration is deleted and
                                                // an exception ends the run. A round that numbers at
                                                // least one buffer continues, and the remainder goes
                                                // to the next controller.
                                                if (BuffersToBeAssigned.Count == BuffersWhichCanNotBeAssigned(BuffersToBeAssigned))
                                                {
                                                    m_SendMessage(MessageIDList.Info11_NotAllFramesAssigned, MessagePriority.Warning, this, null);
                                                    DeleteExistingHardwareConfiguration();
                                                    throw new System.ApplicationException("Not enough buffers for this configuration");
                                                }

                                                if (CC != null)
                                                {
                                                    // The three out values of the memory configuration
                                                    // are written to the controller in the order the
                                                    // call returned them.
                                                    MessageBuffer1DataSize.SetValue(CC, Convert.ToUInt32(MinislotCount, formatProvider));
                                                    MessageBuffer2DataSize.SetValue(CC, Convert.ToUInt32(destLatestTx, formatProvider));
                                                    LastMessageBufferInSegment1.SetValue(CC, Convert.ToUInt32(destMinislotCount, formatProvider));
                                                    // The controller carries no membership of its own;
                                                    // memberships are expressed through the ports
                                                    // attached below.
                                                    CCMembership.SetValue(CC, null);
                                                    // PKeySlotId is non-null only when AssignBuffersToCC
                                                    // placed a startup or sync key producer LPDU on this
                                                    // controller, since CreateCC resets it to null.
                                                    if (PKeySlotId.GetValue(CC) != null)
                                                    {
                                                        ++PKeyCounter;
                                                    }
                                                    // Collects the memberships of the buffers now on
                                                    // this controller and attaches every in and out port
                                                    // with one of those memberships to it.
                                                    IList<int> Memberships = GetMembershipsFromControler(CC, CCMembershipDictionary, RemovedBufferMemberships);
                                                    AssignPortsToController(Memberships, CC);                                                                                                        
                                                }
                                            }


                                        } while (BuffersToBeAssigned.Count > 0);
                                    }


                                    // Same round structure as above; this memory configuration
                                    // takes only the static slot count and returns no values, so
                                    // no sizes are written to the controller.
                                    if (CCType == ESupportedCCType.DS183)
                                    {
                                        IList<IObjectBase> BuffersToBeAssigned;

                                        do
                                        {
                                            // Same stop condition as for the DS181 types: the loop
                                            // ends once no buffer of the group is unnumbered.
                                            PrepareBufferList(GroupToBeAssigned, out BuffersToBeAssigned);
                                            if (BuffersToBeAssigned.Count > 0)
                                            {
                                                MFR4200MemoryConfigurationSupporter.FlexRayMemoryConfig(this.busCfgData,
                                                          this.kMatrixData, ref BuffersToBeAssigned,
                                                          StaticSlotCount);
                                                // As for the DS181 types, the slot-frequency sort
                                                // runs after the memory configuration and before the
                                                // buffers go to a controller.
                                                SortBuffersAgainstUsedSlotID(ref BuffersToBeAssigned);                                                                                                        
                                                AssignBuffersToCC(nodeId, BuffersToBeAssigned, out CC, HILBoardType, CCType);
                                       

                                                // Same no-progress check as above; without it a
                                                // round that places nothing would repeat forever.
                                                if (BuffersToBeAssigned.Count == BuffersWhichCanNotBeAssigned(BuffersToBeAssigned))
                                                {
                                                    m_SendMessage(MessageIDList.Info11_NotAllFramesAssigned, MessagePriority.Warning, this, null);
                                                    DeleteExistingHardwareConfiguration();
                                                    throw new System.ApplicationException("Not enough buffers for this configuration");
                                                }

                                                if (CC != null)
                                                {                                                    
                                                    CCMembership.SetValue(CC, null);
                                                    if (PKeySlotId.GetValue(CC) != null)
                                                    {
                                                        ++PKeyCounter;
                                                    }
                                                    IList<int> Memberships = GetMembershipsFromControler(CC, CCMembershipDictionary, RemovedBufferMemberships);
                                                    AssignPortsToController(Memberships, CC);
                                                }
                                            }


                                        } while (BuffersToBeAssigned.Count > 0);
                                    }

                                    // For these types no slot-frequency sort runs; instead the
                                    // buffers are split into static and dynamic slot IDs before
                                    // the memory configuration sees them, and only
                                    // LastMessageBufferInSegment1 is written, taken from
                                    // MinislotCount.
                                    if (CCType == ESupportedCCType.DS180 || CCType == ESupportedCCType.eE_Ray_PFR37C5)
                                    {
                                        IList<IObjectBase> BuffersToBeAssigned;

                                        do
                                        {                                           
                                            PrepareBufferList(GroupToBeAssigned, out BuffersToBeAssigned);
                                            if (BuffersToBeAssigned.Count > 0)
                                            {
                                                // Static-slot buffers are moved ahead of dynamic
                                                // ones, each part keeping its previous order.
                                                SortBuffersAgainstCommunicationPart(ref BuffersToBeAssigned,StaticSlotCount);
                                                int MinislotCount = 0;
                                                ERayMemoryConfigurationSupporter.FlexRayMemoryConfig(this.busCfgData,
                                                    this.kMatrixData, ref BuffersToBeAssigned,
                                                    StaticSlotCount, out MinislotCount);
                                                AssignBuffersToCC(nodeId, BuffersToBeAssigned, out CC, HILBoardType, CCType);
                                                
                                                
                                                if (BuffersToBeAssigned.Count == BuffersWhichCanNotBeAssigned(BuffersToBeAssigned))
                                                {
                                                    m_SendMessage(MessageIDList.Info11_NotAllFramesAssigned, MessagePriority.Warning, this, null);
                                                    DeleteExistingHardwareConfiguration();
                                                    throw new System.ApplicationException("Not enough buffers for this configuration");
                                                }

                                                if (CC != null)
                                                {
                                                    LastMessageBufferInSegment1.SetValue(CC, Convert.ToUInt32(MinislotCount, formatProvider));
                                                    CCMembership.SetValue(CC, null);
                                                    if (PKeySlotId.GetValue(CC) != null)
                                                    {
                                                        ++PKeyCounter;
                                                    }
                                                    IList<int> Memberships = GetMembershipsFromControler(CC, CCMembershipDictionary, RemovedBufferMemberships);
                                                    AssignPortsToController(Memberships, CC);
                                                }
                                            }


                                        } while (BuffersToBeAssigned.Count > 0);
                                    }
                                }
                            }


                            // More than 15 controllers with a key slot ID abort the run: 16 or
                            // more send the warning, delete the configuration and throw an
                            // ApplicationException without a message.
                            if (PKeyCounter > 15)
                            {
                                m_SendMessage(MessageIDList.Info12_TooMuchPKeyTypeFrames, MessagePriority.Warning, this, null);
                                DeleteExistingHardwareConfiguration();
                                throw new System.ApplicationException();
                            }

                            {
                                // Sets each buffer's channel; the DS183 path also renumbers the
                                // buffers of each controller from 0 in relation order, replacing
                                // the numbers they had.
                                switch (CCType)
                                {
                                    case ESupportedCCType.DS181_PCC:
                                        ParametrizeCCBuffersMFR4300(nodeId);
                                        break;
                                    case ESupportedCCType.DS181_QSC:
                                        ParametrizeCCBuffersMFR4300(nodeId);
                                        break;
                                    case ESupportedCCType.DS181_FIUC:
                                        ParametrizeCCBuffersMFR4300(nodeId);
                                        break;                                    
                                    case ESupportedCCType.DS183:
                                        ParametrizeCCBuffersMFR4200(nodeId);
                                        break;
                                    case ESupportedCCType.DS180:
                                        ParametrizeCCBuffersERay(nodeId);
                                        break;
                                    case ESupportedCCType.eE_Ray_PFR37C5:
                                        ParametrizeCCBuffersERay(nodeId); 
                                        break;
                                }

                                // Runs over every controller in the bus configuration, which after
                                // the initial delete are the ones created in this run.
                                foreach (IObjectBase CController in this.busCfgData.Entities.CommunicationController.TopNodes)
                                {
                                    // Termination mode is 1 for DS181_PCC, DS181_QSC and
                                    // eE_Ray_PFR37C5 and 0 for DS181_FIUC, DS183 and DS180; any
                                    // other type leaves it as it is.
                                    switch (CCType)
                                    {
                                        case ESupportedCCType.DS181_PCC:
                                        case ESupportedCCType.DS181_QSC:
                                            TerminationMode.SetValue(CController, 1);
                                            break;
                                        case ESupportedCCType.DS181_FIUC:
                                            TerminationMode.SetValue(CController, 0);
                                            break;
                                        case ESupportedCCType.DS183:
                                            TerminationMode.SetValue(CController, 0);
                                            break;
                                        case ESupportedCCType.DS180:
                                            TerminationMode.SetValue(CController, 0);
                                            break;
                                        case ESupportedCCType.eE_Ray_PFR37C5:
                                            TerminationMode.SetValue(CController, 1);
                                            break;
                                    }

                                    if (CCType == ESupportedCCType.DS181_PCC || CCType == ESupportedCCType.DS181_FIUC)
                                    {
                                        //Re-Sort the buffers for measurement and simulation (MFR only!)
                                        IList<IObjectBase> BuffersForSimulation = new List<IObjectBase>();
                                        IList<IObjectBase> BuffersForMeasurement = new List<IObjectBase>();
                                        IList<IObjectBase> BuffersNotUsed = new List<IObjectBase>();
                                        IList<IObjectBase> BuffersForOffLine = new List<IObjectBase>();

                                        // LastMessageBufferInSegment1 holds the value written
                                        // during the DS181 rounds and serves as the split point of
                                        // the renumbering. A null value converts to 0.
                                        uint LPDUCount = Convert.ToUInt32(LastMessageBufferInSegment1.GetValue(CController), formatProvider);
                                        uint buffernumber;

                                        // Buffers are partitioned by that split and by direction.
                                        // Every non-producer direction counts as consumer here;
                                        // XCPRelevantSettings, which sets other directions, runs
                                        // later.
                                        foreach (IObjectBase buffer in ReLCC.IsParentOfBusCfgCCBuffer.Children(CController))
                                        {

                                            buffernumber = Convert.ToUInt32(BufferNumber.GetValue(buffer), formatProvider);
                                            EBufferDirection BufferDir = BufferDirection.GetValue(buffer).Value;

                                            // Inclusive bound: with a split of 2, buffer numbers
                                            // 0, 1 and 2 fall into the first block.
                                            if (buffernumber <= LPDUCount)
                                            {
                                                if (BufferDir == EBufferDirection.Producer)
                                                {
                                                    BuffersForMeasurement.Add(buffer);
                                                }
                                                else
                                                {
                                                    BuffersForSimulation.Add(buffer);
                                                }
                                            }
                                            else
                                            {
                                                if (BufferDir == EBufferDirection.Producer)
                                                {
                                                    BuffersForOffLine.Add(buffer);
                                                }
                                                else
                                                {
                                                    BuffersNotUsed.Add(buffer);
                                                }
                                            }
                                        }

                                        // The four lists are renumbered consecutively from 0:
                                        // producers in the first block, consumers in the first
                                        // block, producers beyond it, consumers beyond it. Example
                                        // with split 2: #0 consumer, #1 producer, #3 producer and
                                        // #4 consumer become 1, 0, 2 and 3.
                                        buffernumber = 0;
                                        foreach (IObjectBase buffer in BuffersForMeasurement)
                                        {
                                            BufferNumber.SetValue(buffer, buffernumber);
                                            ++buffernumber;
                                        }

                                        foreach (IObjectBase buffer in BuffersForSimulation)
                                        {
                                            BufferNumber.SetValue(buffer, buffernumber);
                                            ++buffernumber;
                                        }

                                        foreach (IObjectBase buffer in BuffersForOffLine)
                                        {
                                            BufferNumber.SetValue(buffer, buffernumber);
                                            ++buffernumber;
                                        }
                                        foreach (IObjectBase buffer in BuffersNotUsed)
                                        {
                                            BufferNumber.SetValue(buffer, buffernumber);
                                            ++buffernumber;
                                        }
                                    }

                                    if (CCType == ESupportedCCType.DS181_PCC)
                                    {
                                        //Perform a buffer renumbering: buffers with numbers greater than 59 are shifted by 4
                                        uint Buffernumber = 0;
                                        // Runs after the renumbering above, so it shifts the new
                                        // consecutive numbers; e.g. 58, 59, 60 and 61 become 58,
                                        // 59, 64 and 65, and 60 to 63 stay free.
                                        foreach (IObjectBase buffer in ReLCC.IsParentOfBusCfgCCBuffer.Children(CController))
                                        {
                                            Buffernumber = BufferNumber.GetValue(buffer).Value;
                                            if (Buffernumber > 59)
                                            {
                                                Buffernumber = Buffernumber + 4;
                                                BufferNumber.SetValue(buffer, Buffernumber);
                                            }
                                        }
                                    }
                                }

                                // Uses the first project settings node; its transmission mode must
                                // be set, or .Value throws.
                                IObjectBase projectSettings = this.busCfgData.Entities.ProjectSettings.TopNodes.First();
                                EBufferTransmissionMode transmissionMode = BufferTransmissionMode.GetValue(projectSettings).Value;
                                // Runs after numbering and before XCPRelevantSettings: it handles
                                // producer buffers only, and XCP buffers still count as producers
                                // at this point.
                                SetStaticTXBuffersTransmissionMode(nodeId, transmissionMode);
                                // Reads each buffer's triggering type, which AssignFrameToBuffer
                                // has already written.
                                SetFramesDisability(CCType);

                                // Turns some producer buffers into RequestedEventBuffer, so it
                                // comes after every step above that selects buffers by the
                                // Producer direction.
                                XCPRelevantSettings();

                                // True when at least one merge in OptimizeBufferBasedMemberships
                                // joined buffers of different directions.
                                if (MembershipDependencyDetected == true)
                                {
                                    m_SendMessage(MessageIDList.Info19_MembershipDependency, MessagePriority.Info, this, null);
                                }
                                                                
                                // Runs last because it rewrites the names, controller numbers and
                                // board numbers that CreateCC gave while controllers were still
                                // being created.
                                SortControllers(HILBoardType);      //sorts controller and board ID for ECCs with multiple controllers.
                            }

                        }
                    }
                }
            }

        }

        /// <summary>
        /// Bubble-sorts all controllers by their sorted port membership IDs, then gives them names,
        /// controller numbers and board numbers in that order through SetCCParameters. The slot
        /// prefix SetCCParameters returns is not checked here, so no board-number limit applies at
        /// this point.
        /// </summary>
        private void SortControllers(ESupportedBoardType HILBoardType)
        {
            // Distinct drops a controller that TopNodes lists twice, so each controller is
            // numbered once.
            IList<IObjectBase> ControllerList   = busCfgData.Entities.CommunicationController.TopNodes.Distinct().ToList();
            Dictionary<IObjectBase, IList<int>> ControllerMemberships = new Dictionary<IObjectBase, IList<int>>();
            IList<int> idList;

            foreach (IObjectBase controller in ControllerList)
            {
                idList = GetMembershipIdsByController(controller);
                ControllerMemberships.Add(controller, idList);
            }

            bool doSwap = true;


            {
                // Passes repeat until one pass swaps nothing. CompareMemberships returns -1 for
                // equal lists, so equal neighbours are never swapped and the loop ends.
                while (doSwap == true)
                {
                    doSwap = false;

                    for (int cc = 0; cc < ControllerList.Count - 1; cc++)
                    {
                        // Swaps neighbours when the left membership list compares greater, so
                        // controllers end up ordered by their lowest membership IDs; e.g. a
                        // controller with {0, 3} moves ahead of one with {1}.
                        if (CompareMemberships(ControllerMemberships[ControllerList[cc]], ControllerMemberships[ControllerList[cc + 1]]) > 0)
                        {
                            IObjectBase tmpController                       = ControllerList[cc];
                            ControllerList[cc]                              = ControllerList[cc + 1];
                            ControllerList[cc + 1]                          = tmpController;
                            doSwap                                          = true;
                        }
                    }     
                }
                {
                    // The position in the sorted list becomes the controller's number; e.g. with
                    // four controllers per board, the sixth controller (i = 5) gets board 1.
                    for (int i = 0; i < ControllerList.Count; i++)
                    {
                        SetCCParameters(ControllerList[i], i, HILBoardType);
                    }
                }
            }
        }
        /// <summary>
        /// Sorts both lists in place and compares them element by element: the first differing ID
        /// decides, and a first list longer than the second returns 1. Equal lists, or a first list
        /// that is a prefix of the second, return -1. E.g. {1, 3} vs {1, 2} gives 1; {1} vs {1, 2}
        /// gives -1. The casts need List&lt;int&gt; instances, which GetMembershipIdsByController
        /// supplies.
        /// </summary>
        private int CompareMemberships(IList<int> idList1, IList<int> idList2)
        {
            int ReturnValue             = -1;
            ((List<int>)idList1).Sort();
            ((List<int>)idList2).Sort();

            for (int i = 0; i < idList1.Count; i++)
            {
                if (i < idList2.Count)
                {
                    if (idList1[i] > idList2[i])
                    {
                        return 1;
                    }
                    else if (idList1[i] < idList2[i])
                    {
                        return -1;
                    }
                }
                else
                {
                    return 1;
                }
            }
            return ReturnValue;
        }

        /// <summary>
        /// Lists the distinct CCMembership values of the ports attached to the controller, in port
        /// order; a port without a membership counts as 0.
        /// </summary>
        private IList<int> GetMembershipIdsByController(IObjectBase controller)
        {
            IList<int> idList = new List<int>();
            IDataAccessor<int?> Membership = this.busCfgData.Entities.AbstractPort.Data.CCMembership;
            foreach (IObjectBase port in this.busCfgData.Entities.CommunicationController.Relations.IsParentOfBusCfgAbstractPort.Children(controller))
            {
                int id = Membership.GetValue(port) ?? default(int);
                if (!idList.Contains(id))
                {
                    idList.Add(id);
                }
            }
            return idList;
        }

        /// <summary>
        /// Merges buffer-based buffers that carry the same LPDUs. For each pair that matches, one
        /// buffer is kept, the other's frames and LPDUs are linked to it, and the other is deleted.
        /// Deletions wait until all pairs are compared, so the list indexed by the loops does not
        /// shrink meanwhile. Returns the memberships that owned deleted buffers.
        /// </summary>
        private IList<int> OptimizeBufferBasedMemberships(IList<IObjectBase> bufferBasedMembershipBuffers, SortedDictionary<int, IList<IObjectBase>> CCMembershipDictionary)
        {
            IdAccessor                                                                                  = this.busCfgData.Entities.Element.Data.Id;
            IBusCfgCCBufferRelations ReLCCBuffer                                                        = this.busCfgData.Entities.CCBuffer.Relations;
            IDataAccessor<EBufferDirection?> BufferDir                                                  = this.busCfgData.Entities.CCBuffer.Data.BufferDirection;
            IList<int> RemovedBufferMemberships                                                         = new List<int>();
            IList<IObjectBase> DeletedBuffers                                                           = new List<IObjectBase>();

            // Every unordered pair is compared once, with count1 always the earlier index.
            for (int count1 = 0; count1 < bufferBasedMembershipBuffers.Count - 1; count1++ )
            {
                IObjectBase buffer1                                                                     = bufferBasedMembershipBuffers[count1];
                for (int count2 = count1 + 1; count2 < bufferBasedMembershipBuffers.Count; count2++)
                {
                    IObjectBase buffer2                                                                 = bufferBasedMembershipBuffers[count2];
                    if(buffer1 != buffer2)
                    {
                        // check if they contain the same LPDUs
                        bool ContainsSameLPDUs                                                          = true;
                        foreach (IObjectBase LPDU in ReLCCBuffer.IsParentOfBusCfgLPDU.Children(buffer1))
                        {                            
                            if(ReLCCBuffer.IsParentOfBusCfgLPDU.Children(buffer2).Contains(LPDU) == false)
                            {
                                ContainsSameLPDUs                                                       = false;
                                break;
                            }
                        }

                        // The check is one-way: every LPDU of buffer1 must be in buffer2, while
                        // buffer2 may hold more; a buffer1 without LPDUs matches any buffer2.
                        if(ContainsSameLPDUs == true)
                        {
                            // By default the later buffer2 is removed and buffer1 kept. The swap
                            // below applies only when buffer2 is a producer and buffer1 a
                            // consumer, so a producer is kept over a consumer.
                            IObjectBase ConsumerBuffer                                                  = buffer2;
                            IObjectBase ProducerBuffer                                                  = buffer1;
                            EBufferDirection ConsumerBufferDir                                          = BufferDir.GetValue(ConsumerBuffer).Value;
                            EBufferDirection ProducerBufferDir;

                            if (ConsumerBufferDir == EBufferDirection.Producer)
                            {
                                ProducerBufferDir                                                       = BufferDir.GetValue(ProducerBuffer).Value;
                                if (ProducerBufferDir == EBufferDirection.Consumer)
                                {
                                    //swap consumer and producer
                                    ConsumerBuffer                                                      = buffer1;
                                    ProducerBuffer                                                      = buffer2;
                                    //something is wrong with membership dependency
                                    MembershipDependencyDetected                                        = true;
                                }
                            }

                            // Reread after a possible swap. When the two directions differ, one of
                            // the checks sets the flag; two buffers with the same direction merge
                            // without it, buffer2 being removed.
                            ConsumerBufferDir = BufferDir.GetValue(ConsumerBuffer).Value;
                            if (ConsumerBufferDir == EBufferDirection.Consumer)
                            {
                                ProducerBufferDir                                                       = BufferDir.GetValue(ProducerBuffer).Value;
                                if (ProducerBufferDir == EBufferDirection.Producer)
                                {
                                    //something is wrong with membership dependency
                                    MembershipDependencyDetected = true;
                                }
                            }

                            
                            // A buffer is merged into a kept buffer only the first time it is
                            // chosen for removal; a later match for the same buffer adds nothing.
                            if(DeletedBuffers.Contains(ConsumerBuffer) == false)
                            {
                                DeletedBuffers.Add(ConsumerBuffer);
                                // Only frames and LPDUs missing from the kept buffer are linked,
                                // so no duplicate links arise.
                                foreach(IObjectBase frame in ReLCCBuffer.IsParentOfBusCfgFrame.Children(ConsumerBuffer))
                                {
                                    if (ReLCCBuffer.IsParentOfBusCfgFrame.Children(ProducerBuffer).Contains(frame) == false)
                                    {
                                        ReLCCBuffer.IsParentOfBusCfgFrame.Add(frame, ProducerBuffer);
                                    }
                                }

                                foreach (IObjectBase LPDU in ReLCCBuffer.IsParentOfBusCfgLPDU.Children(ConsumerBuffer))
                                {
                                    if(ReLCCBuffer.IsParentOfBusCfgLPDU.Children(ProducerBuffer).Contains(LPDU) == false)
                                    {
                                        ReLCCBuffer.IsParentOfBusCfgLPDU.Add(LPDU, ProducerBuffer);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            foreach(IObjectBase buffer in DeletedBuffers)
            {
                // first collect the memberships of the deleted buffer
                foreach(int membership in CCMembershipDictionary.Keys)
                {
                    // Each buffer sits in the list of the membership it was created for, so this
                    // finds its membership; each ID is recorded once.
                    if(CCMembershipDictionary[membership].Contains(buffer))
                    {
                        if(!RemovedBufferMemberships.Contains(membership))
                        {
                            RemovedBufferMemberships.Add(membership);
                        }                        
                    }                    
                }
                
                // now delete the buffer out of its list and out of the configuration.
                bufferBasedMembershipBuffers.Remove(buffer);
                // The removed buffer's membership was recorded first, which is how the ports of
                // that membership still reach a controller through GetMembershipsFromControler.
                this.busCfgData.Entities.CCBuffer.Delete(buffer);

            }
            return RemovedBufferMemberships;
        }

        /// <summary>
        /// Splits the membership map into groups: all buffers of used buffer-based memberships form
        /// one group, all buffers of the used RX-pool membership -1 another, and every other
        /// membership a group of its own. Per-membership groups come first in ascending ID order,
        /// then the buffer-based group, then the RX-pool group; the last two are added even when
        /// empty, which gives them no rounds.
        /// </summary>
        private IList<int> CreateBufferGroupsToBeAssigned(ref IList<IList<IObjectBase>> BufferGroups, SortedDictionary<int, IList<IObjectBase>> CCMembershipDictionary)
        {
            IList<int>              RemovedBufferMemberships                            = null;

            IList<IObjectBase> BufferBasedBuffers = new List<IObjectBase>();
            IList<IObjectBase> RXPoolBuffers = new List<IObjectBase>();
            
            foreach (int Membership in CCMembershipDictionary.Keys)
            {
                // Checked before the RX-pool test; membership -1 can only match the RX-pool test,
                // since the buffer-based test returns false for it.
                if(IsMembershipBufferBasedAndIsUsedInConfiguration(Membership) == true)
                {
                    foreach(IObjectBase buffer in CCMembershipDictionary[Membership])
                    {
                        BufferBasedBuffers.Add(buffer);
                    }
                }
                else if(IsRXPoolMembershipAndIsUsedInConfiguration(Membership) == true)
                {
                    foreach (IObjectBase buffer in CCMembershipDictionary[Membership])
                    {
                        RXPoolBuffers.Add(buffer);
                    }
                }
                else if(IsMembershipBufferBasedAndIsUsedInConfiguration(Membership) == false)
                {                                        
                    // for all others buffers seperate lists need to be created
                    IList<IObjectBase> bufferList                                       = new List<IObjectBase>();

                    foreach (IObjectBase buffer in CCMembershipDictionary[Membership])
                    {
                        bufferList.Add(buffer);
                    }

                    BufferGroups.Add(bufferList);
                }
            }

            // Merging runs before the group is added, so the buffer-based group no longer holds
            // the deleted buffers.
            RemovedBufferMemberships = OptimizeBufferBasedMemberships(BufferBasedBuffers, CCMembershipDictionary);
            
            BufferGroups.Add(BufferBasedBuffers);   // add Buffers which contained only bufferbased memberships as one group
            BufferGroups.Add(RXPoolBuffers);        // add Buffers which contained only rx pool memberships as one group

            return RemovedBufferMemberships;
        }

        /// <summary>
        /// Decides whether a membership is buffer-based and in use through the ECU memberships
        /// under the first project settings node. A matching Tx or Rx ID counts when
        /// IsInConfiguration is set, a matching monitoring ID when IsInMonitoring is set. A counted
        /// match in mode Enabled, or any counted match for membership 0, yields true; mode Disabled
        /// returns false at once, even after an earlier true. Every ECU membership must have all
        /// read values set, or .Value throws.
        /// </summary>
        private bool IsMembershipBufferBasedAndIsUsedInConfiguration(int membership)
        {
            IBusCfgProjectSettingsRelations     ReLProjectSettings              = this.busCfgData.Entities.ProjectSettings.Relations;
            IDataAccessor<EECUDisableMode?>     ECUDisableMode                  = this.busCfgData.Entities.ECUMembership.Data.ECUDisableMode;
            IDataAccessor<int?>                 TxMembershipId                  = this.busCfgData.Entities.ECUMembership.Data.TxCCMembership;
            IDataAccessor<int?>                 RxMembershipId                  = this.busCfgData.Entities.ECUMembership.Data.RxCCMembership;
            IDataAccessor<int?>                 MonitoringMembershipId          = this.busCfgData.Entities.ECUMembership.Data.MonitoringCCMembership;
            IDataAccessor<Boolean?>             IsInConfiguration               = this.busCfgData.Entities.ECUMembership.Data.IsInConfiguration;
            IDataAccessor<Boolean?>             IsInMonitoring                  = this.busCfgData.Entities.ECUMembership.Data.IsInMonitoring;
            IObjectBase                         Project                         = this.busCfgData.Entities.ProjectSettings.TopNodes.First();
            bool                                ReturnValue                     = false;

            
            // -1 never counts as buffer-based; IsRXPoolMembershipAndIsUsedInConfiguration handles
            // that ID.
            if (membership != -1)
            {
                // One ECU membership can match through its Tx, Rx and monitoring IDs at once; the
                // checks run in that order.
                foreach (IObjectBase GroupMember in ReLProjectSettings.IsParentOfBusCfgECUMembership.Children(Project))
                {
                    EECUDisableMode Mode                                        = ECUDisableMode.GetValue(GroupMember).Value;

                    int TxID                                                    = TxMembershipId.GetValue(GroupMember).Value;
                    int RxID                                                    = RxMembershipId.GetValue(GroupMember).Value;
                    int MonitorID                                               = MonitoringMembershipId.GetValue(GroupMember).Value;

                    bool ConfigFlag                                             = IsInConfiguration.GetValue(GroupMember).Value;
                    bool MonitorFlag                                            = IsInMonitoring.GetValue(GroupMember).Value;

                    if (TxID == membership)
                    {
                        if (ConfigFlag == true)
                        {
                            if (Mode == EECUDisableMode.Enabled || membership == 0)
                            {
                                ReturnValue                                     = true;
                            }
                            else if (Mode == EECUDisableMode.Disabled)
                            {
                                ReturnValue                                     = false;
                                break;
                            }
                        }

                    }

                    if (RxID == membership)
                    {
                        if (ConfigFlag == true)
                        {
                            if (Mode == EECUDisableMode.Enabled || membership == 0)
                            {
                                ReturnValue                                     = true;
                            }
                            else if (Mode == EECUDisableMode.Disabled)
                            {
                                ReturnValue                                     = false;
                                break;
                            }
                        }
                    }
                    

                    // The monitoring match uses IsInMonitoring instead of IsInConfiguration, with
                    // the same mode rules.
                    if (MonitorID == membership)
                    {
                        if (MonitorFlag == true)
                        {
                            if (Mode == EECUDisableMode.Enabled || membership == 0)
                            {
                                ReturnValue                                     = true;
                            }
                            else if (Mode == EECUDisableMode.Disabled)
                            {
                                ReturnValue                                     = false;
                                break;
                            }
                        }
                    }                    
                }

            }

            return ReturnValue;
        }

        /// <summary>
        /// Returns true only for membership -1, when some ECU membership has Rx ID -1 with
        /// IsInConfiguration set or monitoring ID -1 with IsInMonitoring set. The disable mode does
        /// not affect the result, but every read value must still be set, since .Value is taken for
        /// each member.
        /// </summary>
        private bool IsRXPoolMembershipAndIsUsedInConfiguration(int membership)
        {
            IBusCfgProjectSettingsRelations     ReLProjectSettings              = this.busCfgData.Entities.ProjectSettings.Relations;
            IDataAccessor<EECUDisableMode?>     ECUDisableMode                  = this.busCfgData.Entities.ECUMembership.Data.ECUDisableMode;
            IDataAccessor<int?>                 TxMembershipId                  = this.busCfgData.Entities.ECUMembership.Data.TxCCMembership;
            IDataAccessor<int?>                 RxMembershipId                  = this.busCfgData.Entities.ECUMembership.Data.RxCCMembership;
            IDataAccessor<int?>                 MonitoringMembershipId          = this.busCfgData.Entities.ECUMembership.Data.MonitoringCCMembership;
            IDataAccessor<Boolean?>             IsInConfiguration               = this.busCfgData.Entities.ECUMembership.Data.IsInConfiguration;
            IDataAccessor<Boolean?>             IsInMonitoring                  = this.busCfgData.Entities.ECUMembership.Data.IsInMonitoring;
            IObjectBase                         Project                         = this.busCfgData.Entities.ProjectSettings.TopNodes.First();
            bool                                ReturnValue                     = false;

            
            if (membership == -1)
            {
                foreach (IObjectBase GroupMember in ReLProjectSettings.IsParentOfBusCfgECUMembership.Children(Project))
                {
                    EECUDisableMode Mode                                        = ECUDisableMode.GetValue(GroupMember).Value;

                    int TxID                                                    = TxMembershipId.GetValue(GroupMember).Value;
                    int RxID                                                    = RxMembershipId.GetValue(GroupMember).Value;
                    int MonitorID                                               = MonitoringMembershipId.GetValue(GroupMember).Value;

                    bool ConfigFlag                                             = IsInConfiguration.GetValue(GroupMember).Value;
                    bool MonitorFlag                                            = IsInMonitoring.GetValue(GroupMember).Value;

                    if (RxID == membership)
                    {
                        if (ConfigFlag == true)
                        {
                            ReturnValue                                         = true;
                        }
                    }


                    if (MonitorID == membership)
                    {
                        if (MonitorFlag == true)
                        {
                            ReturnValue                                         = true;
                        }
                    }
                }

            }

            return ReturnValue;
        }
        /// <summary>
        /// Collects the memberships of all buffers on the controller by searching every membership
        /// list. If none of them is a non-buffer-based one, the memberships of merged-away buffers
        /// are added too, so each controller filled from the buffer-based group, and one whose
        /// buffers sit in no list, receives them.
        /// </summary>
        private IList<int> GetMembershipsFromControler(IObjectBase CC, SortedDictionary<int, IList<IObjectBase>> CCMembershipDictionary, IList<int> RemovedBufferMemberships)
        {
            IBusCfgCommunicationControllerRelations RelCC = this.busCfgData.Entities.CommunicationController.Relations;
            IList<int> MembershipList                                       = new List<int>();
            bool IsNotBufferBased                                           = false;
            
            foreach(IObjectBase Buffer in RelCC.IsParentOfBusCfgCCBuffer.Children(CC))
            {
                foreach (int Membership in CCMembershipDictionary.Keys)
                {
                    if (CCMembershipDictionary[Membership].Contains(Buffer))
                    {
                        if (!MembershipList.Contains(Membership))
                        {
                            MembershipList.Add(Membership);
                            if (IsMembershipBufferBasedAndIsUsedInConfiguration(Membership) == false)
                            {
                                IsNotBufferBased = true;                                
                            }
                        }
                    }
                }
            }
            
            if(IsNotBufferBased == false)
            {
                foreach (int Membership in RemovedBufferMemberships)
                {
                     if (!MembershipList.Contains(Membership))
                     {
                        MembershipList.Add(Membership);
                     }
                }
            }

            return MembershipList;
        }

        /// <summary>
        /// Links every in port and out port whose CCMembership equals one of the given IDs to the
        /// controller; ports are searched across the whole bus configuration for each ID.
        /// </summary>
        private void AssignPortsToController(IList<int> Memberships, IObjectBase CC)
        {
            IdAccessor                                                                              = this.busCfgData.Entities.Element.Data.Id;
            IDataAccessor<int?>                     CCMembership                                    = this.busCfgData.Entities.AbstractPort.Data.CCMembership;
            IBusCfgCommunicationControllerRelations ReLCC                                           = this.busCfgData.Entities.CommunicationController.Relations;

            foreach (int Membership in Memberships)
            {
                foreach (IObjectBase InPort in this.busCfgData.Entities.InPort.TopNodes)
                {
                    int? memberShipId   = CCMembership.GetValue(InPort);

                    // Nullable Equals with a boxed int compares the values, so a port without a
                    // membership returns false here.
                    if (memberShipId.Equals(Membership))
                    {
                        ReLCC.IsParentOfBusCfgInPort.Add(InPort, CC);
                    }
                }

                foreach (IObjectBase OutPort in this.busCfgData.Entities.OutPort.TopNodes)
                {
                    if (CCMembership.GetValue(OutPort).Equals(Membership))
                    {
                        ReLCC.IsParentOfBusCfgOutPort.Add(OutPort, CC);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the transmission mode of producer buffers in the static segment, that is with a
        /// slot ID not above the cluster's static slot count, on every controller of the ECU.
        /// Buffers whose first LPDU is XCP-configured get the fixed trigger mode, the others the
        /// given mode; consumer and dynamic buffers keep theirs. E.g. with 40 static slots, a
        /// producer in slot 40 is changed and one in slot 41 is not.
        /// </summary>
        public void SetStaticTXBuffersTransmissionMode(String nodeId, EBufferTransmissionMode transmissionMode)
        {
            IDataAccessor<uint?> GNumberOfStaticSlots                                 = this.busCfgData.Entities.Cluster.Data.GNumberOfStaticSlots;
            IDataAccessor<EBufferDirection?> BufferDirection                          = this.busCfgData.Entities.CCBuffer.Data.BufferDirection;
            IDataAccessor<EBufferTransmissionMode?> BufferTransmissionMode            = this.busCfgData.Entities.CCBuffer.Data.BufferTransmissionMode;
            IDataAccessor<int?> SlotId                                                = this.busCfgData.Entities.CCBuffer.Data.SlotId;
            IBusCfgECURelations ReLECU                                                = this.busCfgData.Entities.ECU.Relations;
            IBusCfgCommunicationControllerRelations ReLCC                             = this.busCfgData.Entities.CommunicationController.Relations;
            IBusCfgCCBufferRelations ReLCCBuffer                                      = this.busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations ReLPDU                                               = this.busCfgData.Entities.LPDU.Relations;

            // The node is checked here as well; the static slot count comes from the ECU's first
            // cluster.
            if (!this.busCfgData.Entities.ECU.ContainsEntity(nodeId))
            {
                throw new EntityDoesNotExistException(nodeId);
            }

            IObjectBase ECU                                                           = this.busCfgData.Entities.ECU.GetEntity(nodeId);
            IObjectBase Cluster                                                       = ReLECU.IsChildOfBusCfgCluster.Children(ECU).First();
            uint GCC1StaticSlots                                                      = Convert.ToUInt32(GNumberOfStaticSlots.GetValue(Cluster), formatProvider);                         


            foreach (IObjectBase CommunicationController in ReLECU.IsParentOfBusCfgCommunicationController.Children(ECU))
            {
                foreach (IObjectBase Buffer in ReLCC.IsParentOfBusCfgCCBuffer.Children(CommunicationController))
                {
                    if (BufferDirection.GetValue(Buffer).Value == EBufferDirection.Producer)
                    {
                        // A missing slot ID converts to 0 and is treated as static.
                        uint SlotID = Convert.ToUInt32(SlotId.GetValue(Buffer), formatProvider);
                        if (SlotID <= GCC1StaticSlots)
                        {
                            // Only the buffer's first LPDU is checked; a buffer without LPDUs gets
                            // the given mode.
                            if (ReLCCBuffer.IsParentOfBusCfgLPDU.Children(Buffer).Any())
                            {
                                IObjectBase LPDU                                              = ReLCCBuffer.IsParentOfBusCfgLPDU.Children(Buffer).First();
                                IObjectBase ECULPDU                                           = ReLPDU.ECULPDURef.Children(LPDU).First();
                                if (IsLPDUXCPRuntimeConfiguredAndIsUsedForXCP(ECULPDU) == true)
                                {
                                    //XCP on IP needs to set manually to TriggerModeAlwaysAtSubsequentStaticSlotBoundary                                        
                                    BufferTransmissionMode.SetValue(Buffer, EBufferTransmissionMode.TriggerModeAlwaysAtSubsequentStaticSlotBoundary);
                                }
                                else
                                {
                                    BufferTransmissionMode.SetValue(Buffer, transmissionMode);
                                }
                            }
                            else
                            {
                                BufferTransmissionMode.SetValue(Buffer, transmissionMode);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Sets both disable flags to false on every frame and every LPDU in the bus configuration.
        /// </summary>
        private void ResetFramesDisability()
        {

            IDataAccessor<bool?>                            FrameIsSoftwareDisable          = this.busCfgData.Entities.Frame.Data.IsSWDisableable;
            IDataAccessor<bool?>                            FrameIsHardwareDisable          = this.busCfgData.Entities.Frame.Data.IsHWDisableable;
            IDataAccessor<bool?>                            LPDUIsSoftwareDisable           = this.busCfgData.Entities.LPDU.Data.IsSWDisableable;
            IDataAccessor<bool?>                            LPDUIsHardwareDisable           = this.busCfgData.Entities.LPDU.Data.IsHWDisableable;
            {
                foreach (IObjectBase Frame in this.busCfgData.Entities.Frame.TopNodes)
                {
                    FrameIsSoftwareDisable.SetValue(Frame, false);
                    FrameIsHardwareDisable.SetValue(Frame, false);                    
                }
            }
            {
                foreach (IObjectBase LPDU in this.busCfgData.Entities.LPDU.TopNodes)
                {
                    LPDUIsSoftwareDisable.SetValue(LPDU, false);
                    LPDUIsHardwareDisable.SetValue(LPDU, false); 
                }
            }
        }

        /// <summary>
        /// Sets the disable flags of each frame and LPDU linked to a buffer from that buffer's
        /// triggering type. For the six static-type triggering values the software flag is set, and
        /// outside DS183 the hardware flag is set only for items whose key frame type is e_Null.
        /// Any other triggering type clears both flags. An item linked to several buffers ends with
        /// the flags of the last buffer visited.
        /// </summary>
        private void SetFramesDisability(ESupportedCCType CCType)
        {
            IDataAccessor<EFrameTriggeringType?> FrameTriggeringType                = this.busCfgData.Entities.CCBuffer.Data.FrameTriggeringType;
            IDataAccessor<bool?> FrameIsSoftwareDisable                             = this.busCfgData.Entities.Frame.Data.IsSWDisableable;
            IDataAccessor<bool?> FrameIsHardwareDisable                             = this.busCfgData.Entities.Frame.Data.IsHWDisableable;
            IDataAccessor<EFlexRayKeySlotType?> FrameFlexRayKeyFrameType            = this.busCfgData.Entities.Frame.Data.FlexRayKeyFrameType;
            IDataAccessor<bool?> LPDUIsSoftwareDisable                              = this.busCfgData.Entities.LPDU.Data.IsSWDisableable;
            IDataAccessor<bool?> LPDUIsHardwareDisable                              = this.busCfgData.Entities.LPDU.Data.IsHWDisableable;
            IDataAccessor<EFlexRayKeySlotType?> LPDUFlexRayKeyFrameType             = this.busCfgData.Entities.LPDU.Data.FlexRayKeyFrameType;
            IBusCfgCCBufferRelations ReLCCBuffer                                    = this.busCfgData.Entities.CCBuffer.Relations;

            {
                foreach (IObjectBase Buffer in this.busCfgData.Entities.CCBuffer.TopNodes)
                {
                    {
                        foreach (IObjectBase Frame in ReLCCBuffer.IsParentOfBusCfgFrame.Children(Buffer))
                        {

                            if (FrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.STATIC ||
                            FrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.TransmitTriggeredWithNexMatch ||
                            FrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.DoubleTransmitTriggered ||
                            FrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.TransmitTriggeredWithCycleMatch ||
                            FrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.DoubleTransmitTriggeredWithNexMatch ||
                            FrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.DoubleTransmitTriggeredWithCycleMatch)
                            {
                                FrameIsSoftwareDisable.SetValue(Frame, true);

                                // For DS183 the hardware flag is left as it is, which after
                                // ResetFramesDisability is false unless another buffer set it.
                                if (CCType != ESupportedCCType.DS183)
                                {
                                    if (FrameFlexRayKeyFrameType.GetValue(Frame) == EFlexRayKeySlotType.e_Null)
                                    {
                                        FrameIsHardwareDisable.SetValue(Frame, true);
                                    }
                                    else
                                    {
                                        FrameIsHardwareDisable.SetValue(Frame, false);
                                    }
                                }
                            }
                            else
                            {
                                FrameIsSoftwareDisable.SetValue(Frame, false);
                                FrameIsHardwareDisable.SetValue(Frame, false);                                                               
                            }
                        }
                    }
                    {
                        // The LPDU flags follow the same rules as the frame flags above, using the
                        // LPDU's own key frame type.
                        foreach (IObjectBase LPDU in ReLCCBuffer.IsParentOfBusCfgLPDU.Children(Buffer))
                        {
                            if (FrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.STATIC ||
                            FrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.TransmitTriggeredWithNexMatch ||
                            FrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.DoubleTransmitTriggered ||
                            FrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.TransmitTriggeredWithCycleMatch ||
                            FrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.DoubleTransmitTriggeredWithNexMatch ||
                            FrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.DoubleTransmitTriggeredWithCycleMatch)
                            {
                                LPDUIsSoftwareDisable.SetValue(LPDU, true);

                                if (CCType != ESupportedCCType.DS183)
                                {
                                    if (LPDUFlexRayKeyFrameType.GetValue(LPDU) == EFlexRayKeySlotType.e_Null)
                                    {
                                        LPDUIsHardwareDisable.SetValue(LPDU, true);
                                    }
                                    else
                                    {
                                        LPDUIsHardwareDisable.SetValue(LPDU, false);
                                    }
                                }
                            }
                            else
                            {
                                LPDUIsSoftwareDisable.SetValue(LPDU, false);
                                LPDUIsHardwareDisable.SetValue(LPDU, false);                                
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns the distinct CCMembership IDs of the LPDU's out ports (direction true) or in
        /// ports (direction false), counting only ports that belong to a communication task. A port
        /// without a membership yields 0, since Convert.ToInt32 turns null into 0. E.g. out ports
        /// with memberships 2, 2 and 5 give {2, 5}.
        /// </summary>
        private IList<int> CollectCCMemberships(bool direction, IObjectBase LPDU)
        {
            bool                                    bDirection                  = true;
            IBusCfgLPDURelations                    RelLPDU                     = this.busCfgData.Entities.LPDU.Relations;
            IBusCfgAbstractPortRelations            ReLPorts                    = this.busCfgData.Entities.AbstractPort.Relations;
            IDataAccessor<int?>                     CCMembership                = this.busCfgData.Entities.AbstractPort.Data.CCMembership;
            IList<int>                              TempMemberships             = new List<int>();
            IList<IObjectBase>                      Ports;


            if (direction == false)
            {
                Ports                                                               = RelLPDU.IsChildOfBusCfgInPort.Children(LPDU).ToList();
            }
            else if (direction == bDirection)
            {
                Ports                                                               = RelLPDU.IsChildOfBusCfgOutPort.Children(LPDU).ToList();
            }
            else
            {
                Ports                                                               = null;
            }

            foreach (IObjectBase port in Ports)
            {
                // Ports without a communication task are ignored, so an LPDU with only such ports
                // gets no buffer in that direction.
                if (ReLPorts.IsChildOfBusCfgCommunicationTask.Children(port).Any())
                {
                    int Membership                                                  = Convert.ToInt32(CCMembership.GetValue(port));
                    if (!TempMemberships.Contains(Membership))
                    {
                        TempMemberships.Add(Membership);
                    }
                }
            }

            return TempMemberships;
        }

        /// <summary>
        /// Counts buffers that still have no BufferNumber; the caller compares this with the list
        /// size to detect a round in which nothing was placed.
        /// </summary>
        private uint BuffersWhichCanNotBeAssigned(IList<IObjectBase> buffers)
        {
            IDataAccessor<uint?> BufferNumber = this.busCfgData.Entities.CCBuffer.Data.BufferNumber;
            uint counter = 0;
            foreach (IObjectBase Buffer in buffers)
            {
                if (!(BufferNumber.GetValue(Buffer).HasValue))
                {
                    ++counter;
                }
            }
            return counter;
        }

        /// <summary>
        /// Reorders the buffers so that slot IDs used by more buffers come first, keeping all
        /// buffers of one slot together in their previous relative order. Ties in count go to the
        /// lower slot ID, because SortedList keeps keys ascending and the first match is taken.
        /// E.g. slots 10, 20, 20, 30, 20, 10 give counts 10:2, 20:3, 30:1 and the order 20, 20, 20,
        /// 10, 10, 30.
        /// </summary>
        private void SortBuffersAgainstUsedSlotID(ref IList<IObjectBase> buffers)
        {
            IBusCfgCCBufferRelations ReLCCBuffer        = this.busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations ReLLPDU                = this.busCfgData.Entities.LPDU.Relations;
            // Slot IDs come from the K-matrix LPDU referenced by the buffer's first HIL LPDU; each
            // buffer needs such an LPDU and reference, or First throws.
            IDataAccessor<int?> LPDUSlotID              = this.kMatrixData.Entities.LPDU.Data.SlotId;            
            IList<IObjectBase> tmpBuffers               = new List<IObjectBase>();
            SortedList<uint, uint> slotIDMap            = new SortedList<uint, uint>();
            ArrayList frequency                         = new ArrayList();


            //create a slotID to frequency map
            foreach (IObjectBase Buffer in buffers)
            {
                IObjectBase LPDU                        = ReLCCBuffer.IsParentOfBusCfgLPDU.Children(Buffer).First();
                IObjectBase ECULPDU                     = ReLLPDU.ECULPDURef.Children(LPDU).First();
                uint SlotId                             = Convert.ToUInt32(LPDUSlotID.GetValue(ECULPDU), formatProvider);

                // An existing key's count is replaced by removing and re-adding it with the
                // incremented value.
                if (slotIDMap.ContainsKey(SlotId))
                {
                    uint tmpFrequency;
                    if (slotIDMap.TryGetValue(SlotId, out tmpFrequency))
                    {
                        tmpFrequency++;
                        slotIDMap.Remove(SlotId);
                        slotIDMap.Add(SlotId, tmpFrequency);
                    }
                }
                else
                {
                    slotIDMap.Add(SlotId, 1);
                }
            }

            //get the unique frequency list            
            foreach (uint cnt in slotIDMap.Values)
            {
                frequency.Add(cnt);
            }
            //sort the frequencies
            frequency.Sort();
            // Ascending sort then Reverse gives counts in descending order, e.g. 1, 3, 2 becomes
            // 3, 2, 1; equal counts stay as separate entries, one per slot.
            frequency.Reverse();
            //change the original buffers
            foreach (uint freq in frequency)
            {
                // For each count, the first slot still in the map with that count is chosen and
                // all its buffers are appended; removing that slot afterwards lets the next equal
                // count pick the next slot.
                int key = -1;
                foreach (uint value in slotIDMap.Values)
                {
                    if (freq == value)
                    {
                        foreach (IObjectBase buffer in buffers)
                        {

                            IObjectBase LPDU            = ReLCCBuffer.IsParentOfBusCfgLPDU.Children(buffer).First();
                            IObjectBase ECULPDU         = ReLLPDU.ECULPDURef.Children(LPDU).First();
                            uint LPDUSlotId             = Convert.ToUInt32(LPDUSlotID.GetValue(ECULPDU), formatProvider);

                            // IndexOfValue returns the first slot with this count, the same slot
                            // the enclosing loop stopped at, so only that slot's buffers are
                            // taken.
                            if (LPDUSlotId == slotIDMap.Keys[slotIDMap.IndexOfValue(value)])
                            {
                                key                     = Convert.ToInt32(LPDUSlotId);
                                tmpBuffers.Add(buffer);
                            }
                        }
                        break;
                    }
                }

                // key stays -1 only if no buffer matched, in which case nothing is removed.
                if (key > -1)
                {
                    slotIDMap.Remove(Convert.ToUInt32(key));
                }
            }

            //copy the array            
            buffers.Clear();
            // The list object itself is cleared and refilled rather than replaced.
            foreach (IObjectBase buffer in tmpBuffers)
            {
                buffers.Add(buffer);
            }
            tmpBuffers.Clear();
        }

        /// <summary>
        /// Splits the buffers into those whose slot ID is at most lastStaticSlotID, then those
        /// above it, each part keeping its previous order. E.g. with 50 static slots, slots 60, 10,
        /// 70, 20 become 10, 20, 60, 70.
        /// </summary>
        private void SortBuffersAgainstCommunicationPart(ref IList<IObjectBase> buffers, uint lastStaticSlotID)
        {
            IBusCfgCCBufferRelations ReLCCBuffer            = this.busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations ReLLPDU                    = this.busCfgData.Entities.LPDU.Relations;
            IDataAccessor<int?> LPDUSlotID                  = this.kMatrixData.Entities.LPDU.Data.SlotId;                 
            IList<IObjectBase> tmpBuffers                   = new List<IObjectBase>();

            {
                //get all buffers which are part of the static part
                foreach (IObjectBase Buffer in buffers)
                {
                    IObjectBase LPDU                        = ReLCCBuffer.IsParentOfBusCfgLPDU.Children(Buffer).First();
                    IObjectBase ECULPDU                     = ReLLPDU.ECULPDURef.Children(LPDU).First();
                    uint SlotID                             = Convert.ToUInt32(LPDUSlotID.GetValue(ECULPDU), formatProvider);

                    if (SlotID <= lastStaticSlotID)
                    {
                        tmpBuffers.Add(Buffer);
                    }
                }

            }
            
            {
                //get all buffers which are part of the dynamic part
                foreach (IObjectBase Buffer in buffers)
                {
                    IObjectBase LPDU                        = ReLCCBuffer.IsParentOfBusCfgLPDU.Children(Buffer).First();
                    IObjectBase ECULPDU                     = ReLLPDU.ECULPDURef.Children(LPDU).First();
                    uint SlotID                             = Convert.ToUInt32(LPDUSlotID.GetValue(ECULPDU), formatProvider);
                    if (SlotID > lastStaticSlotID)
                    {
                        tmpBuffers.Add(Buffer);
                    }
                }
            }

            //copy the array
            buffers.Clear();
            foreach (IObjectBase buffer in tmpBuffers)
            {
                buffers.Add(buffer);
            }
            tmpBuffers.Clear();
        }

        /// <summary>
        /// Links the HIL LPDU and those of its frames that belong to a communication task to the
        /// buffer, then copies slot ID, buffering type, triggering type, payload length and cycle
        /// filter from the K-matrix LPDU and frame. Direction 1 also links the second-channel
        /// partner of an LPDU that sends on both channels. The HIL LPDU needs a K-matrix LPDU
        /// reference with a K-matrix frame, or First throws.
        /// </summary>
        private void AssignFrameToBuffer(String nodeId, IObjectBase Buffer, IObjectBase HILLPDU, ESupportedCCType CCType, uint direction)
        {
            IDataAccessor<bool?> LPDUIsSendingOnBothChannels                                = this.busCfgData.Entities.LPDU.Data.CommonTXBufferMode;
            IDataAccessor<int?> BufferSlotId                                                = this.busCfgData.Entities.CCBuffer.Data.SlotId;
            IDataAccessor<int?> LPDUSlotId                                                  = this.kMatrixData.Entities.LPDU.Data.SlotId;
            IDataAccessor<EBufferingType?> BuffertingType;
            IDataAccessor<bool?> BufferInterruptEnable                                      = this.busCfgData.Entities.CCBuffer.Data.BufferInterruptEnable;
            IDataAccessor<EFrameTriggeringType?> KMFrameKanal1TriggeringType                = this.kMatrixData.Entities.Frame.Data.FrameTriggeringType;
            IDataAccessor<EFrameTriggeringType?> KMFrameKanal2TriggeringType                = this.kMatrixData.Entities.Frame.Data.FrameTriggeringTypeCh2;
            IDataAccessor<EFrameTriggeringType?> BufferFrameTriggeringType                  = this.busCfgData.Entities.CCBuffer.Data.FrameTriggeringType;
            IDataAccessor<EFrameContentType?> BufferFrameContents                           = this.busCfgData.Entities.CCBuffer.Data.FrameContents;
            IDataAccessor<uint?> BufferPayloadLength                                        = this.busCfgData.Entities.CCBuffer.Data.PayloadLength;
            IDataAccessor<uint?> KMLPDUPayloadLength                                        = this.kMatrixData.Entities.LPDU.Data.PayloadLength;
            IDataAccessor<uint?> ClusterPayloadLength                                       = this.busCfgData.Entities.Cluster.Data.GPayloadLengthStatic;
            IDataAccessor<uint?> BufferCycleCountMask                                       = this.busCfgData.Entities.CCBuffer.Data.CycleCountMask;
            IDataAccessor<uint?> BufferCycleCountValue                                      = this.busCfgData.Entities.CCBuffer.Data.CycleCountValue;
            IDataAccessor<bool?> BufferCycleFilteringEnable                                 = this.busCfgData.Entities.CCBuffer.Data.CycleFilteringEnable;
            IDataAccessor<int?> KMFrameBaseCycle                                            = this.kMatrixData.Entities.LPDU.Data.BaseCycle;
            IDataAccessor<int?> KMFrameCycleRepetition                                      = this.kMatrixData.Entities.LPDU.Data.CycleRepetition;
            IdAccessor                                                                      = this.busCfgData.Entities.Element.Data.Id;
            IBusCfgECURelations ReLECU                                                      = this.busCfgData.Entities.ECU.Relations;
            IBusCfgCCBufferRelations ReLCCBuffer                                            = this.busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations ReLHILLPDU                                                 = this.busCfgData.Entities.LPDU.Relations;
            IBusCfgFrameRelations ReLHILFrame                                               = this.busCfgData.Entities.Frame.Relations;
            IKMatrixLPDURelations ReLKMLPDU                                                 = this.kMatrixData.Entities.LPDU.Relations;

            if (!this.busCfgData.Entities.ECU.ContainsEntity(nodeId))
            {
                throw new EntityDoesNotExistException(nodeId);
            }

            IObjectBase ECU                                                                 = this.busCfgData.Entities.ECU.GetEntity(nodeId);
            IObjectBase Cluster                                                             = this.busCfgData.Entities.ECU.Relations.IsChildOfBusCfgCluster.Children(ECU).First();

            // The LPDU is linked whether or not it belongs to a communication task; only its
            // frames are filtered.
            ReLCCBuffer.IsParentOfBusCfgLPDU.Add(HILLPDU, Buffer);
            foreach (IObjectBase Frame in ReLHILLPDU.IsParentOfBusCfgFrame.Children(HILLPDU))
            {
                if (ReLHILFrame.IsChildOfBusCfgCommunicationTask.Children(Frame).Any())
                {
                    ReLCCBuffer.IsParentOfBusCfgFrame.Add(Frame, Buffer);
                }
            }

            // CommonTXBufferMode must be set on the LPDU, or .Value throws.
            if (LPDUIsSendingOnBothChannels.GetValue(HILLPDU).Value == true)
            {
                if (direction == 1)
                {
                    IObjectBase releaseHILLPDUChannel2          = ReLHILLPDU.RelatedHILLPDUOnTheSecondChannel.Children(HILLPDU).First();
                    
                    // The partner and its frames are linked only if the partner itself belongs to
                    // a communication task; each of its frames is filtered as for the first LPDU.
                    if (ReLHILLPDU.IsChildOfBusCfgCommunicationTask.Children(releaseHILLPDUChannel2).Any())
                    {

                        ReLCCBuffer.IsParentOfBusCfgLPDU.Add(releaseHILLPDUChannel2, Buffer);

                        foreach (IObjectBase Frame in ReLHILLPDU.IsParentOfBusCfgFrame.Children(releaseHILLPDUChannel2))
                        {
                            if (ReLHILFrame.IsChildOfBusCfgCommunicationTask.Children(Frame).Any())
                            {
                                ReLCCBuffer.IsParentOfBusCfgFrame.Add(Frame, Buffer);
                            }
                        }
                    }
                }
            }
            

            {
                
                IObjectBase CorrespondingKMLPDUID                                           = ReLHILLPDU.ECULPDURef.Children(HILLPDU).First();

                // The buffer takes the slot ID of the K-matrix LPDU, not a value of the HIL LPDU.
                BufferSlotId.SetValue(Buffer, LPDUSlotId.GetValue(CorrespondingKMLPDUID));

                // Exactly two linked frames, e.g. one frame per channel of an LPDU sending on
                // both, give double buffering; any other count gives single.
                if (ReLCCBuffer.IsParentOfBusCfgFrame.Children(Buffer).Count() == 2)
                {
                    BuffertingType                                                          = this.busCfgData.Entities.CCBuffer.Data.BufferingType;
                    BuffertingType.SetValue(Buffer, EBufferingType.Double);
                }
                else
                {
                    BuffertingType                                                          = this.busCfgData.Entities.CCBuffer.Data.BufferingType;
                    BuffertingType.SetValue(Buffer, EBufferingType.Single);
                }

                BufferInterruptEnable.SetValue(Buffer, false);
                {
                    // Only the first K-matrix frame of the LPDU supplies the triggering type.
                    IObjectBase CorrespondingKMFrameID                                      = ReLKMLPDU.IsParentOfKMatrixFrame.Children(CorrespondingKMLPDUID).First();
                    {
                        {

                            // If channel 1 is absolutely scheduled, the channel 2 triggering type
                            // is used instead; the accessor is a local variable, so the switch
                            // lasts for this call only.
                            if (KMFrameKanal1TriggeringType.GetValue(CorrespondingKMFrameID) == EFrameTriggeringType.AbsolutelyScheduled)
                            {
                                KMFrameKanal1TriggeringType = KMFrameKanal2TriggeringType;
                            }
                            BufferFrameTriggeringType.SetValue(Buffer, KMFrameKanal1TriggeringType.GetValue(CorrespondingKMFrameID));

                            BufferFrameContents.SetValue(Buffer, EFrameContentType.Default);

                            // For the six static-type triggering values the payload is the
                            // cluster's static payload length, except on DS180 and eE_Ray_PFR37C5,
                            // which use the LPDU's own length halved; other triggering types
                            // always use the halved length.
                            if (BufferFrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.STATIC ||
                                BufferFrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.TransmitTriggeredWithNexMatch ||
                                BufferFrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.DoubleTransmitTriggered ||
                                BufferFrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.TransmitTriggeredWithCycleMatch ||
                                BufferFrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.DoubleTransmitTriggeredWithNexMatch ||
                                BufferFrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.DoubleTransmitTriggeredWithCycleMatch)
                            {
                                if (CCType == ESupportedCCType.DS180 || CCType == ESupportedCCType.eE_Ray_PFR37C5)
                                {
                                    // Halved and rounded up: an LPDU payload of 7 gives 4, 8 gives
                                    // 4. A missing payload converts to 0.
                                    double paylaodLength = Convert.ToDouble(KMLPDUPayloadLength.GetValue(CorrespondingKMLPDUID), formatProvider);
                                    BufferPayloadLength.SetValue(Buffer, Convert.ToUInt32(Math.Ceiling(paylaodLength / 2.0), formatProvider));
                                }
                                else
                                {                                    
                                    BufferPayloadLength.SetValue(Buffer, Convert.ToUInt32(ClusterPayloadLength.GetValue(Cluster), formatProvider));
                                }
                            }
                            else
                            {
                                double paylaodLength = Convert.ToDouble(KMLPDUPayloadLength.GetValue(CorrespondingKMLPDUID), formatProvider);
                                BufferPayloadLength.SetValue(Buffer, Convert.ToUInt32(Math.Ceiling(paylaodLength / 2.0), formatProvider));
                            }

                            // Cycle filtering: the value is the base cycle and the mask is the
                            // repetition minus 1; e.g. base cycle 1 and repetition 4 give value 1
                            // and mask 3.
                            BufferCycleCountValue.SetValue(Buffer, Convert.ToUInt32(KMFrameBaseCycle.GetValue(CorrespondingKMLPDUID), formatProvider));
                            BufferCycleCountMask.SetValue(Buffer, Convert.ToUInt32(Convert.ToUInt32(KMFrameCycleRepetition.GetValue(CorrespondingKMLPDUID), formatProvider) - 1, formatProvider));
                            BufferCycleFilteringEnable.SetValue(Buffer, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a controller only when at least one listed buffer carries a BufferNumber, then
        /// links each numbered buffer and the channels of its LPDUs' ports to it. Startup or sync
        /// key producer LPDUs set the controller's key slot. The largest payload among numbered
        /// producer buffers of non-static triggering type becomes PPayloadLengthDynMax, and
        /// PLatestTx is derived from it and the cluster timing.
        /// </summary>
        private void AssignBuffersToCC(String nodeId, IList<IObjectBase> BuffersToBeAssigned, out IObjectBase CC,
            ESupportedBoardType BoardType, ESupportedCCType CCType)
        {
            IBusCfgECURelations ReLECU                                                      = this.busCfgData.Entities.ECU.Relations;
            IBusCfgCommunicationControllerRelations ReLCC                                   = this.busCfgData.Entities.CommunicationController.Relations;
            IBusCfgChannelRelations ReLCh                                                   = this.busCfgData.Entities.Channel.Relations;
            IBusCfgCCBufferRelations ReLCCBuffer                                            = this.busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations ReLLPDU                                                    = this.busCfgData.Entities.LPDU.Relations;
            IDataAccessor<uint?> BufferNumber                                               = this.busCfgData.Entities.CCBuffer.Data.BufferNumber;
            IDataAccessor<bool?> PKeySlotUsedForStartup                                     = this.busCfgData.Entities.CommunicationController.Data.PKeySlotUsedForStartup;
            IDataAccessor<bool?> PKeySlotUsedForSync                                        = this.busCfgData.Entities.CommunicationController.Data.PKeySlotUsedForSync;
            IDataAccessor<uint?> PKeySlotId                                                 = this.busCfgData.Entities.CommunicationController.Data.PKeySlotId;
            IDataAccessor<EBufferDirection?> BufferDirection                                = this.busCfgData.Entities.CCBuffer.Data.BufferDirection;
            IDataAccessor<EFlexRayKeySlotType?> LPDUFlexRayKeyFrameType                     = this.busCfgData.Entities.LPDU.Data.FlexRayKeyFrameType;
            IDataAccessor<int?> LPDUSlotID                                                  = this.kMatrixData.Entities.LPDU.Data.SlotId;
            IDataAccessor<global::torneTec.FlexRayMM.FlexRayDataModel.Interfaces.EFrameTriggeringType?> BufferFrameTriggeringType = this.busCfgData.Entities.CCBuffer.Data.FrameTriggeringType;
            IDataAccessor<uint?> BufferPayloadLength                                        = this.busCfgData.Entities.CCBuffer.Data.PayloadLength;
            IDataAccessor<uint?> PLengthDynMax                                              = busCfgData.Entities.CommunicationController.Data.PPayloadLengthDynMax;
            IDataAccessor<uint?> GNumberOfMinislots                                         = this.busCfgData.Entities.Cluster.Data.GNumberOfMinislots;
            IDataAccessor<double?> GdBit                                                    = this.busCfgData.Entities.Cluster.Data.GdBit;
            IDataAccessor<double?> GdMacrotick                                              = this.busCfgData.Entities.Cluster.Data.GdMacrotick;
            IDataAccessor<uint?> GdMinislot                                                 = this.busCfgData.Entities.Cluster.Data.GdMinislot;
            IDataAccessor<uint?> GdDynamicSlotIdlePhase                                     = this.busCfgData.Entities.Cluster.Data.GdDynamicSlotIdlePhase;
            IDataAccessor<uint?> GdTSSTransmitter                                           = this.busCfgData.Entities.Cluster.Data.GdTSSTransmitter;            
            IDataAccessor<uint?> PLatestTx                                                  = this.busCfgData.Entities.CommunicationController.Data.PLatestTx;
            CC                                                                              = null;

            uint ccBufferCount                                                              = 0;

            // The buffer count per controller depends on the CC type; an unknown type sends a
            // warning and throws ArgumentException before anything is created.
            switch (CCType)
            {
                case ESupportedCCType.DS183:
                    ccBufferCount                                                           = Convert.ToUInt32(MFR4200Memory.BuffersCount, formatProvider);
                    break;
                case ESupportedCCType.DS181_PCC:
                    ccBufferCount                                                           = Convert.ToUInt32(MFR4300Memory.BuffersCount, formatProvider);
                    break;
                case ESupportedCCType.DS181_FIUC:
                    ccBufferCount                                                           = Convert.ToUInt32(MFR4300Memory.FPGAv11BuffersCount, formatProvider);
                    break;                
                case ESupportedCCType.DS180:
                    ccBufferCount                                                           = Convert.ToUInt32(ERayMemory.BuffersCount, formatProvider);
                    break;
                case ESupportedCCType.eE_Ray_PFR37C5:
                    ccBufferCount                                                           = Convert.ToUInt32(ERayMemory.BuffersCount, formatProvider);
                    break;
                case ESupportedCCType.DS181_QSC:
                    ccBufferCount                                                           = Convert.ToUInt32(MFR4300Memory.PFR4310BuffersCount, formatProvider);
                    break;
                default:
                    m_SendMessage(MessageIDList.Info1501_CCType_Did_Not_Matched, MessagePriority.Warning, this, null);
                    throw new System.ArgumentException();
            }

            // Largest payload length of numbered dynamic producer buffers; stays 0 if there are
            // none.
            uint maxPayLoadLengthMax                                                        = 0;

            foreach (IObjectBase Buffer in BuffersToBeAssigned)   //To determine the PayloadLength of a Buffer
            {
                // Buffers without a number are skipped entirely: not linked, not counted for
                // payload, and left for the next round.
                if (BufferNumber.GetValue(Buffer).HasValue == true)
                {
                    // Created lazily on the first numbered buffer, so a round without numbered
                    // buffers creates no controller; its key slot flags start false and it is
                    // attached to the ECU.
                    if (CC == null)
                    {
                        CC                                                                  = CreateCC(CCType, ccBufferCount, BoardType);

                        PKeySlotUsedForSync.SetValue(CC, false);
                        PKeySlotUsedForStartup.SetValue(CC, false);
                        IObjectBase currentECU                                              = this.busCfgData.Entities.ECU.GetEntity(nodeId);                        
                        ReLECU.IsParentOfBusCfgCommunicationController.Add(CC, currentECU);
                    }


                    // The controller is linked to every channel used by the ports of the buffer's
                    // LPDUs, skipping channels it already has.
                    IList<IObjectBase> Channels                                             = GetRelatedChannels(Buffer);
                    foreach (IObjectBase Channel in Channels)
                    {

                        if (ReLCC.IsChildOfBusCfgChannel.Children(CC).Contains(Channel) == false)
                        {
                            ReLCh.IsParentOfBusCfgCommunicationController.Add(CC, Channel);
                        }
                    }
                    ReLCC.IsParentOfBusCfgCCBuffer.Add(Buffer, CC);

                    foreach(IObjectBase LPDU in ReLCCBuffer.IsParentOfBusCfgLPDU.Children(Buffer))
                    {
                        IObjectBase ECULPDU                                                 = ReLLPDU.ECULPDURef.Children(LPDU).First();

                        if (BufferDirection.GetValue(Buffer).Value == EBufferDirection.Producer)
                        {
                            // A startup key frame marks the slot for both sync and startup, a sync
                            // key frame for sync only; a later key producer LPDU on the same
                            // controller overwrites the slot ID and flags of an earlier one.
                            if (LPDUFlexRayKeyFrameType.GetValue(LPDU).Value == EFlexRayKeySlotType.e_Startup)
                            {                                
                                PKeySlotId.SetValue(CC, Convert.ToUInt32(LPDUSlotID.GetValue(ECULPDU), formatProvider));                                
                                PKeySlotUsedForSync.SetValue(CC, true);
                                PKeySlotUsedForStartup.SetValue(CC, true);
                            }
                            else if (LPDUFlexRayKeyFrameType.GetValue(LPDU).Value == EFlexRayKeySlotType.e_Sync)
                            {
                                PKeySlotId.SetValue(CC, Convert.ToUInt32(LPDUSlotID.GetValue(ECULPDU), formatProvider));
                                PKeySlotUsedForSync.SetValue(CC, true);
                                PKeySlotUsedForStartup.SetValue(CC, false);
                            }
                        }
                    }


                    // Only producer buffers whose triggering type is none of the six static-type
                    // values feed the maximum dynamic payload.
                    if (!(((BufferFrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.STATIC)) ||
                        ((BufferFrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.TransmitTriggeredWithNexMatch)) ||
                        ((BufferFrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.DoubleTransmitTriggered)) ||
                        ((BufferFrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.TransmitTriggeredWithCycleMatch)) ||
                        ((BufferFrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.DoubleTransmitTriggeredWithNexMatch)) ||
                        ((BufferFrameTriggeringType.GetValue(Buffer) == EFrameTriggeringType.DoubleTransmitTriggeredWithCycleMatch))))
                    {
                        if (BufferDirection.GetValue(Buffer).Value == EBufferDirection.Producer)
                        {
                            uint payLoadLengthMax = Convert.ToUInt32(BufferPayloadLength.GetValue(Buffer), formatProvider);
                            if (payLoadLengthMax > maxPayLoadLengthMax)
                            {
                                maxPayLoadLengthMax = payLoadLengthMax;
                            }
                        }
                    }

                }
            }

            {
                uint temporaryResult = 0;
                // Written even when the maximum is 0, e.g. when only static buffers were placed.
                PLengthDynMax.SetValue(CC, Convert.ToUInt32(maxPayLoadLengthMax, formatProvider));

                {
                    {
                        {
                            {
                                {
                                    {
                                        {
                                            {
                                                {
                                                    {
                                                        {
                                                            {
                                                                {
                                                                    {
                                                                        if (maxPayLoadLengthMax > 0) //if Buffers are empty else division by zero occurrs.
                                                                        {
                                                                            // The cluster is reached through the controller's
                                                                            // first channel, so the controller needs at least
                                                                            // one channel by now.
                                                                            IObjectBase Channel = ReLCC.IsChildOfBusCfgChannel.Children(CC).First();
                                                                            IObjectBase Cluster = ReLCh.IsChildOfBusCfgCluster.Children(Channel).First();
                                                                            uint GNumberOfMinislots_Value = Convert.ToUInt32(GNumberOfMinislots.GetValue(Cluster), formatProvider);

                                                                            const double clockDeviationMax = 0.0015;
                                                                            double gdBit_Value = Convert.ToDouble(GdBit.GetValue(Cluster), formatProvider);

                                                                            double TPropagationDelay_Max = gdBit_Value;
                                                                            double TSyncDeviation = gdBit_Value * (1 + clockDeviationMax);

                                                                            double GdMacrotick_Value = Convert.ToDouble(GdMacrotick.GetValue(Cluster), formatProvider);

                                                                            uint GdMinislot_Value = Convert.ToUInt32(GdMinislot.GetValue(Cluster), formatProvider);
                                                                            uint GdDynamicSlotIdlePhase_Value = Convert.ToUInt32(GdDynamicSlotIdlePhase.GetValue(Cluster), formatProvider);

                                                                            uint PLengthDynMax_Value = maxPayLoadLengthMax;
                                                                            double GdTSSTransmitter_Value = Convert.ToDouble(GdTSSTransmitter.GetValue(Cluster), formatProvider);
                                                                            double TStrobe = 1;
                                                                            double TChannelIdleDelimiter = 2;
                                                                            // With the constants as written, TMinislot is TSS +
                                                                            // 1 + 80 + 20 × payload + 2; e.g. TSS 9 and payload
                                                                            // 10 give 292.
                                                                            double TMinislot = GdTSSTransmitter_Value + TStrobe + 8 * 10 + PLengthDynMax_Value * 20 + TChannelIdleDelimiter;

                                                                            // Floors the minislot count minus (TMinislot +
                                                                            // gdBit) × gdBit × 1.0015 / (macrotick × 0.9985 ×
                                                                            // gdMinislot) minus the idle phase. Example:
                                                                            // TMinislot 292, gdBit 0.1, macrotick 1, gdMinislot
                                                                            // 5, 300 minislots and idle phase 1 give 300 − 5.86
                                                                            // − 1 = 293.14, so 293. A negative floored value
                                                                            // makes Convert.ToUInt32 throw OverflowException.
                                                                            temporaryResult = Convert.ToUInt32(Math.Floor(GNumberOfMinislots_Value - (TMinislot + TPropagationDelay_Max) * TSyncDeviation / (GdMacrotick_Value * (1 - clockDeviationMax) * GdMinislot_Value)
                                                                                                - GdDynamicSlotIdlePhase_Value), formatProvider);
                                                                        }

                                                                        // PLatestTx is 0 when no dynamic producer payload
                                                                        // was found.
                                                                        PLatestTx.SetValue(CC, Convert.ToUInt32(temporaryResult));
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Returns the distinct channels of all in and out ports of every LPDU on the buffer, in
        /// port order; each such port needs a channel, or First throws.
        /// </summary>
        private IList<IObjectBase> GetRelatedChannels(IObjectBase Buffer)
        {
            IBusCfgCCBufferRelations ReLCCBuffer                                                = this.busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations ReLLPDU                                                        = this.busCfgData.Entities.LPDU.Relations;
            IBusCfgInPortRelations ReLInPort                                                    = this.busCfgData.Entities.InPort.Relations;
            IBusCfgOutPortRelations ReLOutPort                                                  = this.busCfgData.Entities.OutPort.Relations;

            IList<IObjectBase> Channels                                                         = new List<IObjectBase>();

            foreach (IObjectBase LPDU in ReLCCBuffer.IsParentOfBusCfgLPDU.Children(Buffer))
            {
                foreach (IObjectBase InPort in ReLLPDU.IsChildOfBusCfgInPort.Children(LPDU))
                {
                    IObjectBase Channel                                                         = ReLInPort.IsChildOfBusCfgChannel.Children(InPort).First();

                    if (!Channels.Contains(Channel))
                    {
                        Channels.Add(Channel);
                    }

                }


                foreach (IObjectBase OutPort in ReLLPDU.IsChildOfBusCfgOutPort.Children(LPDU))
                {
                    IObjectBase Channel = ReLOutPort.IsChildOfBusCfgChannel.Children(OutPort).First();

                    if (!Channels.Contains(Channel))
                    {
                        Channels.Add(Channel);
                    }

                }

            }

            return Channels;
        }


        /// <summary>
        /// Generates a controller, copies the protocol parameters of the first K-matrix controller,
        /// names and numbers it after the current controller count, and rejects it when its board
        /// number exceeds the slot prefix of the board type. The key slot values copied from the
        /// K-matrix are cleared at the end, so AssignBuffersToCC alone decides them.
        /// </summary>
        private IObjectBase CreateCC(ESupportedCCType CCType, uint BufferCountProCC, ESupportedBoardType HILBoardType)
        {
            // Counted before generating, so the first controller gets index 0 and the name CTR0,
            // the third CTR2.
            int CCCount                                                                                 = this.busCfgData.Entities.CommunicationController.TopNodes.Count();
            IBusCfgCommunicationController currentBusCFGCommunicationController                         = this.busCfgData.Entities.CommunicationController;
            // A new GUID string gives each generated controller a distinct ID; the short name is
            // set separately through SetCCParameters.
            IObjectBase newCC                                                                           = currentBusCFGCommunicationController.Generate(Guid.NewGuid().ToString());            
            // The K-matrix must contain at least one controller; only the first is used as
            // template.
            IObjectBase srcCC                                                                           = kMatrixData.Entities.CommunicationController.TopNodes.First();
            IBusCfgCommunicationControllerData destData                                                 = this.busCfgData.Entities.CommunicationController.Data;
            IKMatrixCommunicationControllerData srcData                                                 = kMatrixData.Entities.CommunicationController.Data;

            //copy the attributes from the kMatrix controller to the created bus config controller
            destData.IsLeadingColdStarter.SetValue(newCC, srcData.IsLeadingColdStarter.GetValue(srcCC));
            destData.PClusterDriftDamping.SetValue(newCC, srcData.PClusterDriftDamping.GetValue(srcCC));
            destData.PDecodingCorrection.SetValue(newCC, srcData.PDecodingCorrection.GetValue(srcCC));
            destData.PDelayCompensationA.SetValue(newCC, srcData.PDelayCompensationA.GetValue(srcCC));
            destData.PDelayCompensationB.SetValue(newCC, srcData.PDelayCompensationB.GetValue(srcCC));
            destData.PExternOffsetCorrection.SetValue(newCC, srcData.PExternOffsetCorrection.GetValue(srcCC));
            destData.PExternRateCorrection.SetValue(newCC, srcData.PExternRateCorrection.GetValue(srcCC));
            destData.PKeySlotId.SetValue(newCC, srcData.PKeySlotId.GetValue(srcCC));
            destData.PKeySlotUsedForStartup.SetValue(newCC, srcData.PKeySlotUsedForStartup.GetValue(srcCC));
            destData.PKeySlotUsedForSync.SetValue(newCC, srcData.PKeySlotUsedForSync.GetValue(srcCC));
            destData.PLatestTx.SetValue(newCC, srcData.PLatestTx.GetValue(srcCC));
            destData.PMacroInitialOffsetA.SetValue(newCC, srcData.PMacroInitialOffsetA.GetValue(srcCC));
            destData.PMacroInitialOffsetB.SetValue(newCC, srcData.PMacroInitialOffsetB.GetValue(srcCC));
            destData.PMicroInitialOffsetA.SetValue(newCC, srcData.PMicroInitialOffsetA.GetValue(srcCC));
            destData.PMicroInitialOffsetB.SetValue(newCC, srcData.PMicroInitialOffsetB.GetValue(srcCC));
            destData.PMicroPerCycle.SetValue(newCC, srcData.PMicroPerCycle.GetValue(srcCC));
            destData.PMicroPerMacroNom.SetValue(newCC, srcData.PMicroPerMacroNom.GetValue(srcCC));
            destData.POffsetCorrectionOut.SetValue(newCC, srcData.POffsetCorrectionOut.GetValue(srcCC));
            destData.PPayloadLengthDynMax.SetValue(newCC, srcData.PPayloadLengthDynMax.GetValue(srcCC));
            destData.PRateCorrectionOut.SetValue(newCC, srcData.PRateCorrectionOut.GetValue(srcCC));
            destData.PSamplesPerMicrotick.SetValue(newCC, srcData.PSamplesPerMicrotick.GetValue(srcCC));
            destData.PWakeupChannel.SetValue(newCC, srcData.PWakeupChannel.GetValue(srcCC));
            destData.PWakeupPattern.SetValue(newCC, srcData.PWakeupPattern.GetValue(srcCC));
            destData.PdAcceptedStartupRange.SetValue(newCC, srcData.PdAcceptedStartupRange.GetValue(srcCC));
            destData.PdListenTimeout.SetValue(newCC, srcData.PdListenTimeout.GetValue(srcCC));
            destData.PdMaxDrift.SetValue(newCC, srcData.PdMaxDrift.GetValue(srcCC));
            destData.PdMicrotick.SetValue(newCC, srcData.PdMicrotick.GetValue(srcCC));
         
            destData.BuffersNumber.SetValue(newCC, BufferCountProCC);
            
            // Sets name, number and board number; the returned slot prefix of the board type
            // serves below as the highest allowed board number.
            short tmp   = SetCCParameters(newCC, CCCount, HILBoardType);

            // E.g. DS2655 has 2 controllers per board and prefix 0, so the third controller (index
            // 2, board 1) is rejected; the four-per-board types with prefix 15 allow indexes up to
            // 63. On rejection the whole configuration is deleted and an ApplicationException
            // thrown.
            if (destData.BoardNo.GetValue(newCC) > tmp && destData.BoardNo.GetValue(newCC) != null)
            {
                m_SendMessage(MessageIDList.Info12_TooMuchPKeyTypeFrames, MessagePriority.Warning, this, null);
                DeleteExistingHardwareConfiguration();
                throw new System.ApplicationException();
            }
              
            destData.CCType.SetValue(newCC, CCType);

            destData.BuffersNumber.SetValue(newCC, BufferCountProCC);

            // Overrides the copied key slot values so only key frames placed on this controller
            // set them.
            destData.PKeySlotId.SetValue(newCC, null);
            destData.PKeySlotUsedForStartup.SetValue(newCC, false);
            destData.PKeySlotUsedForSync.SetValue(newCC, false);

            return newCC;
        }

        /// <summary>
        /// Writes CTR plus counter as short name, counter as controller number and counter divided
        /// by controllers per board, rounded down, as board number; e.g. counter 5 with 4 per board
        /// gives board 1. Unknown board types throw ArgumentException. SortControllers calls it
        /// again to renumber after sorting.
        /// </summary>
        private short SetCCParameters(IObjectBase CC, int counter, ESupportedBoardType HILBoardType)
        {
            IBusCfgCommunicationControllerData Data                                             = busCfgData.Entities.CommunicationController.Data;
            Data.ShortName.SetValue(CC, "CTR" + counter);
            Data.ControllerNo.SetValue(CC, Convert.ToUInt32(counter, formatProvider));            
            short CCsPerBoard;
            short slotPrefix;

            switch (HILBoardType)
            {
                case ESupportedBoardType.DS1006:
                    CCsPerBoard                                                                 = 4;
                    slotPrefix                                                                  = 15;
                    break;
                case ESupportedBoardType.DS1007:
                    CCsPerBoard                                                                 = 4;
                    slotPrefix                                                                  = 15;
                    break;
                case ESupportedBoardType.DS2655:
                    CCsPerBoard                                                                 = 2;
                    slotPrefix                                                                  = 0;
                    break;
                case ESupportedBoardType.DS2650:
                    CCsPerBoard                                                                 = 4;
                    slotPrefix                                                                  = 15;
                    break;
                default:
                    throw new System.ArgumentException();
            }
            Data.BoardNo.SetValue(CC, Convert.ToUInt32(Math.Floor(Convert.ToDouble(counter) / Convert.ToDouble(CCsPerBoard)), formatProvider));
            return slotPrefix;
        }
        
        /// <summary>
        /// Deletes all LPDU-HW-configurations.
        /// Deletes the communication controllers first and continues with the CC buffers.
        /// </summary>
        private void DeleteExistingHardwareConfiguration()
        {            
            // Fetched from the current bus configuration, which SetDataStructuresReferences may
            // have replaced.
            this.IdAccessor                                                                             = this.busCfgData.Entities.Element.Data.Id;

            // Controllers are copied into an array first, so the loop does not enumerate TopNodes
            // while deleting from it.
            IObjectBase[] currentCCs                                                                    = new IObjectBase[this.busCfgData.Entities.CommunicationController.TopNodes.Count()];
            this.busCfgData.Entities.CommunicationController.TopNodes.ToArray().CopyTo(currentCCs, 0);

            foreach (var CC in currentCCs)
            {
                // Deletion goes through the Element entities by ID; an ID that is not contained is
                // skipped.
                if (this.busCfgData.Entities.Element.ContainsEntity(this.IdAccessor.GetValue(CC)) == true)
                {
                    this.busCfgData.Entities.Element.Delete(this.IdAccessor.GetValue(CC));
                }
            }
            
            {
                // Buffers are copied into an array the same way and deleted after the controllers.
                IObjectBase[] currentBuffers        = new IObjectBase[this.busCfgData.Entities.CCBuffer.TopNodes.Count()];
                this.busCfgData.Entities.CCBuffer.TopNodes.ToArray().CopyTo(currentBuffers, 0);
                
                foreach (var Buffer in currentBuffers)
                {
                    if (this.busCfgData.Entities.Element.ContainsEntity(this.IdAccessor.GetValue(Buffer)) == true)
                    {
                        this.busCfgData.Entities.Element.Delete(this.IdAccessor.GetValue(Buffer));
                    }
                }
            }

        }

        /// <summary>
        /// Appends every unnumbered buffer of inBuffers whose K-matrix LPDU slot ID equals slotID,
        /// skipping ones already in outBuffers, so buffers of one slot stay next to each other.
        /// </summary>
        private void CollectSameSlotIdBuffers(IList<IObjectBase> inBuffers, IList<IObjectBase> outBuffers, uint slotID)
        {
            IBusCfgCCBufferRelations ReLCCBuffer = this.busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations ReLLPDU = this.busCfgData.Entities.LPDU.Relations;
            IDataAccessor<uint?> bufferNumberAccessorDA = this.busCfgData.Entities.CCBuffer.Data.BufferNumber;
            IDataAccessor<int?> lPDUSlotIDAccessorDA = kMatrixData.Entities.LPDU.Data.SlotId;

            foreach (IObjectBase Buffer in inBuffers)
            {
                if (bufferNumberAccessorDA.GetValue(Buffer) == null)
                {
                    IObjectBase LPDU = ReLCCBuffer.IsParentOfBusCfgLPDU.Children(Buffer).First();
                    IObjectBase ECULPDU = ReLLPDU.ECULPDURef.Children(LPDU).First();
                    uint SlotId = Convert.ToUInt32(lPDUSlotIDAccessorDA.GetValue(ECULPDU), this.formatProvider);

                    if (SlotId == slotID)
                    {
                        if (outBuffers.Contains(Buffer) == false)
                        {
                            outBuffers.Add(Buffer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects the not yet numbered buffers of a group for the next CC, collected by their slot IDs.
        /// </summary>
        /// <param name="inBuffers">The buffers of the group.</param>
        /// <param name="outBuffers">The buffers to be assigned to the next CC.</param>
        private void PrepareBufferList(IList<IObjectBase> inBuffers, out IList<IObjectBase> outBuffers)
        {
            IBusCfgCCBufferRelations ReLCCBuffer = this.busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations ReLLPDU = this.busCfgData.Entities.LPDU.Relations;

            IDataAccessor<uint?> bufferNumberAccessorDA = this.busCfgData.Entities.CCBuffer.Data.BufferNumber;
            IDataAccessor<EBufferDirection?> bufferDirectionAccessorDA = this.busCfgData.Entities.CCBuffer.Data.BufferDirection;
            IDataAccessor<EFlexRayKeySlotType?> flexRayKeySlotTypeAccessorDA = this.busCfgData.Entities.LPDU.Data.FlexRayKeyFrameType;
            IDataAccessor<int?> lPDUSlotIDAccessorDA = kMatrixData.Entities.LPDU.Data.SlotId;


            // A new list is made on every call, so the result never shares its object with the
            // group passed in.
            outBuffers = new List<IObjectBase>();

            foreach (IObjectBase Buffer in inBuffers)//to fill the Buffers into the CCs
            {
                // First pass: the first unnumbered producer buffer whose LPDU key frame type is
                // not e_Null brings all unnumbered buffers of its slot to the front, then the pass
                // stops, so at most one key slot leads a round.
                if (bufferNumberAccessorDA.GetValue(Buffer) == null)
                {
                    IObjectBase LPDU = ReLCCBuffer.IsParentOfBusCfgLPDU.Children(Buffer).First();
                    IObjectBase ECULPDU = ReLLPDU.ECULPDURef.Children(LPDU).First();
                    uint SlotId = Convert.ToUInt32(lPDUSlotIDAccessorDA.GetValue(ECULPDU), this.formatProvider);

                    if ((bufferDirectionAccessorDA.GetValue(Buffer).Value == EBufferDirection.Producer) &&
                        (flexRayKeySlotTypeAccessorDA.GetValue(LPDU).Value != EFlexRayKeySlotType.e_Null))
                    {
                        CollectSameSlotIdBuffers(inBuffers, outBuffers, SlotId);
                        break;
                    }
                }
            }

            // Second pass: each unnumbered buffer that is not a key producer and not yet listed
            // pulls in all unnumbered buffers of its slot. A key producer of another slot joins
            // only through a non-key buffer sharing its slot; otherwise it waits for a later
            // round. E.g. unnumbered slots 5, 3 (key producer), 5, 8 give 3, 5, 5, 8.
            foreach (IObjectBase Buffer in inBuffers)//to fill the Buffers into the CCs
            {
                if (bufferNumberAccessorDA.GetValue(Buffer) == null)
                {
                    IObjectBase LPDU = ReLCCBuffer.IsParentOfBusCfgLPDU.Children(Buffer).First();
                    IObjectBase ECULPDU = ReLLPDU.ECULPDURef.Children(LPDU).First();
                    uint SlotId = Convert.ToUInt32(lPDUSlotIDAccessorDA.GetValue(ECULPDU), this.formatProvider);

                    if (!((bufferDirectionAccessorDA.GetValue(Buffer).Value == EBufferDirection.Producer) &&
                        (flexRayKeySlotTypeAccessorDA.GetValue(LPDU).Value != EFlexRayKeySlotType.e_Null)))
                    {
                        if (outBuffers.Contains(Buffer) == false)
                        {
                            CollectSameSlotIdBuffers(inBuffers, outBuffers, SlotId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether an XCP master is configured in the cluster and the frame of the LPDU is programmed via API.
        /// </summary>
        /// <param name="ECULPDU">The K-matrix LPDU.</param>
        /// <returns>True if the LPDU is used for XCP.</returns>
        private bool IsLPDUXCPRuntimeConfiguredAndIsUsedForXCP(IObjectBase ECULPDU)
        {
            // True only when the first cluster names an XCP master node and the LPDU's first
            // K-matrix frame has content type FromAPIProgrammedByteArray; that content type must
            // be set, or .Value throws.
            bool Ret                                                        = false;
            IObjectBase IPCluster                                           = this.busCfgData.Entities.Cluster.TopNodes.First();
            IDataAccessor<String> XCPMasterNodeIdAccessorDA                 = this.busCfgData.Entities.Cluster.Data.XCPMasterNodeId;
            IKMatrixLPDURelations ReLKMLPDU                                 = this.kMatrixData.Entities.LPDU.Relations;
            IObjectBase kMFrame                                             = ReLKMLPDU.IsParentOfKMatrixFrame.Children(ECULPDU).First();
            IDataAccessor<EFrameContentType?> KMFrameContentTypeAccessorDA  = kMatrixData.Entities.Frame.Data.FrameContentType;            

            if (XCPMasterNodeIdAccessorDA.GetValue(IPCluster) != null)
            {
                if (KMFrameContentTypeAccessorDA.GetValue(kMFrame).Value == EFrameContentType.FromAPIProgrammedByteArray)
                {
                    Ret                                                     = true;
                }
            }

            return Ret;

        }

        /// <summary>
        /// Changes the direction of producer buffers whose LPDU is also received and used for XCP.
        /// </summary>
        private void XCPRelevantSettings()
        {
            IBusCfgCommunicationControllerRelations ReLCC                                   = this.busCfgData.Entities.CommunicationController.Relations;            
            IDataAccessor<EBufferDirection?> BufferDirection                                = this.busCfgData.Entities.CCBuffer.Data.BufferDirection;
            IBusCfgCCBufferRelations ReLCCBuffer                                            = this.busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations ReLLPDU                                                    = this.busCfgData.Entities.LPDU.Relations;

            foreach (IObjectBase CommunicationController in this.busCfgData.Entities.CommunicationController.TopNodes)
            {
                foreach (IObjectBase Buffer in ReLCC.IsParentOfBusCfgCCBuffer.Children(CommunicationController))
                {
                    if(BufferDirection.GetValue(Buffer).Value == EBufferDirection.Producer)
                    {
                        IObjectBase LPDU                                    = ReLCCBuffer.IsParentOfBusCfgLPDU.Children(Buffer).First();
                        IObjectBase ECULPDU                                 = ReLLPDU.ECULPDURef.Children(LPDU).First();                        
                        // Only the buffer's first LPDU is checked, and it must also be received
                        // through at least one in port.
                        if((ReLLPDU.IsChildOfBusCfgInPort.Children(LPDU).Any())
                            && (IsLPDUXCPRuntimeConfiguredAndIsUsedForXCP(ECULPDU) == true))
                        {
                            BufferDirection.SetValue(Buffer, EBufferDirection.RequestedEventBuffer);                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets each buffer's channel, then numbers the buffers of each controller of the ECU from
        /// 0 in relation order. The counter restarts for every controller, so two controllers with
        /// three buffers each both use 0, 1 and 2.
        /// </summary>
        private void ParametrizeCCBuffersMFR4200(String nodeId)
        {
            IBusCfgECURelations                     ReLECU                      = this.busCfgData.Entities.ECU.Relations;
            IBusCfgCommunicationControllerRelations ReLCC                       = this.busCfgData.Entities.CommunicationController.Relations;
            IDataAccessor<uint?>                    BufferNumber                = this.busCfgData.Entities.CCBuffer.Data.BufferNumber;
            
            if (!this.busCfgData.Entities.ECU.ContainsEntity(nodeId))
            {
                throw new EntityDoesNotExistException(nodeId);
            }
            IObjectBase currentECU                                              = this.busCfgData.Entities.ECU.GetEntity(nodeId);

            uint counter                                                        = 0;

            foreach (IObjectBase CommunicationController in ReLECU.IsParentOfBusCfgCommunicationController.Children(currentECU))
            {
                foreach (IObjectBase Buffer in ReLCC.IsParentOfBusCfgCCBuffer.Children(CommunicationController))
                {
                    DetermineBufferDirection(Buffer);
                    BufferNumber.SetValue(Buffer, counter++);
                }
                counter = 0;
            }

        }

        /// <summary>
        /// Sets only the channels of the ECU's buffers; buffer numbers are left as they are.
        /// </summary>
        private void ParametrizeCCBuffersMFR4300(String nodeId)
        {
            IBusCfgECURelations                     ReLECU                      = this.busCfgData.Entities.ECU.Relations;
            IBusCfgCommunicationControllerRelations ReLCC                       = this.busCfgData.Entities.CommunicationController.Relations;
            
            if (!this.busCfgData.Entities.ECU.ContainsEntity(nodeId))
            {
                throw new EntityDoesNotExistException(nodeId);
            }
            IObjectBase currentECU                                              = this.busCfgData.Entities.ECU.GetEntity(nodeId);

            foreach (IObjectBase CommunicationController in ReLECU.IsParentOfBusCfgCommunicationController.Children(currentECU))
            {
                foreach (IObjectBase Buffer in ReLCC.IsParentOfBusCfgCCBuffer.Children(CommunicationController))
                {
                    DetermineBufferDirection(Buffer);
                }
            }         
        }

        /// <summary>
        /// Sets only the channels of the ECU's buffers; buffer numbers are left as they are.
        /// </summary>
        private void ParametrizeCCBuffersERay(String nodeId)
        {
            IBusCfgECURelations                     ReLECU                      = this.busCfgData.Entities.ECU.Relations;
            IBusCfgCommunicationControllerRelations ReLCC                       = this.busCfgData.Entities.CommunicationController.Relations;
            
            if (!this.busCfgData.Entities.ECU.ContainsEntity(nodeId))
            {
                throw new EntityDoesNotExistException(nodeId);
            }
            IObjectBase currentECU                                              = this.busCfgData.Entities.ECU.GetEntity(nodeId);

            foreach (IObjectBase CommunicationController in ReLECU.IsParentOfBusCfgCommunicationController.Children(currentECU))
            {
                foreach (IObjectBase Buffer in ReLCC.IsParentOfBusCfgCCBuffer.Children(CommunicationController))
                {
                    DetermineBufferDirection(Buffer);
                }
            }           
        }



        /// <summary>
        /// Reads the buffer's direction and writes its Channel string from its first LPDU. A
        /// producer whose LPDU sends on both channels gets AB; another producer takes the channel
        /// name of the LPDU's first out port, a consumer that of its first in port. Any other
        /// direction leaves the channel unchanged.
        /// </summary>
        private void DetermineBufferDirection(IObjectBase Buffer)
        {
            IBusCfgCCBufferRelations ReLCCBuffer    = this.busCfgData.Entities.CCBuffer.Relations;
            IObjectBase LPDU                        = ReLCCBuffer.IsParentOfBusCfgLPDU.Children(Buffer).First();
            IDataAccessor<bool?> CTSLPDU            = this.busCfgData.Entities.LPDU.Data.CommonTXBufferMode;
            IDataAccessor<String> Channel           = this.busCfgData.Entities.CCBuffer.Data.Channel;
            IBusCfgLPDURelations ReLLPDU            = this.busCfgData.Entities.LPDU.Relations;
            IBusCfgOutPortRelations ReLOutPort      = this.busCfgData.Entities.OutPort.Relations;
            IBusCfgInPortRelations ReLInPort        = this.busCfgData.Entities.InPort.Relations;
            IDataAccessor<Char?> FlexRayChannelName = this.busCfgData.Entities.Channel.Data.FlexRayChannelName;
            IDataAccessor<String> BufferChannel     = this.busCfgData.Entities.CCBuffer.Data.Channel;
            IDataAccessor<EBufferDirection?> BufferDirectionAccessorDA = this.busCfgData.Entities.CCBuffer.Data.BufferDirection;

            // The buffer's direction must be set, or .Value throws.
            EBufferDirection BufferDirection        = BufferDirectionAccessorDA.GetValue(Buffer).Value;

            if(BufferDirection == EBufferDirection.Producer)
            {
                if (CTSLPDU.GetValue(LPDU).Value == true)
                {
                    Channel.SetValue(Buffer, "AB");
                }
                else
                {
                    {
                        // Only the first out port of the first LPDU decides the channel; the LPDU
                        // must have one, or First throws.
                        IObjectBase OutPort                                 = ReLLPDU.IsChildOfBusCfgOutPort.Children(LPDU).First();
                        IObjectBase Channel1                                = ReLOutPort.IsChildOfBusCfgChannel.Children(OutPort).First();
                        
                        // The channel name is a nullable char, converted to a one-character
                        // string, e.g. B becomes "B".
                        String channel                                      = Convert.ToString(FlexRayChannelName.GetValue(Channel1),this.formatProvider);
                        BufferChannel.SetValue( Buffer, channel);
                    }
                }

            }
            if(BufferDirection == EBufferDirection.Consumer)
            {
                {
                    // Only the first in port of the first LPDU decides a consumer's channel; that
                    // port needs a channel, or First throws.
                    IObjectBase InPort                                      = ReLLPDU.IsChildOfBusCfgInPort.Children(LPDU).First();
                    IObjectBase Channel2                                    = ReLInPort.IsChildOfBusCfgChannel.Children(InPort).First();
                    String channel                                          = Convert.ToString(FlexRayChannelName.GetValue(Channel2),this.formatProvider);
                    BufferChannel.SetValue(Buffer, channel);
                }
            }
        }
    }
}
