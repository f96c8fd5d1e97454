using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Internal.Handler
{
    /// <summary>
    /// To handle everything around the membership topic in the <see cref="IFlexRayConfigurationManager"/>.
    /// </summary>
    internal class MembershipHandler  : IMembershipHandler
    {
        #region private properties

        /// <summary>
        /// <see cref="IFlexRayConfigurationManager"/> as interface.
        /// </summary>
        IFlexRayConfigurationManager FlexRayConfigManager { get; set; }

        /// <summary>
        /// The provided <see cref="IParameterAccess"/> of the current <see cref="IFlexRayConfigurationManager"/>.
        /// </summary>
        IParameterAccess ParameterAccess { get; set; }

        /// <summary>
        /// <see cref="SendMessage"/> delegate.
        /// Will be called for printing log messages.
        /// </summary>
        readonly SendMessage m_SendMessage;

        /// <summary>
        /// The id attribute accessor of the bus configuration elements.
        /// </summary>
        IDataAccessor<string> IdAccessor;

        /// <summary>
        /// The <see cref="ICRCHelper"/> of the current <see cref="IFlexRayConfigurationManager"/>.
        /// </summary>
        private ICRCHelper crcHelper
        {
            get
            {
                // Fetched from the configuration manager on every access instead of being kept in
                // a field, so each use gets whatever helper the manager returns at that moment.
                return FlexRayConfigManager.GetCRCHelper();
            }
        }
        #endregion

        #region public constructors
        /// <summary>
        ///  Initializes a new instance of the <see cref="MembershipHandler"/> class.
        /// </summary>
        /// <param name="configManager"></param>
        /// <param name="sendMessage"></param>
        public MembershipHandler(IFlexRayConfigurationManager configManager, SendMessage sendMessage)
        {
            // ParameterAccess is taken once here and reused for all parameter reads and writes;
            // the slot lookup in SetHilPortsMembership asks the manager for its parameter access
            // again instead.
            ParameterAccess = configManager.GetParameterAccess();
            FlexRayConfigManager = configManager;
            // The delegate is called for missing-data warnings in GetValueToKey and is passed on
            // to CreateHILPortMembership.
            m_SendMessage = sendMessage;
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Load CC membership data
        /// </summary>       
        /// <param name="businessProjectNode">Data object dictionary.</param>
        internal void LoadCCMembership(IDictionary<string, object> businessProjectNode)
        {
            // Because the whole load runs inside this try, every KeyNotFoundException is
            // converted, including missing TX, RX, Monitoring, MembershipNumbers or
            // SeparateDefinedHilPorts entries deep inside LoadCCMembershipDataObject; the caller
            // receives an ArgumentException with the original as inner exception.
            try
            {
                // Newer data maps each ECU id to an object dictionary that holds MembershipNumbers
                // and SeparateDefinedHilPorts. The as-cast yields null for any other shape,
                // including a dictionary whose values are typed as int dictionaries, because
                // generic dictionary interfaces are not variant.
                IDictionary<string, object> ecuToMembershipsDictionary = businessProjectNode["EcuToMembershipDictionary"] as IDictionary<string, object>;
                if (ecuToMembershipsDictionary != null)
                {
                    LoadCCMembershipDataObject(ecuToMembershipsDictionary);
                }
                else
                {
                    // Older data maps each ECU id straight to a dictionary of TX, RX and
                    // Monitoring numbers and carries no separate port entries.
                    IDictionary<string, IDictionary<string, int>> oldCCMembershipDictionary = businessProjectNode["EcuToMembershipDictionary"] as IDictionary<string, IDictionary<string, int>>;
                    LoadCCMembershipDataObject(oldCCMembershipDictionary);
                }
            }
            catch (KeyNotFoundException ex)
            {
                throw new ArgumentException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Loads the CC membership dictionary into the <see cref="IFlexRayConfigurationManager"/>.
        /// </summary>
        /// <param name="ecuToMembershipsDictionary"></param>
        private void LoadCCMembershipDataObject<T>(IDictionary<string, T> ecuToMembershipsDictionary)
        {
            // First throws InvalidOperationException when no project settings node exists; that
            // exception is not converted by the catch in LoadCCMembership.
            IObjectBase projectSettings = FlexRayConfigManager.GetBusCfgData().Entities.ProjectSettings.TopNodes.First();
            
            IBusCfgProjectSettingsRelations projectRelations = FlexRayConfigManager.GetBusCfgData().Entities.ProjectSettings.Relations;
            // Only memberships already attached to the project settings are updated: ECU ids in
            // the dictionary without a matching membership are ignored, and memberships without an
            // entry keep their current numbers.
            IList<IObjectBase> oldMemberships = projectRelations.IsParentOfBusCfgECUMembership.Children(projectSettings).ToList();

            var ecuIdProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.EcuID;
            var txProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.TxCCMembership;
            var rxProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.RxCCMembership;
            var monProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.MonitoringCCMembership;

            foreach (IObjectBase membership in oldMemberships)
            {
                string ecuId = ecuIdProperty.GetValue(membership);

                T tmpMem;
                // The generic type parameter lets one loop serve both data formats; which format
                // an entry has is decided per entry at run time by the as-cast below.
                if (ecuToMembershipsDictionary.TryGetValue(ecuId, out tmpMem))
                {
                    IDictionary<string, object> objectDictionary = tmpMem as IDictionary<string, object>;
                    if (objectDictionary != null)
                    {
                        // Example: MembershipNumbers holding TX 2, RX 3 and Monitoring 4 writes 2,
                        // 3 and 4 to the three ECU-level properties of this membership.
                        IDictionary<string, int> ccMemDictionary = objectDictionary["MembershipNumbers"] as IDictionary<string, int>;
                        ParameterAccess.SetParameter(membership, txProperty, ccMemDictionary["TX"]);
                        ParameterAccess.SetParameter(membership, rxProperty, ccMemDictionary["RX"]);
                        ParameterAccess.SetParameter(membership, monProperty, ccMemDictionary["Monitoring"]);
                        // Port-level entries are loaded after the ECU-level numbers and replace
                        // every existing port membership of this ECU membership.
                        LoadSeparateDefinedHilPorts(objectDictionary, membership);
                    }
                    else
                    {
                        // Old-format entry: only the three ECU-level numbers are written, and the
                        // port memberships already below this ECU membership stay untouched.
                        IDictionary<string, int> ccMemDictionary = tmpMem as IDictionary<string, int>;
                        ParameterAccess.SetParameter(membership, txProperty, ccMemDictionary["TX"]);
                        ParameterAccess.SetParameter(membership, rxProperty, ccMemDictionary["RX"]);
                        ParameterAccess.SetParameter(membership, monProperty, ccMemDictionary["Monitoring"]);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the separate defined HIL ports from the given dictionary.
        /// </summary>
        /// <param name="dataObjectDictionary"></param>
        /// <param name="hilEcuMembership"></param>
        private void LoadSeparateDefinedHilPorts(IDictionary<string, object> dataObjectDictionary, IObjectBase hilEcuMembership)
        {
            // Assigning the shared IdAccessor field here keeps it set for later readers in this
            // handler; RemoveAndResetSeparateHilPortMembership, for one, reads it without
            // assigning it.
            IdAccessor = FlexRayConfigManager.GetBusCfgData().Entities.Element.Data.Id;

            var busCfgECUMembershipRelations = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Relations;

            // The children are copied into a list before deleting, so the delete loop does not
            // walk the relation it is changing.
            IList<IObjectBase> hilPortMemberships = busCfgECUMembershipRelations.IsParentOfBusCfgPortMembership.Children(hilEcuMembership).ToList();
            foreach (IObjectBase hilPortMembership in hilPortMemberships)
            {
                // Deleting first makes the loaded dictionary the complete set of separate port
                // memberships for this ECU instead of an addition to the old ones.
                FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Delete(hilPortMembership);
            }
        
            // Keys are port element ids and values are the port's own CC membership number; for
            // example an entry P1 with value 5 gives port P1 the separate number 5.
            IDictionary<string, int> separateDefinedHilPortsDictionary =
            dataObjectDictionary["SeparateDefinedHilPorts"] as IDictionary<string, int>;

            IDataAccessor<int?> ccMembershipPropertyAccessorHilPort = FlexRayConfigManager.GetBusCfgData().Entities.AbstractPort.Data.CCMembership;
            foreach (var key in separateDefinedHilPortsDictionary)
            {
                string hilPortId = key.Key;
                int hilPortMembership = key.Value;
                // Ids that do not resolve to a port entity are skipped without a message, so such
                // entries are dropped from the loaded state.
                IObjectBase hilPort = FlexRayConfigManager.GetBusCfgData().Entities.AbstractPort.GetEntity(hilPortId);
                if (hilPort == null)
                {
                    continue;
                }
                // A new GUID becomes the port membership's id; CreateHILPortMembership also stores
                // the port's slot id, and it needs the port to have a frame with an ECU frame
                // reference or First throws.
                CreateHILPortMembership(FlexRayConfigManager, Guid.NewGuid().ToString(), hilEcuMembership, hilPort, hilPortMembership, m_SendMessage);
                // The port's own CCMembership is set to the same number, so the port and its
                // membership object carry equal values after loading.
                ccMembershipPropertyAccessorHilPort.SetValue(hilPort, hilPortMembership);
            }
        }

        /// <summary>
        /// Gets the value from the dictionary by specific key.
        /// If the key is not found the default value will be returned and a log message is added.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dictionary"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        private T GetValueToKey<T>(IDictionary<string, object> dictionary, string key, T defaultValue)
        {
            object objectValue;
            // A present key whose value has another type makes the cast throw
            // InvalidCastException; only a missing key falls back to the default.
            if (dictionary.TryGetValue(key, out objectValue))
            {
                return (T)objectValue;
            }
            // A missing key is reported as a warning naming the key with the GUI. prefix and the
            // default's text, and loading then continues with the default value.
            m_SendMessage(MessageIDList.InformationDataAreMissing, MessagePriority.Warning, this, "GUI." + key, "Set to default value: " + defaultValue.ToString());
            return defaultValue;
        }

        /// <summary>
        /// Load CRCs in the business project node dictionary
        /// </summary>
        /// <param name="businessProjectNode">The dictionary with the crc data.</param>
        internal void LoadCrcData(IDictionary<string, object> businessProjectNode)
        {
            // As in the membership loader, First throws InvalidOperationException when there is no
            // project settings node.
            IObjectBase projectSettings = FlexRayConfigManager.GetBusCfgData().Entities.ProjectSettings.TopNodes.First();

            IBusCfgProjectSettingsRelations projectRelations = FlexRayConfigManager.GetBusCfgData().Entities.ProjectSettings.Relations;
            IBusCfgCrcSettingsRelations crcRelations = FlexRayConfigManager.GetBusCfgData().Entities.CrcSettings.Relations;

            IObjectBase busCrcSettings;
            // The first existing CRC settings child is reused; only when none exists is one
            // generated with the fixed id CRCDataStructure and attached, so repeated loads reuse
            // that object instead of adding another.
            if (projectRelations.IsParentOfBusCfgCrcSettings.Children(projectSettings).Any())
            {
                busCrcSettings = projectRelations.IsParentOfBusCfgCrcSettings.Children(projectSettings).First();
            }
            else
            {
                busCrcSettings = FlexRayConfigManager.GetBusCfgData().Entities.CrcSettings.Generate("CRCDataStructure");
                projectRelations.IsParentOfBusCfgCrcSettings.Add(busCrcSettings, projectSettings);
            }
         
            var isCrcHeaderPathRelativeAccessor = FlexRayConfigManager.GetBusCfgData().Entities.CrcSettings.Data.IsCrcHeaderFilePathRelativeIfPossible;
            // The three relative-path flags default to true and the three paths below default to
            // an empty string when their keys are missing, each with one warning through
            // GetValueToKey.
            ParameterAccess.SetParameter(busCrcSettings, isCrcHeaderPathRelativeAccessor, GetValueToKey(businessProjectNode, "IsCrcHeaderPathRelative", true));

            var isIncludePathRelativeAccessor = FlexRayConfigManager.GetBusCfgData().Entities.CrcSettings.Data.IsIncludePathRelativeIfPossible;
            ParameterAccess.SetParameter(busCrcSettings, isIncludePathRelativeAccessor, GetValueToKey(businessProjectNode, "IsIncludePathRelative", true));

            var isFramePathRelativeAccessor = FlexRayConfigManager.GetBusCfgData().Entities.CrcSettings.Data.IsFrameIdFilePathRelativeIfPossible;
            ParameterAccess.SetParameter(busCrcSettings, isFramePathRelativeAccessor, GetValueToKey(businessProjectNode, "IsFramePathRelative", true));

            var crcHeaderPathAccessor = FlexRayConfigManager.GetBusCfgData().Entities.CrcSettings.Data.CrcHeaderFilePath;
            ParameterAccess.SetParameter(busCrcSettings, crcHeaderPathAccessor, GetValueToKey(businessProjectNode, "CRCHeaderPath", ""));

            var crcHeaderIncludePathAccessor = FlexRayConfigManager.GetBusCfgData().Entities.CrcSettings.Data.IncludePath;
            ParameterAccess.SetParameter(busCrcSettings, crcHeaderIncludePathAccessor, GetValueToKey(businessProjectNode, "CRCIncludePath", ""));

            var frameIdListPathAccessor = FlexRayConfigManager.GetBusCfgData().Entities.CrcSettings.Data.FrameIdFilePath;
            ParameterAccess.SetParameter(busCrcSettings, frameIdListPathAccessor, GetValueToKey(businessProjectNode, "FrameIDPath", ""));

            // A missing AlgorithmDefinitionList yields an empty list, which still deletes every
            // existing algorithm below and creates none.
            IList<IDictionary<string, object>> crcDefinitionList = GetValueToKey<IList<IDictionary<string, object>>>(businessProjectNode, "AlgorithmDefinitionList", new List<IDictionary<string, object>>());
            // Materialized into a list so the existing algorithms can be deleted while iterating;
            // the Clear afterwards only empties this local copy.
            var crcAlgoritmList = crcRelations.IsParentOfBusCfgCrcAlgorithm.Children(busCrcSettings).ToList();
            foreach (IObjectBase oldCrcAlgorithm in crcAlgoritmList)
            {
                FlexRayConfigManager.GetBusCfgData().Entities.CrcAlgorithm.Delete(oldCrcAlgorithm);
            }
            crcAlgoritmList.Clear();

            // Definitions are created in list order; a missing Name or Index key becomes
            // ArgumentException, at which point the earlier definitions have already been created.
            // Index must hold a boxed int, otherwise the cast throws InvalidCastException, and a
            // Name that is not a string arrives as null.
            foreach (IDictionary<string, object> crcAlgorithm in crcDefinitionList)
            {
                try
                {
                    string name = crcAlgorithm["Name"] as string;
                    int index = (int)crcAlgorithm["Index"];
                    // Each algorithm gets a new GUID as id and is created below the CRC settings
                    // object chosen above.
                    crcHelper.CreateAlgorithmDefinition(Guid.NewGuid().ToString(), name, index, busCrcSettings, false);
                }
                catch (KeyNotFoundException ex)
                {
                    throw new ArgumentException(ex.Message, ex);
                }
            }
            // The algorithm list is rebuilt once after all definitions exist, through the static
            // CRCHelper method with the configuration manager.
            CRCHelper.RebuildCRCAlgorithmList(FlexRayConfigManager);
        }

        /// <summary>
        /// Gets the <see cref="ECUMembership"/> which belongs to the given Id.
        /// </summary>
        /// <param name="ecuID"></param>
        /// <returns>The <see cref="ECUMembership"/> data object.</returns>
        public IObjectBase GetMembership(string ecuID)
        {
            // Walks the ECU membership children of the first project settings node and picks the
            // one whose EcuID equals the given id.
            IObjectBase projectSettings = FlexRayConfigManager.GetBusCfgData().Entities.ProjectSettings.TopNodes.First();

            IBusCfgProjectSettingsRelations projectRelations = FlexRayConfigManager.GetBusCfgData().Entities.ProjectSettings.Relations;
            
            IList<IObjectBase> memberships = projectRelations.IsParentOfBusCfgECUMembership.Children(projectSettings).ToList();
            
            var EcuIDPropertyAccessor = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.EcuID;
            // SingleOrDefault returns null when no membership has this ECU id and throws
            // InvalidOperationException when more than one has it, so ECU ids must be unique among
            // attached memberships.
            IObjectBase membership = memberships.SingleOrDefault(x => EcuIDPropertyAccessor.GetValue(x) == ecuID);

            return membership;
        }      

        /// <summary>
        /// Gets the HIL-I/O-Port-List which belongs to an ECUId.
        /// </summary>
        /// <param name="ecuID"></param>
        /// <returns>The HIL-I/O-Port-List of the required ECU.</returns>
        private IList<IObjectBase> GetHilMemberships(string ecuID, out IObjectBase hilEcuMembership)
        {
            // Same search as GetMembership, but the found ECU membership is also handed back
            // through the out parameter so callers can both list its port memberships and attach
            // to it.
            IObjectBase projectSettings = FlexRayConfigManager.GetBusCfgData().Entities.ProjectSettings.TopNodes.First();

            var busCfgECUMembershipRelations = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Relations;            
            var projectRelations = FlexRayConfigManager.GetBusCfgData().Entities.ProjectSettings.Relations;

            IList<IObjectBase> memberships = projectRelations.IsParentOfBusCfgECUMembership.Children(projectSettings).ToList();

            var EcuIDPropertyAccessor = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.EcuID;
            hilEcuMembership = memberships.SingleOrDefault(x => EcuIDPropertyAccessor.GetValue(x) == ecuID);

            // The returned list holds the port membership children of that ECU membership, which
            // are the separately defined and slot-based port numbers for this ECU.
            return busCfgECUMembershipRelations.IsParentOfBusCfgPortMembership.Children(hilEcuMembership).ToList();
        }

        /// <summary>
        /// Set the Port membership for all connected ports and calculates new wcet for the communication tasks if any changes was done.
        /// </summary>
        /// <param name="txCCMembership"></param>
        /// <param name="rxCCMembership"></param>
        /// <param name="monitoringCCMembership"></param>
        /// <param name="ecuID"></param>
        /// <returns></returns>
        private bool SetHilPortsMembership(int txCCMembership, int rxCCMembership, int monitoringCCMembership, string ecuID)
        {
            IObjectBase hilEcuMembership;
            // Maps slot id to membership number from the port memberships that exist before the
            // ports are reworked; because the indexer overwrites, a later membership with the same
            // slot replaces an earlier one.
            Dictionary<int, int> oldSlotIdMembershipDictionary = new Dictionary<int, int>();
            IList<IObjectBase> hilMemberships = GetHilMemberships(ecuID, out hilEcuMembership);

            var membershipproperty = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Data.Membership;
            var slotIDproperty = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Data.SlotID;
            var slotIDMembershipClusterBased = FlexRayConfigManager.GetKMatrixData().Entities.Frame.Data.SlotId;

            foreach (IObjectBase hilMembership in hilMemberships)
            {
                int? membership = ParameterAccess.GetParameter(hilMembership, membershipproperty);
                // Only memberships that carry both a number and a slot id enter the map. Example:
                // a port membership with SlotID 12 and Membership 3 yields an entry 12 to 3.
                if (membership != null)
                {
                    int? slotId = ParameterAccess.GetParameter(hilMembership, slotIDproperty);
                    if (slotId != null)
                    {
                        int msMembership = (int)ParameterAccess.GetParameter(hilMembership, membershipproperty);
                        int intSlotId = (int)ParameterAccess.GetParameter(hilMembership, slotIDproperty);
                        oldSlotIdMembershipDictionary[intSlotId] = msMembership;
                    }
                }
            }

            // Becomes true only when a port's CCMembership value is actually changed below;
            // callers use it to decide whether the WCET of all communication tasks is
            // recalculated.
            bool wasAnyParameterChanged = false;

            // Collects the port memberships that stay attached after this pass; every other port
            // membership of this ECU is unlinked at the end.
            IList<IObjectBase> newHilMemberships = new List<IObjectBase>();

            var BusCfgAbstractPortReleations = FlexRayConfigManager.GetBusCfgData().Entities.AbstractPort.Relations;
            var busCfgECUFrameRelations = FlexRayConfigManager.GetBusCfgData().Entities.Frame.Relations;
            var busCfgECUMembershipRelations = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Relations;

            IDataAccessor<int?> ccMembershipPropertyAccessorHilPort = FlexRayConfigManager.GetBusCfgData().Entities.AbstractPort.Data.CCMembership;
            
            // All in and out ports are scanned and filtered by their ECUId property, so ports of
            // other ECUs are never changed here.
            foreach (IObjectBase hilPort in GetAllHilInAndOutPorts())
            {
                if (!IsHilPortConnectedWithEcu(hilPort, ecuID))
                {
                    continue;
                }

                int hilPortMembership;

                // A separate definition takes precedence only when it exists, links back to this
                // very port object and holds a number.
                IObjectBase hilMembership = GetHilPortMembershipFromSeparationList(hilPort, ecuID);
                if (hilMembership != null && ParameterAccess.GetParameter(hilMembership, membershipproperty) != null)
                {
                    newHilMemberships.Add(hilMembership);
                    hilPortMembership = (int)ParameterAccess.GetParameter(hilMembership, membershipproperty);
                }
                else
                {
                    // First throws InvalidOperationException if the port has no frame or the frame
                    // has no ECU frame reference, so ports without a usable separate definition
                    // need both.
                    var hilFrame = BusCfgAbstractPortReleations.IsParentOfBusCfgFrame.Children(hilPort).First();
                    var ecuFrame = busCfgECUFrameRelations.ECUFrameRef.Children(hilFrame).First();

                    // The slot id comes from the cluster-based frame data, the same source
                    // GetSlotId uses when port memberships are created, so it can be compared with
                    // the slot ids stored in the map.
                    var slotId = (int)FlexRayConfigManager.GetParameterAccess().GetParameter(ecuFrame, slotIDMembershipClusterBased);
                    // Only out ports reuse a number by slot. Example: an out port whose ECU frame
                    // has slot 12, with the map holding 12 to 3, gets a new port membership with
                    // number 3. In ports, and out ports whose slot is not in the map, take the
                    // derived number instead.
                    if (oldSlotIdMembershipDictionary.TryGetValue(slotId, out hilPortMembership) && FlexRayConfigManager.GetBusCfgData().Entities.OutPort.CanHandleEntity(hilPort))
                    {
                        ccMembershipPropertyAccessorHilPort.SetValue(hilPort, hilPortMembership);
                        hilMembership = CreateHILPortMembership(FlexRayConfigManager, Guid.NewGuid().ToString(), hilEcuMembership, hilPort, hilPortMembership, m_SendMessage);
                        newHilMemberships.Add(hilMembership);
                    }
                    else
                    {
                        // Derived number from the passed values: TX for out ports, RX for
                        // simulated in ports, monitoring for the other in ports.
                        hilPortMembership = GetHilPortRelevantMembership(FlexRayConfigManager, hilPort, txCCMembership, rxCCMembership, monitoringCCMembership);
                    }
                }

                // Comparing before writing keeps the flag false for ports that already hold the
                // right number, so unchanged ports do not cause a WCET recalculation.
                if (hilPortMembership != ccMembershipPropertyAccessorHilPort.GetValue(hilPort))
                {
                    ccMembershipPropertyAccessorHilPort.SetValue(hilPort, hilPortMembership);
                    wasAnyParameterChanged = true;
                }

                // A port not yet below this ECU membership is detached from all of its current ECU
                // membership parents and attached here, so afterwards this membership is its only
                // ECU membership parent.
                if (!BusCfgAbstractPortReleations.IsChildOfBusCfgECUMembership.Children(hilPort).Contains(hilEcuMembership)) 
                {
                    // The parents are copied first so the removal loop does not enumerate the
                    // relation it modifies.
                    var hilParents = new List<IObjectBase>();
                    foreach (var hilParent in BusCfgAbstractPortReleations.IsChildOfBusCfgECUMembership.Children(hilPort))
                    {
                        hilParents.Add(hilParent);
                    }
                    foreach (var hilPar in hilParents)
                    {
                        busCfgECUMembershipRelations.IsParentOfBusCfgAbstractPort.Remove(hilPort, hilPar);
                    }
                    busCfgECUMembershipRelations.IsParentOfBusCfgAbstractPort.Add(hilPort, hilEcuMembership);
                }
                             
            }

            // Looked up again by the same ECU id criterion that GetHilMemberships used, so it is
            // the same membership object found at the start.
            IObjectBase oldHilEcuMembership = GetMembership(ecuID);
            // Port memberships neither kept nor newly created in the loop, for example separate
            // definitions whose port is no longer connected to this ECU, are unlinked from the ECU
            // membership; the entities themselves are not deleted here.
            var hilPortMembershipsToDelete = busCfgECUMembershipRelations.IsParentOfBusCfgPortMembership.Children(oldHilEcuMembership).Except(newHilMemberships).ToList();

            foreach (IObjectBase hilMembershipToDelete in hilPortMembershipsToDelete)
            {
                busCfgECUMembershipRelations.IsParentOfBusCfgPortMembership.Remove(hilMembershipToDelete, oldHilEcuMembership);
            }

            return wasAnyParameterChanged;
        }

        /// <summary>
        /// Gets the separate defined hil port membership from the corresponding <see cref="ECUMembership"/>.
        /// </summary>
        /// <param name="hilPort"></param>
        /// <param name="ecuID"></param>
        /// <returns></returns>
        private IObjectBase GetHilPortMembershipFromSeparationList(IObjectBase hilPort, string ecuID)
        {
            // The shared IdAccessor is set because the port's element id is the value stored in a
            // port membership's HilPortID.
            IdAccessor = FlexRayConfigManager.GetBusCfgData().Entities.Element.Data.Id;

            var busCfgPortMembershipRelations = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Relations;

            IObjectBase hilEcuMembership;
            IList<IObjectBase> hilMemberships = GetHilMemberships(ecuID, out hilEcuMembership);
            var HilPortIDPropertyAccessor = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Data.HilPortID;
            // SingleOrDefault throws InvalidOperationException if two port memberships of this ECU
            // name the same port id.
            IObjectBase hilPortMembership = hilMemberships.SingleOrDefault(x => HilPortIDPropertyAccessor.GetValue(x) == IdAccessor.GetValue(hilPort));

            if (hilPortMembership != null)
            {
                // A membership whose first linked port is a different object than the given port
                // is treated as no separate definition, and null is returned.
                if (!ReferenceEquals(hilPort, busCfgPortMembershipRelations.IsParentOfBusCfgAbstractPort.Children(hilPortMembership).First()))
                {
                    return null;
                }
                return hilPortMembership;
            }

            return null;
        }

        /// <summary>
        /// Gets the all HIL in and out ports of the current business model.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<IObjectBase> GetAllHilInAndOutPorts()
        {
            // Concat is deferred: the in-port and out-port top nodes are enumerated only when the
            // caller iterates, in ports first.
            var hilInPorts = FlexRayConfigManager.GetBusCfgData().Entities.InPort.TopNodes;
            return hilInPorts.Concat(FlexRayConfigManager.GetBusCfgData().Entities.OutPort.TopNodes);
        }

        /// <summary>
        /// The element of the top torneTec node.
        /// </summary>
        private IObjectBase TORNETECNode
        {
            get
            {
                IList<IObjectBase> ecus = FlexRayConfigManager.GetBusCfgData().Entities.ECU.TopNodes.ToList();
                if (ecus != null && ecus.Any())
                {
                    return ecus.First();
                }
                return null;
            }
        }

        /// <summary>
        /// Checks if hil port is connected with the given ecu.
        /// </summary>
        /// <param name="hilPort"></param>
        /// <param name="ecuID"></param>
        /// <returns></returns>
        private bool IsHilPortConnectedWithEcu(IObjectBase hilPort, string ecuID)
        {
            // A port counts as connected when its ECUId property equals the given ECU id, compared
            // as an ordinal, case-sensitive string comparison.
            IDataAccessor<string> ecuIDPropertyAccessor = FlexRayConfigManager.GetBusCfgData().Entities.AbstractPort.Data.ECUId;
            return ecuID.Equals(ecuIDPropertyAccessor.GetValue(hilPort));
        }

        /// <summary>
        /// Recalculates the task wcet for all communication tasks.
        /// </summary>
        private void RecalculateWCETForAllTasks()
        {
            // Every communication task is recalculated by its element id, whether or not it uses
            // the ports that changed.
            IdAccessor = FlexRayConfigManager.GetBusCfgData().Entities.Element.Data.Id;

            foreach (IObjectBase task in FlexRayConfigManager.GetBusCfgData().Entities.CommunicationTask.TopNodes)
            {
                // The recalculation itself happens in the node configuration supporter the manager
                // provides; this handler only supplies the task ids.
                FlexRayConfigManager.GetdSPACENodeConfigurationSupporter().RecalculateWCET(IdAccessor.GetValue(task));
            }
        }

        /// <summary>
        /// Checks if configuration is consistent.
        /// </summary>
        private bool IsConfigurationConsistent
        {
            get
            {
                // Evaluated anew on each read, so the checks before and after a change in
                // SetCCMembership, and those after defining or undefining a port, see the
                // configuration as it is at that moment.
                return FlexRayConfigManager.GetdSPACENodeConsistencyChecker().CheckConfigurationConsistency(false);
            }
        }

        /// <summary>
        /// Sets the CC membership of given <see cref="ECUMembership"/> and all hil ports of this <see cref="ECUMembership"/>..
        /// </summary>
        /// <param name="txCCMembership"></param>
        /// <param name="rxCCMembership"></param>
        /// <param name="monitoringCCMembership"></param>
        /// <param name="mustRollBackIfConfigurationIsInconsistent"></param>
        /// <returns>
        /// true: If parameters has been successfully inserted.
        /// false: If parameters has not been successfully inserted, and <paramref name="mustRollBackIfConfigurationIsInconsistent"/> is true.
        /// </returns>
        public bool SetCCMembership(int txCCMembership, int rxCCMembership, int monitoringCCMembership, bool mustRollBackIfConfigurationIsInconsistent, IObjectBase hilEcuMembership)
        {
            // Default result is to write the new numbers and return true; only the rollback case
            // below clears it.
            bool insertMemberships = true;
            bool wasConfigurationConsistentBeforeChange = true;

            // Consistency before the change is recorded so that an already inconsistent
            // configuration is never rolled back: the change then goes through even when rollback
            // was requested.
            if (!IsConfigurationConsistent)
            {
                wasConfigurationConsistentBeforeChange = false;
            }

            var ecuIDPropertyAccessor = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data;
            // The ECU id connects this membership to its ports through their ECUId property.
            string ecuID = ParameterAccess.GetParameter(hilEcuMembership, ecuIDPropertyAccessor.EcuID);

            // Ports are updated from the new numbers before the ECU membership itself changes, so
            // during the check below the membership still stores the old numbers.
            if (SetHilPortsMembership(txCCMembership, rxCCMembership, monitoringCCMembership, ecuID))
            {
                RecalculateWCETForAllTasks();
            }

            // Example: consistent before, rollback requested and inconsistent after: the new
            // numbers are not written, SynchronizeMemberships reapplies the still stored old
            // numbers to the ports, and false is returned. If the configuration was inconsistent
            // before, the new numbers are written and true is returned.
            if (mustRollBackIfConfigurationIsInconsistent && !IsConfigurationConsistent)
            {
                if (wasConfigurationConsistentBeforeChange)
                {
                    insertMemberships = false;
                    SynchronizeMemberships(hilEcuMembership);
                }                
            }

            if (insertMemberships)
            { 
                // Written only after the port pass, which is what lets the rollback above rebuild
                // ports from the previous values stored here.
                ParameterAccess.SetParameter(hilEcuMembership, ecuIDPropertyAccessor.TxCCMembership, txCCMembership);
                ParameterAccess.SetParameter(hilEcuMembership, ecuIDPropertyAccessor.RxCCMembership, rxCCMembership);
                ParameterAccess.SetParameter(hilEcuMembership, ecuIDPropertyAccessor.MonitoringCCMembership, monitoringCCMembership);
            }

            return insertMemberships;
        }

        /// <summary>
        /// Sets the CC membership for the current ECU if this ECU is disabled.
        /// </summary>
        /// <param name="element">The <see cref="IObjectBase"/>. of the disabled ECU.</param>
        public void SetCCMembershipForConfigurationState(IObjectBase element)
        {
            var isInConfigurationProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.IsInConfiguration;
            var rxCCMembershipProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.RxCCMembership;
            // Value is read on both flags below, so IsInConfiguration and IsInMonitoring must be
            // set or InvalidOperationException is thrown.
            bool? isInConfiguration = ParameterAccess.GetParameter<bool?>(element, isInConfigurationProperty);

            // Each flag that is false resets its matching number to 1. Example: IsInConfiguration
            // false and IsInMonitoring true sets only RX to 1 and leaves TX, monitoring and the
            // disable mode unchanged.
            if (!isInConfiguration.Value)
            {
                ParameterAccess.SetParameter(element, rxCCMembershipProperty, 1);
            }

            var isInMonitoringProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.IsInMonitoring;
            var monitoringCCMembershipProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.MonitoringCCMembership;
            bool? isInMonitoring = ParameterAccess.GetParameter<bool?>(element, isInMonitoringProperty);

            if (!isInMonitoring.Value)
            {
                ParameterAccess.SetParameter(element, monitoringCCMembershipProperty, 1);
            }

            var txCCMembershipProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.TxCCMembership;
            var ecuDisableModeProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.ECUDisableMode;
            // Only when both flags are false is TX also set to 1 and the disable mode set to
            // SoftDisable, the same state a newly created ECU membership gets.
            if (!isInConfiguration.Value)
            {
                if (!isInMonitoring.Value)
                {
                    ParameterAccess.SetParameter(element, txCCMembershipProperty, 1);
                    ParameterAccess.SetParameter(element, ecuDisableModeProperty, EECUDisableMode.SoftDisable);
                }
            }
        }

        /// <summary>
        /// Gets the CC membership number for a hil port.
        /// </summary>
        /// <param name="hilPort"></param>
        /// <param name="element"></param>
        /// <returns></returns>
        private int GetHilPortRelevantMembership(IObjectBase hilPort, IObjectBase element)
        {
            var txCCMembershipProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.TxCCMembership;
            // Reads the three numbers stored on the ECU membership; Value throws
            // InvalidOperationException if any of them is unset.
            int txCCMembership = ParameterAccess.GetParameter(element, txCCMembershipProperty).Value;

            var rxCCMembershipProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.RxCCMembership;
            int rxCCMembership = ParameterAccess.GetParameter(element, rxCCMembershipProperty).Value;

            var monitoringCCMembershipProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.MonitoringCCMembership;            
            int monitoringCCMembership = ParameterAccess.GetParameter(element, monitoringCCMembershipProperty).Value;
           
            // Delegates to the static overload so both paths share the same TX, RX or monitoring
            // choice.
            return GetHilPortRelevantMembership(FlexRayConfigManager, hilPort, txCCMembership, rxCCMembership, monitoringCCMembership);
        }

        /// <summary>
        /// Gets the CC membership number for a hil port.
        /// </summary>
        /// <param name="FlexRayConfigManager"></param>
        /// <param name="hilPort"></param>
        /// <param name="txCCMembership"></param>
        /// <param name="rxCCMembership"></param>
        /// <param name="monitoringCCMembership"></param>
        /// <returns></returns>
        static private int GetHilPortRelevantMembership(IFlexRayConfigurationManager FlexRayConfigManager, IObjectBase hilPort, int txCCMembership, int rxCCMembership, int monitoringCCMembership)
        {
            // The null check comes before any entity test so a missing port fails with the
            // parameter name instead of later inside the data model.
            if (hilPort == null)
            {
                throw new ArgumentNullException("hilPort");
            }

            // Out ports take the TX number regardless of their IsSimulated value.
            if (FlexRayConfigManager.GetBusCfgData().Entities.OutPort.CanHandleEntity(hilPort))
            {
                return txCCMembership;
            }

            var isSimulatedProperty = FlexRayConfigManager.GetBusCfgData().Entities.AbstractPort.Data.IsSimulated;
            // Example: with TX 2, RX 3 and monitoring 4, a simulated in port gets 3 and a
            // non-simulated in port gets 4. IsSimulated must hold a value, otherwise the bool cast
            // throws.
            if ((bool)isSimulatedProperty.GetValue(hilPort))
            {
                return rxCCMembership;
            }

            return monitoringCCMembership;

        }

        /// <summary>
        /// Adds the given HIL port to the corresponding <see cref="ECUMembership"/> and set its separate defined CC membership number.
        /// </summary>
        /// <param name="hilPort"></param>
        /// <param name="hilPortMembership"></param>
        private void AddAndSetSeparateHilPortMembership(IObjectBase hilPort, int hilPortMembership)
        {
            // Setting the shared IdAccessor here also serves
            // RemoveAndResetSeparateHilPortMembership when DefineSeparateHilPortMembership calls
            // it right after this method.
            IdAccessor = FlexRayConfigManager.GetBusCfgData().Entities.Element.Data.Id;

            if (hilPort == null)
            {
                throw new ArgumentNullException("hilPort");
            }

            IObjectBase projectSettings = FlexRayConfigManager.GetBusCfgData().Entities.ProjectSettings.TopNodes.First();

            IBusCfgProjectSettingsRelations projectRelations = FlexRayConfigManager.GetBusCfgData().Entities.ProjectSettings.Relations;
            // The ECU membership is chosen among those attached to the first project settings node
            // by comparing its EcuID with the port's ECUId.
            var hilMemberships = projectRelations.IsParentOfBusCfgECUMembership.Children(projectSettings).ToList();
            var ecuIdAccMembership = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.EcuID;
            var ecuIdAccPort = FlexRayConfigManager.GetBusCfgData().Entities.AbstractPort.Data.ECUId;

            // find corresponding hil ECU membership
            IObjectBase hilEcuMembership = hilMemberships.SingleOrDefault(x => ecuIdAccMembership.GetValue(x) == ParameterAccess.GetParameter(hilPort, ecuIdAccPort));            
            // Under that ECU membership the port's existing separate definition is looked up by
            // matching HilPortID with the port's element id.
            var busCfgECUMembershipRelations = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Relations;
            IList<IObjectBase> localHilPortMemberships = busCfgECUMembershipRelations.IsParentOfBusCfgPortMembership.Children(hilEcuMembership).ToList();

            var HilPortIDPropertyAccessor = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Data.HilPortID;
            var foundHilPort = localHilPortMemberships.SingleOrDefault(x => HilPortIDPropertyAccessor.GetValue(x) == IdAccessor.GetValue(hilPort));
            // Defining twice for the same port updates the existing membership's number instead of
            // adding a second port membership.
            if (foundHilPort == null)
            {
                CreateHILPortMembership(FlexRayConfigManager, Guid.NewGuid().ToString(), hilEcuMembership, hilPort, hilPortMembership, m_SendMessage);                
            }
            else
            {
                FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Data.Membership.SetValue(foundHilPort, hilPortMembership);
            }

            var ccMembershipPropertyAccessorHilPort = FlexRayConfigManager.GetBusCfgData().Entities.AbstractPort.Data.CCMembership;
            // The port's CCMembership gets the same number; no consistency check happens here, the
            // public callers do that afterwards.
            ccMembershipPropertyAccessorHilPort.SetValue(hilPort, hilPortMembership);

            // WCET is recalculated for all tasks after every define, because the port number
            // changed.
            RecalculateWCETForAllTasks();
        }

        /// <summary>
        /// Removes the given HIL port from the corresponding <see cref="ECUMembership"/> and recalculate the original CC membership number.
        /// </summary>
        /// <param name="hilPort"></param>
        /// <param name="hilEcuMembership"></param>
        private void RemoveAndResetSeparateHilPortMembership(IObjectBase hilPort, IObjectBase hilEcuMembership)
        {
            if (hilPort == null)
            {
                throw new ArgumentNullException("hilPort");
            }

            var busCfgECUMembershipRelations = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Relations;
            var busCfgECUMembershipData = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data;
            var busCfgECUMembership = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership;
            var busCfgPortMembershipRelations = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Relations;
            var busCfgPortMembershipData = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Data;
            var busCfgPortMembership = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership;

            // Only port memberships below the given ECU membership are searched, matched by
            // HilPortID against the port's element id held by the shared IdAccessor.
            IList<IObjectBase> localHilPortMemberships = busCfgECUMembershipRelations.IsParentOfBusCfgPortMembership.Children(hilEcuMembership).ToList();

            var HilPortIDPropertyAccessor = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Data.HilPortID;
            IObjectBase hilPortMembership = localHilPortMemberships.SingleOrDefault(x => HilPortIDPropertyAccessor.GetValue(x) == IdAccessor.GetValue(hilPort));

            if (hilPortMembership != null)
            {
                // A membership the port membership store still knows by id is deleted outright;
                // otherwise only the two directions of its link to the ECU membership are removed,
                // each after checking that the link exists.
                if (busCfgPortMembership.ContainsEntity(IdAccessor.GetValue(hilPortMembership)))
                {
                    FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Delete(hilPortMembership);
                }
                else
                {
                    if (busCfgECUMembershipRelations.IsParentOfBusCfgPortMembership.Children(hilEcuMembership).Contains(hilPortMembership))
                    {
                        busCfgECUMembershipRelations.IsParentOfBusCfgPortMembership.Remove(hilPortMembership, hilEcuMembership);
                    }

                    if (busCfgPortMembershipRelations.IsChildOfBusCfgECUMembership.Children(hilPortMembership).Contains(hilEcuMembership))
                    {
                        busCfgPortMembershipRelations.IsChildOfBusCfgECUMembership.Remove(hilEcuMembership, hilPortMembership);
                    }
                }                
            }

            var ccMembershipPropertyAccessorHilPort = FlexRayConfigManager.GetBusCfgData().Entities.AbstractPort.Data.CCMembership;
            // The port's CCMembership falls back to the number derived from the TX, RX and
            // monitoring values stored on the ECU membership.
            ccMembershipPropertyAccessorHilPort.SetValue(hilPort, GetHilPortRelevantMembership(hilPort, hilEcuMembership));

            // WCET is recalculated for all tasks after every reset, including the reset that
            // reverts a failed define.
            RecalculateWCETForAllTasks();
        }

        /// <summary>
        /// Clears the current data object.
        /// </summary>
        /// <param name="element"></param>
        public void ClearDataObject(IObjectBase element)
        {
            // Resets TX, RX and monitoring to 1 without rollback, so the numbers are written and
            // the ports are rebuilt from them; the bool result is discarded.
            SetCCMembership(1, 1, 1, false, element);
        }

        /// <summary>
        /// Defines separate membership to the given HIL port.
        /// </summary>
        /// <param name="hilPort">The <see cref="IObjectBase"/> which belongs to that HIL port.</param>
        /// <param name="hilEcuMembership">The <see cref="IObjectBase"/> which belongs to the <see cref="ECUMembership"/> of that ECU.</param>
        /// <param name="hilPortMembership"> The separate HIL port membership number.</param>
        public void DefineSeparateHilPortMembership(IObjectBase hilPort, IObjectBase hilEcuMembership, int hilPortMembership)
        {
            if (hilPort == null)
            {
                throw new ArgumentNullException("hilPort");
            }

            var ecuIDPropertyAccessor = FlexRayConfigManager.GetBusCfgData().Entities.AbstractPort.Data.ECUId;
            var ecuIDPropertyAccessorCc = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.EcuID;
            string ecuIDCC = ParameterAccess.GetParameter(hilEcuMembership, ecuIDPropertyAccessorCc);
            // A port whose ECUId differs from the ECU membership's id is rejected before anything
            // is changed.
            if (!ecuIDCC.Equals(ecuIDPropertyAccessor.GetValue(hilPort)))
            {
                throw new ArgumentException("EcuId of HilPort and corresponding HilEcuMembership does not match!");
            }

            // The separate number is applied first and tested afterwards, because consistency can
            // only be judged on the changed configuration.
            AddAndSetSeparateHilPortMembership(hilPort, hilPortMembership);            

            // If the configuration is inconsistent after the define, the definition is removed and
            // the port returns to its derived number; this test does not consider whether it was
            // consistent before.
            if (!IsConfigurationConsistent)
            {
                RemoveAndResetSeparateHilPortMembership(hilPort, hilEcuMembership);
            }
        }

        /// <summary>
        /// Undefines separate membership to the given HIL port.
        /// </summary>
        /// <param name="hilPort">The <see cref="IObjectBase"/> which belongs to that HIL port.</param>
        /// <param name="hilEcuMembership">The <see cref="IObjectBase"/> which belongs to the <see cref="ECUMembership"/> of that ECU.</param>
        public void UndefineSeparateHilPortMembership(IObjectBase hilPort, IObjectBase hilEcuMembership)
        {
            if (hilPort == null)
            {
                throw new ArgumentNullException("hilPort");
            }

            // Setting the shared IdAccessor here also serves
            // RemoveAndResetSeparateHilPortMembership and AddAndSetSeparateHilPortMembership
            // called below.
            IdAccessor = FlexRayConfigManager.GetBusCfgData().Entities.Element.Data.Id;
            var busCfgECUMemberhipRelations = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Relations;

            IList<IObjectBase> localHilPortMemberships = busCfgECUMemberhipRelations.IsParentOfBusCfgPortMembership.Children(hilEcuMembership).ToList();

            var HilPortIDPropertyAccessor = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Data.HilPortID;
            IObjectBase hilPortMembership = localHilPortMemberships.SingleOrDefault(x => HilPortIDPropertyAccessor.GetValue(x) == IdAccessor.GetValue(hilPort));

            // Nothing is defined for this port, so there is no reset and no WCET recalculation.
            if (hilPortMembership == null)
            {
                return;
            }

            // Example: a port with separate number 5 is reset to its derived number, say 2; if
            // that makes the configuration inconsistent, 5 is read back from the membership object
            // found above and defined again.
            RemoveAndResetSeparateHilPortMembership(hilPort, hilEcuMembership);

            if (!IsConfigurationConsistent)
            {
                var ccMembershipPropertyAccessorHilPort = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Data.Membership;
                // The number is read from the membership object found before removal, so the value
                // to restore is the one that was in effect.
                int hilPortMembershipToRestore = (int)ParameterAccess.GetParameter(hilPortMembership, ccMembershipPropertyAccessorHilPort);

                AddAndSetSeparateHilPortMembership(hilPort, hilPortMembershipToRestore);
            }  
        }

        /// <summary>
        /// Checks if given hil port has separate membership. 
        /// </summary>
        /// <param name="hilPort"></param>
        /// <returns>
        /// true = hil port hat separate membership,
        /// else false.
        /// </returns>
        public bool HasSeparateMembership(IObjectBase hilPort)
        {
            // Setting the shared IdAccessor is needed for the HilPortID match below.
            IdAccessor = FlexRayConfigManager.GetBusCfgData().Entities.Element.Data.Id;

            var busCfgPortMembershipRelations = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Relations;

            if (hilPort == null)
            {
                throw new ArgumentNullException("hilPort");
            }

            var ecuIDPropertyAccessor = FlexRayConfigManager.GetBusCfgData().Entities.AbstractPort.Data.ECUId;
            // The ECU membership is found through the port's own ECUId, so the caller does not
            // pass it.
            string ecuID = ParameterAccess.GetParameter(hilPort, ecuIDPropertyAccessor);

            IObjectBase hilEcuMembership;
            IList<IObjectBase> hilMemberships = GetHilMemberships(ecuID, out hilEcuMembership);

            var HilPortIDPropertyAccessor = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Data.HilPortID;
            IObjectBase hilPortMembership = hilMemberships.SingleOrDefault(x => HilPortIDPropertyAccessor.GetValue(x) == IdAccessor.GetValue(hilPort));

            if (hilPortMembership != null)
            {
                // Matching by id alone is not enough: true is returned only when the first port
                // linked under the found membership is the same object as the given port.
                IObjectBase port = busCfgPortMembershipRelations.IsParentOfBusCfgAbstractPort.Children(hilPortMembership).First();
                if (!ReferenceEquals(hilPort, port))
                {
                    return false;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Synchronize the membership after coming from the Hil-IO Configuration UI.
        /// </summary>
        /// <param name="hilEcuMembership"></param>
        public void SynchronizeMemberships(IObjectBase hilEcuMembership)
        {
            // Reapplies the numbers already stored on the ECU membership to its ports;
            // SetCCMembership uses this to roll ports back before it writes new numbers.
            var txCCMembershipProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.TxCCMembership;
            var rxCCMembershipProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.RxCCMembership;
            var monitoringCCMembershipProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.MonitoringCCMembership;
            var ecuIdProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.EcuID;

            // Value throws InvalidOperationException if any of the three stored numbers is unset.
            if (SetHilPortsMembership(ParameterAccess.GetParameter(hilEcuMembership, txCCMembershipProperty).Value, 
                                      ParameterAccess.GetParameter(hilEcuMembership, rxCCMembershipProperty).Value, 
                                      ParameterAccess.GetParameter(hilEcuMembership, monitoringCCMembershipProperty).Value, 
                                      ParameterAccess.GetParameter(hilEcuMembership, ecuIdProperty)))
            {
                // WCET is recalculated only when at least one port's CCMembership value actually
                // changed.
                RecalculateWCETForAllTasks();
            }
            
        }

        /// <summary>
        /// Synchronizes the ECU memberships.
        /// </summary>
        public void SynchronizeEcuMemberhships()       
        {
            // Sets the shared IdAccessor used to read ECU element ids below.
            IdAccessor = FlexRayConfigManager.GetBusCfgData().Entities.Element.Data.Id;

            IList<IObjectBase> projectSettings = FlexRayConfigManager.GetBusCfgData().Entities.ProjectSettings.TopNodes.ToList();
            // Without a project settings node nothing is synchronized and existing memberships
            // stay as they are.
            if (projectSettings.Any())
            {
                IObjectBase projectSetting = projectSettings.First();
                IBusCfgProjectSettingsRelations projectRelations = FlexRayConfigManager.GetBusCfgData().Entities.ProjectSettings.Relations;

                var busCFGECUMemberships = projectRelations.IsParentOfBusCfgECUMembership;

                // Snapshot of the attached memberships; they remain available for reuse after
                // being detached below.
                IList<IObjectBase> oldCCMemberships = busCFGECUMemberships.Children(projectSetting).ToList();
                IList<IObjectBase> localMemberships = new List<IObjectBase>();

                // A second copy is used for the removal loop so it does not enumerate the relation
                // it modifies.
                foreach (var membership in busCFGECUMemberships.Children(projectSetting))
                {
                    localMemberships.Add(membership);
                }

                foreach (var membership in localMemberships)
                {
                    // Every membership is detached first; only those whose ECU still exists in a
                    // cluster are attached again below, so memberships of removed ECUs end up
                    // detached.
                    projectRelations.IsParentOfBusCfgECUMembership.Remove(membership, projectSetting);
                }

                // For each ECU of each cluster an old membership with the same ECU id is
                // reattached, or a new default one is created.
                foreach (IObjectBase ecu in GetAllFibexEcus())
                {
                    GetCcMembershipFromDictionaryOrCreateItIfNotExist(oldCCMemberships, IdAccessor.GetValue(ecu));
                }

                // Runs on the children read after reattachment, so flags are set only for
                // memberships attached now.
                SetCurrentConfigurationStateForEveryMembership(busCFGECUMemberships.Children(projectSetting));
            }
        }

        /// <summary>
        /// Gets all existing FIBEX ECUs.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<IObjectBase> GetAllFibexEcus()
        {
            // Iterator method: the clusters are read only when enumeration starts, and an ECU
            // listed in several clusters is yielded once per cluster.
            IList<IObjectBase> clusters = FlexRayConfigManager.GetKMatrixData().Entities.Cluster.TopNodes.ToList();
            foreach (IObjectBase cluster in clusters)
            {
                var kMatrixClusterRelations = FlexRayConfigManager.GetKMatrixData().Entities.Cluster.Relations;
                IList<IObjectBase> ecus = kMatrixClusterRelations.IsParentOfKMatrixECU.Children(cluster).ToList();
                foreach (IObjectBase ecu in ecus)
                {
                    yield return ecu;
                }
            }
        }

        /// <summary>
        /// Creates a new <see cref="ECUMembership"/> instance and connect it with the given project settings.
        /// </summary>
        /// <param name="ecuID"></param>
        /// <param name="projectSettings"></param>
        /// <param name="id"></param>
        private void CreateAndConnectHilEcuMembershipElement(string ecuID, IObjectBase projectSettings, string id)
        {
            // The new membership starts with TX, RX and monitoring at 1, neither in configuration
            // nor in monitoring, and SoftDisable, matching what
            // SetCCMembershipForConfigurationState sets when both flags are false.
            IObjectBase hilEcuMembership = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Generate(id);

            var ecuIdProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.EcuID;
            ecuIdProperty.SetValue(hilEcuMembership, ecuID);
            var membershipData = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data;
            membershipData.TxCCMembership.SetValue(hilEcuMembership, 1);
            membershipData.RxCCMembership.SetValue(hilEcuMembership, 1);
            membershipData.MonitoringCCMembership.SetValue(hilEcuMembership, 1);
            membershipData.IsInConfiguration.SetValue(hilEcuMembership, false);
            membershipData.IsInMonitoring.SetValue(hilEcuMembership, false);
            membershipData.ECUDisableMode.SetValue(hilEcuMembership, EECUDisableMode.SoftDisable);

            var projectSettingsRelation = FlexRayConfigManager.GetBusCfgData().Entities.ProjectSettings.Relations;
            // Attached to the given project settings node, so it appears among the memberships
            // GetMembership and the loaders search.
            projectSettingsRelation.IsParentOfBusCfgECUMembership.Add(hilEcuMembership, projectSettings);
        }
     
        /// <summary>
        /// Gets the <see cref="ECUMembership"/> from the dictionary or creates it, if this <see cref="ECUMembership"/> not exists.
        /// </summary>
        /// <param name="oldCCMemberships"></param>
        /// <param name="ecuId"></param>
        private void GetCcMembershipFromDictionaryOrCreateItIfNotExist(IList<IObjectBase> oldCCMemberships, string ecuId)
        {
            var ECUIdPropertyAccessor = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.EcuID;
            // SingleOrDefault throws InvalidOperationException when two old memberships share this
            // ECU id.
            var newCcMembership = oldCCMemberships.SingleOrDefault(x => ECUIdPropertyAccessor.GetValue(x) == ecuId);

            var projectSettings = FlexRayConfigManager.GetBusCfgData().Entities.ProjectSettings.TopNodes.First();

            var busCfgProjectSettingsRelation = FlexRayConfigManager.GetBusCfgData().Entities.ProjectSettings.Relations;


            // No old membership for this ECU: a default one is created with a new GUID as id and
            // attached, and nothing else happens.
            if (newCcMembership == null)
            {
                CreateAndConnectHilEcuMembershipElement(ecuId, projectSettings, Guid.NewGuid().ToString());
                return;
            }

            // The containment check keeps an ECU that appears in more than one cluster from
            // attaching its old membership twice.
            if (!busCfgProjectSettingsRelation.IsParentOfBusCfgECUMembership.Children(projectSettings).Contains(newCcMembership))
            {
                busCfgProjectSettingsRelation.IsParentOfBusCfgECUMembership.Add(newCcMembership, projectSettings);
            }
        }

        /// <summary>
        /// Sets the current configuration state for the memberships. 
        /// </summary>
        /// <param name="ccMemberships"></param>
        private void SetCurrentConfigurationStateForEveryMembership(IEnumerable<IObjectBase> ccMemberships)
        {
            // Sets the shared IdAccessor used to read ECU element ids for the sets below.
            IdAccessor = FlexRayConfigManager.GetBusCfgData().Entities.Element.Data.Id;

            // Both dictionaries serve as sets of ECU ids, key and value being the same id; the
            // ContainsKey checks keep duplicate ports of one ECU from adding the key twice.
            IDictionary<string, string> ecuIdsFromConfigurationMembership = new Dictionary<string, string>();
            IDictionary<string, string> ecuIdsFromMonitoringMembership = new Dictionary<string, string>();

            var busCfgPortsRelations = FlexRayConfigManager.GetBusCfgData().Entities.AbstractPort.Relations;

            var isSimulated = FlexRayConfigManager.GetBusCfgData().Entities.AbstractPort.Data.IsSimulated;
            foreach (var hilPort in GetAllHilPorts())
            {
                // Each port's ECU is taken from its first ECURef child, so every HIL port needs an
                // ECU reference or First throws.
                var ecu = busCfgPortsRelations.ECURef.Children(hilPort).First();
                // Simulated ports mark their ECU as in configuration and all other ports mark it
                // as in monitoring; IsSimulated must hold a value for the bool cast.
                if ((bool)isSimulated.GetValue(hilPort))
                {
                    if (!ecuIdsFromConfigurationMembership.ContainsKey(IdAccessor.GetValue(ecu)))
                    {
                        ecuIdsFromConfigurationMembership.Add(IdAccessor.GetValue(ecu), IdAccessor.GetValue(ecu));
                    }
                }
                else
                {
                    if (!ecuIdsFromMonitoringMembership.ContainsKey(IdAccessor.GetValue(ecu)))
                    {
                        ecuIdsFromMonitoringMembership.Add(IdAccessor.GetValue(ecu), IdAccessor.GetValue(ecu));
                    }
                }
            }

            var ecuIDPropertyAccessor = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.EcuID;
            var isInConfigurationProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.IsInConfiguration;
            var isInMonitoringProperty = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Data.IsInMonitoring;
            foreach (IObjectBase ccMembership in ccMemberships)
            {
                string ecuId = ecuIDPropertyAccessor.GetValue(ccMembership);
                // Example: an ECU with one simulated and one non-simulated port gets both flags
                // true; an ECU without ports gets both false.
                ParameterAccess.SetParameter(ccMembership, isInConfigurationProperty, ecuIdsFromConfigurationMembership.ContainsKey(ecuId));
                ParameterAccess.SetParameter(ccMembership, isInMonitoringProperty, ecuIdsFromMonitoringMembership.ContainsKey(ecuId));
            }
        }

        /// <summary>
        /// Gets all HIL ports of the current business model.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<IObjectBase> GetAllHilPorts()
        {
            var hilInPorts = FlexRayConfigManager.GetBusCfgData().Entities.InPort.TopNodes;
            // Same in-then-out deferred concatenation as GetAllHilInAndOutPorts.
            return hilInPorts.Concat(FlexRayConfigManager.GetBusCfgData().Entities.OutPort.TopNodes);
        }

        /// <summary>
        /// Creates a new HIL port membership instance with the corresponding parent object and set the given membership number and connect it with the project.
        /// </summary>
        /// <param name="FlexRayConfigManager"></param>
        /// <param name="id"></param>
        /// <param name="parent"></param>
        /// <param name="hilPort"></param>
        /// <param name="membership"></param>
        /// <param name="sendMessage"></param>
        /// <returns></returns>
        private IObjectBase CreateHILPortMembership(IFlexRayConfigurationManager FlexRayConfigManager, string id, IObjectBase parent, IObjectBase hilPort, int membership, SendMessage sendMessage)
        {
            // Setting the shared IdAccessor is needed for storing the port's element id as
            // HilPortID below.
            IdAccessor = FlexRayConfigManager.GetBusCfgData().Entities.Element.Data.Id;

            var busCfgPortMembershipRelations = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Relations;            
            IObjectBase hilPortMembership = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Generate(id);
            // The port is linked below the new port membership; HasSeparateMembership and the
            // separation-list lookup later compare that first linked port with the port they are
            // given.
            busCfgPortMembershipRelations.IsParentOfBusCfgAbstractPort.Add(hilPort, hilPortMembership);
            var HilPortIDPropertyAccessor = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Data.HilPortID;

            // The port's element id is stored as HilPortID, the key every lookup of separate
            // definitions matches on.
            HilPortIDPropertyAccessor.SetValue(hilPortMembership, IdAccessor.GetValue(hilPort));

            IDataAccessor<int?> membershipProperty = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Data.Membership;
            membershipProperty.SetValue(hilPortMembership, membership);

            IDataAccessor<int?> slotIDProperty = FlexRayConfigManager.GetBusCfgData().Entities.PortMembership.Data.SlotID;
            // The slot id is stored so that SetHilPortsMembership can map a number to an out port
            // by slot when the membership itself is no longer kept.
            slotIDProperty.SetValue(hilPortMembership, GetSlotId(FlexRayConfigManager, hilPort));
            var busCfgECUMembershipRelations = FlexRayConfigManager.GetBusCfgData().Entities.ECUMembership.Relations;
            // Attaching to the parent ECU membership last makes the membership visible to lookups
            // of that ECU only once it is complete.
            busCfgECUMembershipRelations.IsParentOfBusCfgPortMembership.Add(hilPortMembership, parent);
            return hilPortMembership;
        }

        /// <summary>
        /// Gets the Slot ID of a hil port.
        /// </summary>
        /// <param name="FlexRayConfigManager"></param>
        /// <param name="hilPort"></param>
        /// <returns></returns>
        static private int GetSlotId(IFlexRayConfigurationManager FlexRayConfigManager, IObjectBase hilPort)
        {
            var busCfgPortRelations = FlexRayConfigManager.GetBusCfgData().Entities.AbstractPort.Relations;
            // The port's first frame and then that frame's first ECU frame reference lead to the
            // slot; First throws InvalidOperationException if either is missing.
            var frame = busCfgPortRelations.IsParentOfBusCfgFrame.Children(hilPort).First();

            var busCfgECUFrameRelations = FlexRayConfigManager.GetBusCfgData().Entities.Frame.Relations;
            var ecuFrame = busCfgECUFrameRelations.ECUFrameRef.Children(frame).First();

            var slotIdClusterBaseProperty = FlexRayConfigManager.GetKMatrixData().Entities.Frame.Data.SlotId;
            // The slot value is read from the cluster-based frame data and converted with
            // Convert.ToInt32, so any numeric value type is accepted.
            return Convert.ToInt32(slotIdClusterBaseProperty.GetValue(ecuFrame));
        }
        #endregion
    }
}
