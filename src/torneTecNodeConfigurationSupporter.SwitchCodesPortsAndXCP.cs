/*
 * Configures the HIL-side FlexRay bus configuration (busCfgData) from the ECU description
 * (kMatrixData). For multiplexed frames it sets the default cyclic and event switch codes, and it
 * sets the SLBlockGeneration and ReadStatusPort flags on ports and the commit API flag on frames.
 * SetDefaultSwitchCode gets its candidate codes from GetMuxPDUSwitchCodes. The port and commit
 * settings both call IsFrameUsedForXCP, which checks the ECU frame's content type and whether the
 * cluster, cached in busCfgCluster by GetBusCfgCluster, has an XCP master node id. The commit API
 * setting also depends on the m_PDUMode field.
 */
using System.Collections.Generic;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using System.Collections;
using System;
using System.Linq;
using System.Resources;
using torneTec.FlexRayMM.ProjectManager.Interfaces;
using System.Reflection;
using System.ComponentModel;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended, IdSPACENodeConfigurationSupporter
    {
        #region IdSPACENodeConfigurationSupporter Members
        /// <summary>
        /// A user-modified default is kept only while it is still one of the valid codes; otherwise
        /// the default becomes the first code in the sorted list. For example, with cyclic codes
        /// {3, 7}, a user value of 7 is kept, while a user value of 5 clears the flag and the value
        /// becomes 3.
        /// </summary>
        public void SetDefaultSwitchCode(IObjectBase hilFrame, IObjectBase ecuFrame, IKMatrixData kMatrixData)
        {
            IKMatrixFrameRelations kMatrixFrameRelations = kMatrixData.Entities.Frame.Relations;
            IBusCfgFrameData busCfgFrameData = this.busCfgData.Entities.Frame.Data;
            // Only an ECU frame with a frame multiplexer child counts as multiplexed; any other
            // frame falls through to the final branch, where both defaults are cleared.
            if (kMatrixFrameRelations.IsParentOfKMatrixFrameMultiplexer.Children(ecuFrame).Any<IObjectBase>())
            {
                IList<uint> eventSwitchCodes;
                IList<uint> cyclicSwitchCodes;
                this.GetMuxPDUSwitchCodes(hilFrame, out eventSwitchCodes, out cyclicSwitchCodes, kMatrixData);
                bool setDefault;
                uint num;
                if (cyclicSwitchCodes.Count > 0)
                {
                    setDefault = false;
                    // A non-settable property was disabled by an earlier call, so the else branch
                    // enables it and assigns the first code without reading the stale value.
                    if (busCfgFrameData.DefaultCyclicSwitchCode.IsSettable(hilFrame))
                    {
                        num = Convert.ToUInt32(busCfgFrameData.DefaultCyclicSwitchCode.GetValue(hilFrame));
                        bool? nullable = busCfgFrameData.DefaultCyclicSwitchCode_IsUserModified.GetValue(hilFrame);
                        // The flag must hold a value here, because calling .Value on a null bool?
                        // throws InvalidOperationException.
                        if (nullable.Value)
                        {
                            if (!cyclicSwitchCodes.Contains(num))
                            {
                                busCfgFrameData.DefaultCyclicSwitchCode_IsUserModified.SetValue(hilFrame, false);
                                setDefault = true;
                            }                          
                        }
                        else
                            setDefault = true;
                    }
                    else
                    {
                        setDefault = true;
                        busCfgFrameData.DefaultCyclicSwitchCode.SetSettable(hilFrame, true);
                    }
                    
                    if(setDefault)
                        busCfgFrameData.DefaultCyclicSwitchCode.SetValue(hilFrame, Convert.ToUInt32(cyclicSwitchCodes[0]));

                }
                else
                {
                    // When there are no cyclic codes, the property is disabled, emptied and marked
                    // as not user-modified. A later call that finds codes again then goes through
                    // the not-settable path and picks a fresh default.
                    busCfgFrameData.DefaultCyclicSwitchCode.SetSettable(hilFrame, false);
                    busCfgFrameData.DefaultCyclicSwitchCode.SetValue(hilFrame, null);
                    busCfgFrameData.DefaultCyclicSwitchCode_IsUserModified.SetValue(hilFrame, false);
                }
                // Event codes follow the same rules as cyclic codes, using their own settable,
                // value and user-modified properties.
                if (eventSwitchCodes.Count > 0)
                {
                    setDefault = false;
                    if (busCfgFrameData.DefaultEventSwitchCode.IsSettable(hilFrame))
                    {
                        num = Convert.ToUInt32(busCfgFrameData.DefaultEventSwitchCode.GetValue(hilFrame));

                        if (busCfgFrameData.DefaultEventSwitchCode_IsUserModified.GetValue(hilFrame).Value)
                        {
                            if (!eventSwitchCodes.Contains(num))
                            {
                                busCfgFrameData.DefaultEventSwitchCode_IsUserModified.SetValue(hilFrame, false);
                                setDefault = true;
                            }
                        }
                        else
                            setDefault = true;
                    }
                    else
                    {
                        setDefault = true;
                        busCfgFrameData.DefaultEventSwitchCode.SetSettable(hilFrame, true);
                    }

                    if (setDefault)
                        busCfgFrameData.DefaultEventSwitchCode.SetValue(hilFrame, Convert.ToUInt32(eventSwitchCodes[0]));
                }
                else
                {
                    busCfgFrameData.DefaultEventSwitchCode.SetSettable(hilFrame, false);
                    busCfgFrameData.DefaultEventSwitchCode.SetValue(hilFrame, null);
                    busCfgFrameData.DefaultEventSwitchCode_IsUserModified.SetValue(hilFrame, false);
                }
            }
            else
            {
                // Non-multiplexed frames have no switch codes, so both defaults are reset the same
                // way as the empty-list cases above.
                busCfgFrameData.DefaultCyclicSwitchCode.SetSettable(hilFrame, false);
                busCfgFrameData.DefaultCyclicSwitchCode.SetValue(hilFrame, null);
                busCfgFrameData.DefaultCyclicSwitchCode_IsUserModified.SetValue(hilFrame, false);

                busCfgFrameData.DefaultEventSwitchCode.SetSettable(hilFrame, false);
                busCfgFrameData.DefaultEventSwitchCode.SetValue(hilFrame, null);
                busCfgFrameData.DefaultEventSwitchCode_IsUserModified.SetValue(hilFrame, false);
            }
        }
        #endregion

        /// <summary>
        /// Both out lists are always created, so callers get empty lists rather than null when no
        /// dynamic sub-PDU is found.
        /// </summary>
        internal void GetMuxPDUSwitchCodes(IObjectBase HILFrame, out IList<uint> EventSwitchCodes, out IList<uint> CyclicSwitchCodes, IKMatrixData kMatrixData)
        {
            IBusCfgFrameRelations busCfgFrameRelations = this.busCfgData.Entities.Frame.Relations;
            IBusCfgFrameData busCfgFrameData = this.busCfgData.Entities.Frame.Data;         
            IBusCfgSignalInstanceRelations busCfgRelations = this.busCfgData.Entities.SignalInstance.Relations;
            IKMatrixSignalInstanceRelations kMatrixSignalInstanceRelations = kMatrixData.Entities.SignalInstance.Relations;
            IKMatrixSubFrameData kMatrixSubFrameData = kMatrixData.Entities.SubFrame.Data;
            IKMatrixSubFrameRelations kMatrixSubFrameRelations = kMatrixData.Entities.SubFrame.Relations;
            IKMatrixFrameMultiplexerRelations kMatrixFrameMultiplexerRelations = kMatrixData.Entities.FrameMultiplexer.Relations;
            IKMatrixFrameData kMatrixFrameData = kMatrixData.Entities.Frame.Data;

            EventSwitchCodes = new List<uint>();
            CyclicSwitchCodes = new List<uint>();
            ArrayList arrayList1 = new ArrayList();
            ArrayList arrayList2 = new ArrayList();

            string property = "FrameTriggeringType";
            if (IsFrameConnectedWithTheSecondChannel(HILFrame,kMatrixData))
                property = property + "Ch2";

            IList<IObjectBase> objectBaseList1 = new List<IObjectBase>();
            // Collects each distinct KMatrix sub-frame reached from this HIL frame. For each
            // signal instance it follows the ECU reference, and it keeps the sub-frame only if the
            // HIL signal instance belongs to an out port. First throws if a signal instance has no
            // ECU reference.
            foreach (IObjectBase busCfgSignalInstance in busCfgFrameRelations.IsParentOfBusCfgSignalInstance.Children(HILFrame))
            {
                IObjectBase kmatrixSi = busCfgRelations.ECUSignalInstanceRef.Children(busCfgSignalInstance).First<IObjectBase>();
                if (kMatrixSignalInstanceRelations.IsChildOfKMatrixSubFrame.Children(kmatrixSi).Any<IObjectBase>())
                {
                    IObjectBase kMatrixSubFrame = kMatrixSignalInstanceRelations.IsChildOfKMatrixSubFrame.Children(kmatrixSi).First<IObjectBase>();
                    // The Contains check stops a sub-frame that carries several signals from being
                    // counted more than once.
                    if (busCfgRelations.IsChildOfBusCfgOutPort.Children(busCfgSignalInstance).Any<IObjectBase>()  && !objectBaseList1.Contains(kMatrixSubFrame))
                        objectBaseList1.Add(kMatrixSubFrame);
                }
            }
            foreach (IObjectBase data in (IEnumerable<IObjectBase>)objectBaseList1)
            {
                // Only dynamic sub-PDUs contribute switch codes; .Value requires SubPDUType to be
                // set.
                if (kMatrixSubFrameData.SubPDUType.GetValue(data).Value == ESubPDUType.Dynamic)
                {
                    EFrameTriggeringType frameTriggeringType;
                    // A triggering type set on the sub-frame itself takes precedence. Otherwise
                    // the type is inherited from the frame two levels up.
                    if (kMatrixSubFrameData.FrameTriggeringType.GetValue(data).HasValue)
                    {
                        EFrameTriggeringType? nullable = kMatrixSubFrameData.FrameTriggeringType.GetValue(data);
                        frameTriggeringType = nullable.Value;
                    }
                    else
                    {
                        // Climbs from the sub-frame to its parent multiplexer, then to that
                        // multiplexer's parent frame, and reads the triggering type from the
                        // frame.
                        IObjectBase kmatrixFrame = kMatrixSubFrameRelations.IsChildOfKMatrixFrameMultiplexer.Children(data).First<IObjectBase>();
                        IObjectBase kMatrixMultiplexer = kMatrixFrameMultiplexerRelations.IsChildOfKMatrixFrame.Children(kmatrixFrame).First<IObjectBase>();
                        frameTriggeringType = kMatrixFrameData.FrameTriggeringType.GetValue(kMatrixMultiplexer).Value;
                    }
                    // The cyclic kinds go to the cyclic list and the plain event kinds go to the
                    // event list. eventDominating and eventDominatingAndCyclic go to both lists,
                    // so a switch code 4 with eventDominatingAndCyclic appears in each. Any other
                    // type is skipped.
                    switch (frameTriggeringType)
                    {
                        case EFrameTriggeringType.cyclicDominating:
                        case EFrameTriggeringType.cyclic:
                            arrayList2.Add(Convert.ToUInt32(kMatrixSubFrameData.SwitchCode.GetValue(data)));
                            continue;
                        case EFrameTriggeringType.@event:
                        case EFrameTriggeringType.eventOnChange:
                            arrayList1.Add(Convert.ToUInt32(kMatrixSubFrameData.SwitchCode.GetValue(data)));
                            continue;
                        case EFrameTriggeringType.eventDominating:
                        case EFrameTriggeringType.eventDominatingAndCyclic:
                            arrayList1.Add(Convert.ToUInt32(kMatrixSubFrameData.SwitchCode.GetValue(data)));
                            arrayList2.Add(Convert.ToUInt32(kMatrixSubFrameData.SwitchCode.GetValue(data)));
                            continue;
                        default:
                            continue;
                    }
                }
            }
            // Sorting boxed uints uses the default comparer and puts them in ascending order.
            // Duplicates are not removed: two sub-frames with switch code 2 give two entries.
            arrayList1.Sort();
            arrayList2.Sort();
            foreach (uint num in arrayList1)
                EventSwitchCodes.Add(num);
            foreach (uint num in arrayList2)
                CyclicSwitchCodes.Add(num);
        }

        /// <summary>
        /// busOnly comes from IsSimulated on the HIL port. The in-port properties are used when the
        /// linked KMatrix port is an in-port or the port is not simulated; otherwise the out-port
        /// properties are used. First throws if the HIL port has no KMatrix port child.
        /// </summary>
        private void SetInitialHILPortParameters(IObjectBase ECUFrame, IObjectBase HILPort)
        {
            IBusCfgAbstractPortData busCfgAbstractPortData = this.busCfgData.Entities.AbstractPort.Data;
            IBusCfgAbstractPortRelations busCfgAbstractPortRelations = this.busCfgData.Entities.AbstractPort.Relations;
            IBusCfgInPortData busCfgInPortData = this.busCfgData.Entities.InPort.Data;
            IBusCfgOutPortData busCfgOutPortData = this.busCfgData.Entities.OutPort.Data;
            bool busOnly = busCfgAbstractPortData.IsSimulated.GetValue(HILPort).Value;
            IObjectBase kMatrixAbstractPort = busCfgAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(HILPort).First<IObjectBase>();
            // For XCP frames, block generation and status reading are switched off and locked, so
            // the user cannot enable them.
            if (IsFrameUsedForXCP(ECUFrame))
	        {
                if (kMatrixData.Entities.InPort.CanHandleEntity(kMatrixAbstractPort) || !busOnly)  //Fr_POCStatus port case
		        {           
                    busCfgInPortData.SLBlockGeneration.SetSettable(HILPort, false);
                    busCfgInPortData.SLBlockGeneration.SetValue(HILPort, false);

                    busCfgInPortData.ReadStatusPort.SetSettable(HILPort, false);
                    busCfgInPortData.ReadStatusPort.SetValue(HILPort, false);
		        }
                else
                {
                    busCfgOutPortData.SLBlockGeneration.SetSettable(HILPort, false);  //Fr_POCStatus port case
                    busCfgOutPortData.SLBlockGeneration.SetValue(HILPort, false);
                }
	        }
            else
	        {
                if (kMatrixData.Entities.InPort.CanHandleEntity(kMatrixAbstractPort) || !busOnly)  
		        {
                    busCfgInPortData.SLBlockGeneration.SetSettable(HILPort, true);
                    // The initial block generation value equals busOnly: true for simulated ports
                    // and false otherwise. ReadStatusPort starts false but stays editable.
                    busCfgInPortData.SLBlockGeneration.SetValue(HILPort, (busOnly) ? true : false);

                    busCfgInPortData.ReadStatusPort.SetSettable(HILPort, true);
                    busCfgInPortData.ReadStatusPort.SetValue(HILPort, false);                                                         
                }
                else    //BDFr_M case where controller is bus only
                {
                    busCfgOutPortData.SLBlockGeneration.SetSettable(HILPort, true);
                    busCfgOutPortData.SLBlockGeneration.SetValue(HILPort, true);
                }
	        }
        }

        /// <summary>
        /// Applies the commit API setting to every top-level HIL frame, paired with the first LPDU
        /// it belongs to. First throws for a frame with no LPDU parent.
        /// </summary>
        internal void SetGenerateCommitAPIFunctionParameter()
        {
            IBusCfgFrameRelations busCfgFramRelations = this.busCfgData.Entities.Frame.Relations;
            foreach (IObjectBase topNode in busCfgData.Entities.Frame.TopNodes)
            {
                IObjectBase hlpdu = busCfgFramRelations.IsChildOfBusCfgLPDU.Children(topNode).First<IObjectBase>();
                ConfigureGenerateCommitAPIFunctionParameter(topNode, hlpdu);
            }
        }
        /// <summary>
        /// Always resets CommitAPIFunctionGeneration to false and non-settable first, so the
        /// resulting state depends only on the current inputs. It re-enables only settability, and
        /// the value stays false, when PDU mode is on, the ECU LPDU is not a dynamic FlexRay frame
        /// and the frame is not used for XCP.
        /// </summary>
        private void ConfigureGenerateCommitAPIFunctionParameter(IObjectBase HILFrame, IObjectBase HILLPDU)
        {            
            IBusCfgFrameRelations busCfgFramRelations = this.busCfgData.Entities.Frame.Relations;
            IBusCfgFrameData busCfgFrameData = this.busCfgData.Entities.Frame.Data;
            IBusCfgLPDURelations busCfgLPDURelations = this.busCfgData.Entities.LPDU.Relations;
            IKMatrixLPDUData kmatrLPDUData = kMatrixData.Entities.LPDU.Data;

            IObjectBase ECUFrame = busCfgFramRelations.ECUFrameRef.Children(HILFrame).First<IObjectBase>();
            IObjectBase ECULPDU = busCfgLPDURelations.ECULPDURef.Children(HILLPDU).First<IObjectBase>();
            // Converts the stored value with the class's formatProvider field.
            bool ECULPDUIsDynamicFlexRayFrame = Convert.ToBoolean(kmatrLPDUData.IsDynamicFlexRayFrame.GetValue(ECULPDU), formatProvider);

            busCfgFrameData.CommitAPIFunctionGeneration.SetSettable(HILFrame, false);
            busCfgFrameData.CommitAPIFunctionGeneration.SetValue(HILFrame, false);     

            if (this.m_PDUMode && !ECULPDUIsDynamicFlexRayFrame && !IsFrameUsedForXCP(ECUFrame))
                busCfgFrameData.CommitAPIFunctionGeneration.SetSettable(HILFrame, true);
        }

        /// <summary>
        /// A frame counts as used for XCP only when its content type is an XCP request or response
        /// and the cluster has an XCP master node id; either check alone is not enough.
        /// </summary>
        internal bool IsFrameUsedForXCP(IObjectBase ECUFrame)
        {
            return (IsFrameContentTypeXCP(ECUFrame) && IsXCPMasterSet());
        }

        private bool IsXCPMasterSet()
        {
            IBusCfgClusterData busCfgClusterData = this.busCfgData.Entities.Cluster.Data;
            // A null node id means no XCP master is configured.
            return (busCfgClusterData.XCPMasterNodeId.GetValue(GetBusCfgCluster()) == null) ? false : true;
        }

        private bool IsFrameContentTypeXCP(IObjectBase ECUFrame)
        {
            IKMatrixFrameData kMatrixFrameData = this.kMatrixData.Entities.Frame.Data;
            // .Value requires the ECU frame to have a FrameContentType set.
            EFrameContentType frameContentType = kMatrixFrameData.FrameContentType.GetValue(ECUFrame).Value;
            return (frameContentType == EFrameContentType.XCPRequest || frameContentType == EFrameContentType.XCPResponse);
        }

        /// <summary>
        /// Reuses the cached cluster only if its id still exists in busCfgData, and then returns
        /// the entity currently stored under that id rather than the cached object. Otherwise it
        /// caches and returns the first top-level cluster, or returns null when there are none.
        /// </summary>
        private IObjectBase GetBusCfgCluster()
        {
            if (this.busCfgCluster != null && this.busCfgData.Entities.Cluster.ContainsEntity(this.IdAccessor.GetValue(this.busCfgCluster)))
            {
                return this.busCfgData.Entities.Cluster.GetEntity(this.IdAccessor.GetValue(this.busCfgCluster));
            }
            // Caching the first top node means later calls keep returning this cluster while its
            // id remains present.
            IList<IObjectBase> list = this.busCfgData.Entities.Cluster.TopNodes.ToList<IObjectBase>();
            if (list != null && list.Any<IObjectBase>())
            {
                this.busCfgCluster = list.First<IObjectBase>();
                return this.busCfgCluster;
            }
            return null;
        }

        /// <summary>
        /// Returns the enum member's DescriptionAttribute text if it has one, and the member name
        /// otherwise. GetField(e.ToString()) finds a field only when e is a single named member of
        /// its enum type.
        /// </summary>
        private string EnumToString(object e)
        {
            FieldInfo field = e.GetType().GetField(e.ToString());
            DescriptionAttribute[] descriptionAttributeArray = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return descriptionAttributeArray.Length > 0 ? descriptionAttributeArray[0].Description : e.ToString();
        }        
    }
}
