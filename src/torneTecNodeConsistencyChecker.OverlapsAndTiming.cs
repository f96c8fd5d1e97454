using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using TorneTec.Hbc.Data;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
	// Declare a class that inherits from IdSPACENodeConsistencyChecker interface
	internal partial class torneTecNodeConsistencyChecker : IdSPACENodeConsistencyChecker
	{
		internal void ReportSignalsOfTooBigPayloadFrame(IObjectBase HILFrame)
		{
			IBusCfgFrameRelations iBCFrameRelations =
				this.busCfgData.Entities.Frame.Relations;
			IBusCfgECUData iBCECUData =
				this.busCfgData.Entities.ECU.Data;
			IBusCfgSignalInstanceRelations iBCSignalInstanceRelations =
				this.busCfgData.Entities.SignalInstance.Relations;
			IBusCfgAbstractPortRelations iBCAbstractPortRelations =
				this.busCfgData.Entities.AbstractPort.Relations;

			// ECU Cannot have more than one root node
			IObjectBase busCfgECU = this.busCfgData.Entities.ECU.TopNodes.First();
			ESupportedCCType CCType = iBCECUData.CCType.GetValue(busCfgECU).Value;

			// A signal instance is reported only if one of its in or out ports is attached to a
			// communication task. Out ports are searched only when no in port has a task.
			foreach (IObjectBase busCfgSignalInstance in iBCFrameRelations.IsParentOfBusCfgSignalInstance.Children(HILFrame))
			{
				bool hasConnection = false;
				foreach (IObjectBase inPort in iBCSignalInstanceRelations.IsChildOfBusCfgInPort.Children(busCfgSignalInstance))
				{
					if (iBCAbstractPortRelations.IsChildOfBusCfgCommunicationTask.Children(inPort).Any())
					{
						hasConnection = true;
						break;
					}
				}
				if (!hasConnection)
				{
					foreach (IObjectBase outPort in iBCSignalInstanceRelations.IsChildOfBusCfgOutPort.Children(busCfgSignalInstance))
					{
						if (iBCAbstractPortRelations.IsChildOfBusCfgCommunicationTask.Children(outPort).Any())
						{
							hasConnection = true;
							break;
						}
					}
				}
				if (hasConnection)
				{
					// Report signal of too big payload frame
					this.ReportSignalInstanceOfTooBigPayloadFrame(busCfgSignalInstance);
				}
			}
		}

		/// <summary>
		/// Checks if the payloadLength-Attribute of a KMatrix.ECU.Frame is greater than the maximum value for the CC.
		/// </summary>
		/// <param name="HILFrame"></param>
		/// <returns>True,if payloadLength-Attribute fits. Otherwise false.</returns>
		internal bool CheckCompatibilityOfFramePayloadLength(IObjectBase HILFrame)
		{
			IBusCfgECUData iBCECUData = this.busCfgData.Entities.ECU.Data;
			IBusCfgFrameRelations iBCFrameRelations = this.busCfgData.Entities.Frame.Relations;
			IBusCfgLPDURelations iBCLPDURelations = this.busCfgData.Entities.LPDU.Relations;
			IKMatrixLPDUData iKMLPDUData = this.kMatrixData.Entities.LPDU.Data;
			// ECU Cannot have more than one root node
			IObjectBase busCfgECU = this.busCfgData.Entities.ECU.TopNodes.First();
			ESupportedCCType CCType = iBCECUData.CCType.GetValue(busCfgECU).Value;
			bool result = true;
			// Each LPDU of the frame is checked, and the first one over the limit ends the loop
			// with false.
			foreach (IObjectBase busCfgLPDU in iBCFrameRelations.IsChildOfBusCfgLPDU.Children(HILFrame))
			{
				// Every bus configuration LPDU must reference a K-matrix LPDU, or First() throws.
				IObjectBase kMatrixLPDU = iBCLPDURelations.ECULPDURef.Children(busCfgLPDU).First();
				int payloadLength = Convert.ToInt32(iKMLPDUData.PayloadLength.GetValue(kMatrixLPDU));
				switch (CCType)
				{
					case ESupportedCCType.MFR4200:
						if (payloadLength > MFR4200Memory.MaxFramePayload)
							result = false;
						break;
					case ESupportedCCType.MFR4300:
						if (payloadLength > MFR4300Memory.MaxFramePayload)
							result = false;
						break;
					// MFR4500_1 uses the MFR4300 limit. Other and MFRx3x share the ERay limit.
					case ESupportedCCType.MFR4500_1:
						if (payloadLength > MFR4300Memory.MaxFramePayload)
							result = false;
						break;
					case ESupportedCCType.Other:
						if (payloadLength > ERayMemory.MaxFramePayload)
							result = false;
						break;
					case ESupportedCCType.MFRx3x:
						if (payloadLength > ERayMemory.MaxFramePayload)
							result = false;
						break;
					// Any other controller type is not limited, so the frame passes.
					default:
						break;
				}
				if (!result)
					break;
			}
			return result;
		}

		#region Public methods

		/// <summary>
		/// Checks if the current project is set up where the torneTec node
		/// is to be used in a multiple bus configuration and
		/// should work in communication cycle-slave mode.
		/// </summary>
		/// <returns>
		/// True in case a multiple bus configuration exists and the torneTec node
		/// should work in communication cycle-slave mode,
		/// otherwise false is returned.
		/// </returns>
		internal bool IsPreparedForMultipleBussesOnCNAndIsSlave()
		{
			IBusCfgProjectSettingsData projectSettingsData = this.busCfgData.Entities.ProjectSettings.Data;
			bool retValue = false;
			// Without project settings, or with a ConfigurationId that is not settable, both this
			// and the master check return false.
			if (this.busCfgData.Entities.ProjectSettings.TopNodes.Any())
			{
				IObjectBase busCfgProjectSettingsObject = this.busCfgData.Entities.ProjectSettings.TopNodes.First();
				if (projectSettingsData.ConfigurationId.IsSettable(busCfgProjectSettingsObject))
					if (projectSettingsData.ConfigurationId.GetValue(busCfgProjectSettingsObject).Value > 0)
						retValue = true;
			}
			return retValue;
		}

		/// <summary>
		/// Checks if the current project is set up where the torneTec node
		/// is to be used in a multiple bus configuration and
		/// should work in communication cycle-master mode.
		/// </summary>
		/// <returns>
		/// True in case a multiple bus configuration exists and the torneTec node
		/// should work in communication cycle-master mode,
		/// otherwise false is returned.
		/// </returns>
		internal bool IsPreparedForMultipleBussesOnCNAndIsMaster()
		{
			IBusCfgProjectSettingsData projectSettingsData = this.busCfgData.Entities.ProjectSettings.Data;
			bool retValue = false;
			if (this.busCfgData.Entities.ProjectSettings.TopNodes.Any())
			{
				IObjectBase busCfgProjectSettingsObject = this.busCfgData.Entities.ProjectSettings.TopNodes.First();
				if (projectSettingsData.ConfigurationId.IsSettable(busCfgProjectSettingsObject))
					if (projectSettingsData.ConfigurationId.GetValue(busCfgProjectSettingsObject).Value == 0)
						retValue = true;
			}
			return retValue;
		}
		#endregion

		#region Private methods
		/// <summary>
		/// This method checks if it is possible to build a pair consisting
		/// of a SignalInstance and an attached ECUPort on the torneTec node
		/// </summary>
		/// <param name="signalInstanceId"></param>
		/// <param name="ECUPortId"></param>
		/// <returns>
		/// True in case the pair of a SignalInstance and an attached ECUPort
		/// overlaps with a mapping already present on the torneTec node,
		/// otherwise false is returned.
		/// </returns>
		private bool SignalInstanceAndPortAlreadyExistIndSPACENode(string signalInstanceId, string ECUPortId,
			 bool IsSimulated)
		{
			IBusCfgAbstractPortRelations iBCAbstractPortRelations = this.busCfgData.Entities.AbstractPort.Relations;
			IBusCfgAbstractPortData iBCAbstractPortData = this.busCfgData.Entities.AbstractPort.Data;
			IKMatrixAbstractPortRelations iKMAbstractPortRelations = this.kMatrixData.Entities.AbstractPort.Relations;
			IBusCfgSignalInstanceRelations iBCSignalInstanceRelations = this.busCfgData.Entities.SignalInstance.Relations;

			bool Overlap = false;

			IObjectBase busCfgSignalInstance = this.busCfgData.Entities.SignalInstance.GetEntity(signalInstanceId);
			IObjectBase kMatrixPort = this.kMatrixData.Entities.AbstractPort.GetEntity(ECUPortId);
			IList<IObjectBase> busCfgOutPorts;
			IList<IObjectBase> busCfgInPorts;
			// The K-matrix port must have a parent ECU, or First() throws. That ECU is compared
			// with the ECU of each existing bus configuration port.
			IObjectBase peerECU = iKMAbstractPortRelations.IsChildOfKMatrixECU.Children(kMatrixPort).First();

			// If a signal is a simulated signal we have to check all bus configuration ports,
			// otherwise we have to check only outports and the simulated inport of the signal.
			busCfgOutPorts = iBCSignalInstanceRelations.IsChildOfBusCfgOutPort.Children(busCfgSignalInstance).ToList();
			if (IsSimulated)
			{
				if (busCfgOutPorts.Count > 0)
				{
					foreach (IObjectBase busCfgPort in busCfgOutPorts)
					{
						IObjectBase peerKMatrixAbstractPort;
						if (busCfgData.Entities.InPort.CanHandleEntity(busCfgPort))
							peerKMatrixAbstractPort = iBCAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(busCfgPort).First();
						else
							peerKMatrixAbstractPort = iBCAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(busCfgPort).First();
						// Mapping the same K-matrix port twice counts as an overlap.
						if (peerKMatrixAbstractPort == kMatrixPort)
						{
							Overlap = true;
							break;
						}
						else
						{
							// A signal can have only one sender but different receivers
							if (
								kMatrixData.Entities.OutPort.CanHandleEntity(kMatrixPort) &&
								iBCAbstractPortRelations.ECURef.Children(busCfgPort).First() != peerECU
							 )
							{
								Overlap = true;
								break;
							}
						}
					}
				}
			}

			if (!Overlap)
			{
				busCfgInPorts = iBCSignalInstanceRelations.IsChildOfBusCfgInPort.Children(busCfgSignalInstance).ToList();
				if (busCfgInPorts.Count > 0)
				{
					foreach (IObjectBase busCfgPort in busCfgInPorts)
					{
						IObjectBase peerKMatrixAbstractPort;
						if (busCfgData.Entities.InPort.CanHandleEntity(busCfgPort))
							peerKMatrixAbstractPort = iBCAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(busCfgPort).First();
						else
							peerKMatrixAbstractPort = iBCAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(busCfgPort).First();

						// An in port overlaps only if it maps the same K-matrix port and carries
						// the matching flag: IsSimulated for a simulated signal, IsMonitored
						// otherwise.
						if (IsSimulated)
						{
							if ((peerKMatrixAbstractPort == kMatrixPort) && (Convert.ToBoolean(iBCAbstractPortData.IsSimulated.GetValue(busCfgPort), this.formatProvider)))
							{
								Overlap = true;
								break;
							}
						}
						else
						{
							if ((peerKMatrixAbstractPort == kMatrixPort) && (Convert.ToBoolean(iBCAbstractPortData.IsMonitored.GetValue(busCfgPort), this.formatProvider)))
							{
								Overlap = true;
								break;
							}
						}
					}
				}
			}
			return Overlap;
		}

		/// <summary>
		/// This method checks if it is possible to build a pair consisting
		/// of a Frame and an attached ECUPort on the torneTec node
		/// </summary>
		/// <param name="frameId"></param>
		/// <param name="ECUPortId"></param>
		/// <returns>
		/// True in case the pair of a Frame and an attached ECUPort
		/// overlaps with a mapping already present on the torneTec node,
		/// otherwise false is returned.
		/// </returns>
		private bool FrameAndPortAlreadyExistIndSPACENode(string frameId, string ECUPortId, bool IsSimulated)
		{
			IKMatrixAbstractPortRelations iKMAbstractPortRelations = this.kMatrixData.Entities.AbstractPort.Relations;
			IBusCfgFrameRelations iBCFrameRelations = this.busCfgData.Entities.Frame.Relations;
			IBusCfgAbstractPortRelations iBCAbstractPortRelations = this.busCfgData.Entities.AbstractPort.Relations;
			IBusCfgAbstractPortData iBCAbstractPortData = this.busCfgData.Entities.AbstractPort.Data;
			IBusCfgSignalInstanceRelations iBCSignalInstanceRelations = this.busCfgData.Entities.SignalInstance.Relations;

			bool Overlap = false;

			IObjectBase busCfgFrame = this.busCfgData.Entities.Frame.GetEntity(frameId);
			IObjectBase kMatrixPort = this.kMatrixData.Entities.AbstractPort.GetEntity(ECUPortId);
			IList<IObjectBase> busCfgOutPorts;
			IList<IObjectBase> busCfgInPorts;
			// The K-matrix port must have a parent ECU, or First() throws.
			IObjectBase peerECU = iKMAbstractPortRelations.IsChildOfKMatrixECU.Children(kMatrixPort).First();

			// If a signal is a simulated signal we have to check all bus configuration ports,
			// otherwise we have to check only outports and the simulated inport of the signal.
			busCfgOutPorts = iBCFrameRelations.IsChildOfBusCfgOutPort.Children(busCfgFrame).ToList();
			if (IsSimulated)
			{
				if (busCfgOutPorts.Count > 0)
				{
					foreach (IObjectBase busCfgPort in busCfgOutPorts)
					{
						IObjectBase peerKMatrixAbstractPort = iBCAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(busCfgPort).First();
						// Mapping the same K-matrix port to the frame twice counts as an overlap.
						if (peerKMatrixAbstractPort == kMatrixPort)
						{
							Overlap = true;
							break;
						}
						else
						{
							// A signal can have only one sender but different receivers
							if (
								kMatrixData.Entities.OutPort.CanHandleEntity(kMatrixPort) &&
								iBCAbstractPortRelations.ECURef.Children(busCfgPort).First() != peerECU
							 )
							{
								Overlap = true;
								break;
							}
						}
					}
				}
			}

			if (!Overlap)
			{
				busCfgInPorts = iBCFrameRelations.IsChildOfBusCfgInPort.Children(busCfgFrame).ToList();
				if (busCfgInPorts.Count > 0)
				{
					foreach (IObjectBase busCfgPort in busCfgInPorts)
					{
						IObjectBase peerKMatrixAbstractPort = iBCAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(busCfgPort).First();
						// An in port overlaps only if it maps the same K-matrix port and carries
						// the matching flag: IsSimulated for a simulated frame, IsMonitored
						// otherwise.
						if (IsSimulated)
						{
							if ((peerKMatrixAbstractPort == kMatrixPort) && (Convert.ToBoolean(iBCAbstractPortData.IsSimulated.GetValue(busCfgPort), this.formatProvider)))
							{
								Overlap = true;
								break;
							}
						}
						else
						{
							if ((peerKMatrixAbstractPort == kMatrixPort) && (Convert.ToBoolean(iBCAbstractPortData.IsMonitored.GetValue(busCfgPort), this.formatProvider)))
							{
								Overlap = true;
								break;
							}
						}
					}
				}
			}
			return Overlap;
		}

		/// <summary>
		/// Returns true if the timing of HILSignalInstance/HILFrame and Task are compatible.
		/// </summary>
		/// <param name="Task"></param>
		/// <param name="HILSignalInstance"></param>
		/// <param name="ECUFrame"></param>
		/// <param name="SignalInstanceIsOut"></param>
		/// <param name="SignalInstanceIsStatic"></param>
		/// <returns></returns>
		private bool AreTimingCompatible(IObjectBase Task, IObjectBase HILSignalInstance, IObjectBase ECUFrame, bool SignalInstanceIsOut, bool SignalInstanceIsStatic)
		{
			IBusCfgRootData iBCRootData = this.busCfgData.Entities.Root.Data;
			IBusCfgAbstractTaskData iBCAbstractTaskData = this.busCfgData.Entities.AbstractTask.Data;
			IBusCfgApplicationTaskData iBCApplicationTaskData = this.busCfgData.Entities.ApplicationTask.Data;
			IBusCfgApplicationTaskRelations iBCApplicationTaskRelations = this.busCfgData.Entities.ApplicationTask.Relations;
			IBusCfgCommunicationTaskData iBCCommunicationTaskData = this.busCfgData.Entities.CommunicationTask.Data;
			IBusCfgCommunicationTaskRelations iBCCommunicationTaskRelations = this.busCfgData.Entities.CommunicationTask.Relations;
			IKMatrixFrameRelations iKMFrameRelations = this.kMatrixData.Entities.Frame.Relations;
			IKMatrixLPDUData iKMLPDUData = this.kMatrixData.Entities.LPDU.Data;

			IObjectBase root = this.busCfgData.Entities.Root.TopNodes.First();
			// The root node must exist, and First() throws otherwise. The two factors set the free
			// space kept after and before a static slot.
			double TXSlotSafetyMarginFactor = iBCRootData.TXSlotSafetyMarginFactor.GetValue(root).Value;
			double RXSlotSafetyMarginFactor = iBCRootData.RXSlotSafetyMarginFactor.GetValue(root).Value;
			int SafetyMarginAfterSlot = TimingAnalyzer.FreeSpaceAfterSlot(this.gdStaticSlot, this.gdMacrotick, RXSlotSafetyMarginFactor);
			int SafetyMarginBeforeSlot = TimingAnalyzer.FreeSpaceBeforeSlot(this.gdStaticSlot, this.gdMacrotick, TXSlotSafetyMarginFactor);
			bool result = true;
			ArrayList startOffsets = new ArrayList();
			int HILBaseCycle = iBCAbstractTaskData.BaseCycle.GetValue(Task).Value;
			int HILCycleRep = iBCAbstractTaskData.CycleRepetition.GetValue(Task).Value;
			uint HILRunTime = iBCAbstractTaskData.WCET.GetValue(Task).Value;

			// An application task runs for its own WCET plus the WCET of every child communication
			// task.
			if (this.busCfgData.Entities.ApplicationTask.CanHandleEntity(Task))
			{
				startOffsets.Add(Convert.ToUInt32(iBCApplicationTaskData.Offset.GetValue(Task), this.formatProvider));
				// Add all other htasks
				foreach (var item in iBCApplicationTaskData.OffsetsVector.GetValue(Task))
				{
					startOffsets.Add(item);
				}
				foreach (IObjectBase commTask in iBCApplicationTaskRelations.IsParentOfBusCfgCommunicationTask.Children(Task))
				{
					HILRunTime += iBCCommunicationTaskData.WCET.GetValue(commTask).Value;
				}
			}
			else
			{
				// A communication task under an application task takes the parent's offsets. It
				// also takes the parent's WCET alone, which replaces its own.
				if (iBCCommunicationTaskRelations.IsChildOfBusCfgApplicationTask.Children(Task).Any())
				{
					IObjectBase applTask = iBCCommunicationTaskRelations.IsChildOfBusCfgApplicationTask.Children(Task).First();
					startOffsets.Add(Convert.ToUInt32(iBCApplicationTaskData.Offset.GetValue(applTask), this.formatProvider));
					// Add all other htasks
					foreach (var item in iBCApplicationTaskData.OffsetsVector.GetValue(applTask))
					{
						startOffsets.Add(item);
					}
					HILRunTime = iBCApplicationTaskData.WCET.GetValue(applTask).Value;
				}
				else
				{
					startOffsets.Add(Convert.ToUInt32(iBCAbstractTaskData.Offset.GetValue(Task), this.formatProvider));
				}
			}
			// Every entry must be a boxed uint. Sort compares the entries, and the (uint) casts
			// below unbox them, so an entry of another type throws.
			startOffsets.Sort();
			uint HILStart;
			// An outgoing signal is checked against the earliest task start and an incoming one
			// against the latest.
			if (SignalInstanceIsOut)
			{
				HILStart = (uint)startOffsets[0];
			}
			else
			{
				HILStart = (uint)startOffsets[startOffsets.Count - 1];
			}
			foreach (IObjectBase kMatrixLPDU in iKMFrameRelations.IsChildOfKMatrixLPDU.Children(ECUFrame))
			{
				uint ECUStart = Convert.ToUInt32(iKMLPDUData.Offset.GetValue(kMatrixLPDU), this.formatProvider);
				int basic = iKMLPDUData.BaseCycle.GetValue(kMatrixLPDU).Value;
				int rep = iKMLPDUData.CycleRepetition.GetValue(kMatrixLPDU).Value;
				// C# % keeps the sign of the dividend, so startMod is negative when the LPDU base
				// cycle is below the task base cycle. For example, basic 1, HILBaseCycle 3 and
				// HILCycleRep 4 give -2. A HILCycleRep of zero throws DivideByZeroException here,
				// before any branch is chosen.
				int startMod = (basic - HILBaseCycle) % HILCycleRep;
				if (SignalInstanceIsStatic)
				{
					if (SignalInstanceIsOut)
					{
						if (HILCycleRep == 1)
						{
							// Signal is send from HIL ECU and is repeated in every cycle
							// --> Do not read ECU frame in the same slot in which the HILFrame will be written
							if (((HILStart + HILRunTime) > ECUStart - SafetyMarginBeforeSlot) && (HILStart < ECUStart + SafetyMarginAfterSlot))
							{
								result = false;
							}
						}
						else
						{
							// With a cycle repetition above 1, the LPDU must start no earlier than
							// the task base cycle and repeat no more often than the task. It is
							// checked against the slot only when both fall in the same cycle.
							if (basic < HILBaseCycle)
							{
								result = false;
							}
							else if (rep < HILCycleRep)
							{
								result = false;
							}
							else if (startMod == 0)
							{
								// Only the end of the task run against the start of the slot
								// matters here.
								if (HILStart + HILRunTime > ECUStart - SafetyMarginBeforeSlot)
								{
									result = false;
								}
							}
						}
					}
					else
					{
						if (HILCycleRep == 1)
						{
							// Signal is read by HIL ECU and is sent in every cycle
							// --> Do not send the HILFrame in the same slot in which the ECU Frame will be read by the HIL ECU
							if ((HILStart + HILRunTime) > ECUStart - SafetyMarginBeforeSlot && HILStart < ECUStart + SafetyMarginAfterSlot)
							{
								result = false;
							}
						}
						else
						{
							if (basic > HILBaseCycle)
							{
								result = false;
							}
							else if (rep < HILCycleRep)
							{
								result = false;
							}
							else if (startMod == 0)
							{
								// For an incoming signal the task must start after the slot plus
								// its trailing margin.
								if (HILStart < ECUStart + SafetyMarginAfterSlot)
								{
									result = false;
								}
							}
						}
					}
				}
				else
				{
					if (HILCycleRep == 1)
					{
						// For a dynamic signal the window is the whole dynamic segment: from the
						// end of the static part, less the before margin, to the end of the
						// dynamic part plus the after margin.
						if (((HILStart + HILRunTime) > (this.gdStaticPart - SafetyMarginBeforeSlot)) && (HILStart < (this.gdStaticPart + gdDynamicPart + SafetyMarginAfterSlot)))
						{
							result = false;
						}
					}
					else if (SignalInstanceIsOut)
					{
						// A dynamic outgoing LPDU may start one cycle before the task base cycle.
						if (basic < (HILBaseCycle - 1))
						{
							result = false;
						}
						else if (rep < HILCycleRep)
						{
							result = false;
						}
						else if (startMod == 0)
						{
							if ((HILStart + HILRunTime) > this.gdStaticPart - SafetyMarginBeforeSlot)
							{
								result = false;
							}
						}
					}
					else
					{
						if (basic > HILBaseCycle)
						{
							result = false;
						}
						else if (rep < HILCycleRep)
						{
							result = false;
						}
					}
				}
				if (result)
				{
					// Every start offset of a multi-offset task is checked against the ECU slot,
					// but only where the LPDU lands in the same cycle as the task (startMod == 0).
					if (startOffsets.Count > 1)
					{
						foreach (uint item in startOffsets)
						{
							HILStart = item;
							if (startMod == 0)
							{
								if (((HILStart + HILRunTime) > ECUStart - SafetyMarginBeforeSlot) && (HILStart < ECUStart + SafetyMarginAfterSlot))
								{
									result = false;
									break;
								}
							}
						}
					}
				}
				// The first incompatible LPDU decides the result, and the rest are not examined.
				if (!result)
				{
					break;
				}
			}
			return result;
		}
		#endregion
	}
}
