/*
 * Validates FlexRay configuration edits: whether a frame on a port can be monitored, whether a
 * signal or frame fits a task, whether a task may be removed, and whether a task's timing and name
 * are valid within its ECU. Each method first checks that the given ids exist in kMatrixData or
 * busCfgData and throws EntityDoesNotExistException if not. It then walks the relations between
 * frames, ports, channels, ECUs and tasks and returns a boolean. Where a silentMode flag is
 * honoured, false suppresses the error messages sent through m_SendMessage. In the task checks,
 * fullCheck decides whether to stop at the first failure or keep going so that every problem is
 * reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
	internal partial class torneTecNodeConsistencyChecker : IdSPACENodeConsistencyChecker
	{
		/// <summary>
		/// Yields true only when the port is among the frame's out-port relations, the frame
		/// carries no signal instances, the frame is not already present in the bus configuration
		/// with this port, and any network-management frame also passes CanFrameBeUsed.
		/// </summary>
		internal bool CanFrameBeMonitored(string nodeId, string frameId, string portId, bool silentMode)
		{
			IKMatrixFrameData frameData = this.kMatrixData.Entities.Frame.Data;
			IKMatrixAbstractPortRelations portRelations = this.kMatrixData.Entities.AbstractPort.Relations;
			IBusCfgChannelData channelData = this.busCfgData.Entities.Channel.Data;
			IKMatrixFrameRelations frameRelations = this.kMatrixData.Entities.Frame.Relations;
			bool result = true;
			// All three ids are checked before any GetEntity call, so a missing node, frame or
			// port surfaces as an exception rather than a false result.
			if (!this.busCfgData.Entities.ECU.ContainsEntity(nodeId))
			{
				throw new EntityDoesNotExistException(nodeId);
			}
			if (!this.kMatrixData.Entities.Frame.ContainsEntity(frameId))
			{
				throw new EntityDoesNotExistException(frameId);
			}
			if (!this.kMatrixData.Entities.AbstractPort.ContainsEntity(portId))
			{
				throw new EntityDoesNotExistException(portId);
			}
			IObjectBase frame = this.kMatrixData.Entities.Frame.GetEntity(frameId);
			IObjectBase port = this.kMatrixData.Entities.AbstractPort.GetEntity(portId);
			this.busCfgData.Entities.ECU.GetEntity(nodeId);
			// A port that is not one of the frame's out ports rules the frame out immediately.
			if (!frameRelations.IsChildOfKMatrixOutPort.Children(frame).Contains(port))
			{
				result = false;
			}
			else if (!frameRelations.IsParentOfKMatrixSignalInstance.Children(frame).Any<IObjectBase>())
			{
				// Reached only for frames without signal instances; frames that carry signal
				// instances fall through to the final else and are rejected.
				string text = frameId;
				// With more than one KMatrix channel, the bus configuration frame name is frameId
				// followed by the FlexRay channel name of the port's channel; for example frame
				// "F1" on channel "A" becomes "F1A". With a single channel the name stays frameId.
				// The First call throws if the port has no channel.
				if (this.kMatrixData.Entities.Channel.TopNodes.Count<IObjectBase>() > 1)
				{
					IObjectBase id = portRelations.IsChildOfKMatrixChannel.Children(port).First<IObjectBase>();
					// The bus configuration channel is found through the id value stored on the
					// KMatrix channel, linking the two data models.
					IObjectBase busChannel = this.busCfgData.Entities.Channel.GetEntity(this.IdAccessor.GetValue(id));
					StringBuilder stringBuilder = new StringBuilder();
					stringBuilder.Append(text);
					string arg = channelData.FlexRayChannelName.GetValue(busChannel).ToString();
					stringBuilder.Append(arg);
					text = stringBuilder.ToString();
				}
				// Rejects the frame only when the derived name already exists in the bus
				// configuration and FrameAndPortAlreadyExistIndSPACENode also reports the frame
				// and port pair as present.
				if (this.busCfgData.Entities.Frame.ContainsEntity(text) && this.FrameAndPortAlreadyExistIndSPACENode(text, portId, false))
				{
					result = false;
				}
				if (result)
				{
					// FrameContentType must be set, because reading Value of an empty nullable
					// throws InvalidOperationException.
					EFrameContentType? frameContentType = frameData.FrameContentType.GetValue(frame);
					if (frameContentType.Value == EFrameContentType.NetworkManagement || frameData.FrameContentType.GetValue(frame).Value == EFrameContentType.PayloadAndNetworkManagement)
					{
						// Network-management frames are also passed to CanFrameBeUsed together
						// with the first ECU that owns the port.
						if (!this.CanFrameBeUsed(frame, portRelations.IsChildOfKMatrixECU.Children(port).First<IObjectBase>(), port, false))
						{
							result = false;
						}
					}
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Yields false when the port already belongs to a communication task; otherwise the answer
		/// comes from AreSignalParametersWithTaskCompatible.
		/// </summary>
		internal bool IsSignalWithTaskCompatible(string signalInstanceId, string taskId, string portId, bool silentMode)
		{
			IBusCfgAbstractPortRelations relations = this.busCfgData.Entities.AbstractPort.Relations;
			bool result = true;
			if (!this.busCfgData.Entities.SignalInstance.ContainsEntity(signalInstanceId))
			{
				throw new EntityDoesNotExistException(signalInstanceId);
			}
			IObjectBase signalInstance = this.busCfgData.Entities.SignalInstance.GetEntity(signalInstanceId);
			if (!this.busCfgData.Entities.AbstractTask.ContainsEntity(taskId))
			{
				throw new EntityDoesNotExistException(taskId);
			}
			IObjectBase task = this.busCfgData.Entities.AbstractTask.GetEntity(taskId);
			if (!this.busCfgData.Entities.AbstractPort.ContainsEntity(portId))
			{
				throw new EntityDoesNotExistException(portId);
			}
			IObjectBase port = this.busCfgData.Entities.AbstractPort.GetEntity(portId);
			if (relations.IsChildOfBusCfgCommunicationTask.Children(port).Any<IObjectBase>())
			{
				result = false;
			}
			if (result)
			{
				result = this.AreSignalParametersWithTaskCompatible(signalInstance, task, port);
			}
			return result;
		}

		internal bool IsFrameWithTaskCompatible(string frameId, string taskId, string portId, bool silentMode)
		{
			// Delegates to the six-argument overload and passes null for the two extra arguments.
			return this.IsFrameWithTaskCompatible(frameId, taskId, portId, silentMode, null, null);
		}

		/// <summary>
		/// Ground-state tasks can never be removed; every other existing task can.
		/// </summary>
		internal bool CanTaskBeRemoved(string taskId, bool silentMode)
		{
			if (!this.busCfgData.Entities.AbstractTask.ContainsEntity(taskId))
			{
				throw new EntityDoesNotExistException(taskId);
			}
			bool result = true;
			IObjectBase entity = this.busCfgData.Entities.AbstractTask.GetEntity(taskId);
			if (this.busCfgData.Entities.GroundStateTask.CanHandleEntity(entity))
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Runs its checks in this order: overlap with the ECU's other tasks, placement, cycle
		/// repetition of at least 1, base cycle in 0..63, base cycle below cycle repetition, cycle
		/// repetition a power of two up to 64, and signal compatibility. With fullCheck false it
		/// returns at the first failure; with fullCheck true it keeps checking.
		/// </summary>
		internal bool IsTaskTimingValid(string taskId, bool fullCheck, bool silentMode)
		{
			IBusCfgAbstractTaskRelations taskRelations = this.busCfgData.Entities.AbstractTask.Relations;
			IBusCfgAbstractTaskData data = this.busCfgData.Entities.AbstractTask.Data;
			IBusCfgApplicationTaskData applicationTaskData = this.busCfgData.Entities.ApplicationTask.Data;
			IBusCfgApplicationTaskRelations applicationTaskRelations = this.busCfgData.Entities.ApplicationTask.Relations;
			IBusCfgECURelations ecuRelations = this.busCfgData.Entities.ECU.Relations;
			IBusCfgCommunicationTaskRelations communicationTaskRelations = this.busCfgData.Entities.CommunicationTask.Relations;
			IKMatrixRootRelations kMatrixRootRelations = this.kMatrixData.Entities.Root.Relations;
			bool result = true;
			if (!this.busCfgData.Entities.AbstractTask.ContainsEntity(taskId))
			{
				throw new EntityDoesNotExistException(taskId);
			}
			IObjectBase entity = this.busCfgData.Entities.AbstractTask.GetEntity(taskId);
			// The task's owning ECU bounds the overlap search below; First throws if the task has
			// no ECU.
			IObjectBase parent = taskRelations.IsChildOfBusCfgECU.Children(entity).First<IObjectBase>();
			kMatrixRootRelations.IsParentOfKMatrixCluster.Children(this.kMatrixData.Entities.Root.TopNodes.First<IObjectBase>()).First<IObjectBase>();
			int cycleRepetition = Convert.ToInt32(data.CycleRepetition.GetValue(entity), this.formatProvider);
			int baseCycle = Convert.ToInt32(data.BaseCycle.GetValue(entity), this.formatProvider);
			IList<uint> offsets = new List<uint>();
			uint wcet = data.WCET.GetValue(entity).Value;
			offsets.Add(Convert.ToUInt32(data.Offset.GetValue(entity)));
			if (this.busCfgData.Entities.ApplicationTask.CanHandleEntity(entity))
			{
				foreach (uint offset in applicationTaskData.OffsetsVector.GetValue(entity))
				{
					offsets.Add(offset);
				}
			}
			bool overlapped = false;
			// Each overlap sends its message before the fullCheck test, so even a quick check
			// reports the first clash it finds.
			foreach (IObjectBase groundStateTask in ecuRelations.IsParentOfBusCfgGroundStateTask.Children(parent))
			{
				if (this.AreTasksOverlapped(groundStateTask, entity))
				{
					overlapped = true;
					if (!silentMode)
					{
						this.m_SendMessage(MessageIDList.ID_FLCM_APPTASK_AND_GROUNDSTATETASK_ARE_OVERLAPPED, MessagePriority.Error, this, new object[]
						{
							data.ShortName.GetValue(entity),
							data.ShortName.GetValue(groundStateTask)
						});
					}
					if (!fullCheck)
					{
						return false;
					}
				}
			}
			foreach (IObjectBase communicationTask in ecuRelations.IsParentOfBusCfgCommunicationTask.Children(parent))
			{
				// Communication tasks that belong to an application task are skipped; only
				// standalone communication tasks are compared for overlap.
				if (!communicationTaskRelations.IsChildOfBusCfgApplicationTask.Children(communicationTask).Any<IObjectBase>() && this.AreTasksOverlapped(communicationTask, entity))
				{
					overlapped = true;
					if (!silentMode)
					{
						this.m_SendMessage(MessageIDList.ID_FLCM_APPTASK_AND_GROUNDSTATETASK_ARE_OVERLAPPED, MessagePriority.Error, this, new object[]
						{
							data.ShortName.GetValue(entity),
							data.ShortName.GetValue(communicationTask)
						});
					}
					if (!fullCheck)
					{
						return false;
					}
				}
			}
			foreach (IObjectBase applicationTask in ecuRelations.IsParentOfBusCfgApplicationTask.Children(parent))
			{
				if (this.AreTasksOverlapped(applicationTask, entity))
				{
					overlapped = true;
					if (!silentMode)
					{
						this.m_SendMessage(MessageIDList.ID_FLCM_APPTASK_AND_GROUNDSTATETASK_ARE_OVERLAPPED, MessagePriority.Error, this, new object[]
						{
							data.ShortName.GetValue(entity),
							data.ShortName.GetValue(applicationTask)
						});
					}
					if (!fullCheck)
					{
						return false;
					}
				}
			}
			// Overlap lowers the result only after all three loops, so a full check can report
			// every overlapping task before failing.
			if (overlapped)
			{
				result = false;
			}
			if (!this.IsTaskPlacementCorrect(entity, silentMode))
			{
				result = false;
				if (!fullCheck)
				{
					return result;
				}
			}
			// Unlike the overlap checks, the timing checks return before sending a message when
			// fullCheck is false, so these messages appear only in full checks.
			if (cycleRepetition < 1)
			{
				result = false;
				if (!fullCheck)
				{
					return result;
				}
				if (!silentMode)
				{
					this.m_SendMessage(MessageIDList.ID_FLCM_INVALID_CYCLE_REPETITION_CHANGED_TO_1, MessagePriority.Error, this, new object[]
					{
						data.ShortName.GetValue(entity)
					});
				}
			}
			// The base cycle must lie in 0..63, for example 64 or -1 fails.
			if (baseCycle < 0 || baseCycle > 63)
			{
				result = false;
				if (!fullCheck)
				{
					return result;
				}
				if (!silentMode)
				{
					this.m_SendMessage(MessageIDList.ID_FLCM_INVALID_BASE_CYCLE_CHANGED_TO_0, MessagePriority.Error, this, new object[]
					{
						data.ShortName.GetValue(entity)
					});
				}
			}
			// The base cycle must be strictly below the repetition: baseCycle 4 with
			// cycleRepetition 4 fails, while 3 with 4 passes.
			if (baseCycle >= cycleRepetition)
			{
				result = false;
				if (!fullCheck)
				{
					return result;
				}
				if (!silentMode)
				{
					this.m_SendMessage(MessageIDList.ID_FLCM_INVALID_BASE_CYCLE_GREATER_EQUAL_CYCLE_REPETITION, MessagePriority.Error, this, new object[]
					{
						data.ShortName.GetValue(entity)
					});
				}
			}
			// Only 1, 2, 4, 8, 16, 32 and 64 are accepted; 3 or 128 fails. A value of 0 fails both
			// this test and the earlier one.
			if (cycleRepetition != 1 && cycleRepetition != 2 && cycleRepetition != 4 && cycleRepetition != 8 && cycleRepetition != 16 && cycleRepetition != 32 && cycleRepetition != 64)
			{
				result = false;
				if (!fullCheck)
				{
					return result;
				}
				if (!silentMode)
				{
					this.m_SendMessage(MessageIDList.ID_FLCM_TASK_INVALID_CYCLE_REPETITION_VALUE, MessagePriority.Error, this, new object[]
					{
						data.ShortName.GetValue(entity)
					});
				}
			}
			// For an application task, each of its child communication tasks is checked; a
			// standalone communication task is checked directly.
			if (this.busCfgData.Entities.ApplicationTask.CanHandleEntity(entity))
			{
				foreach (IObjectBase communicationTask in applicationTaskRelations.IsParentOfBusCfgCommunicationTask.Children(entity))
				{
					if (!this.AreSignalsOfTaskCompatible(communicationTask, fullCheck, silentMode))
					{
						result = false;
						if (!fullCheck)
						{
							return result;
						}
					}
				}
			}
			else if (this.busCfgData.Entities.CommunicationTask.CanHandleEntity(entity) && !this.AreSignalsOfTaskCompatible(entity, fullCheck, silentMode))
			{
				result = false;
				if (!fullCheck)
				{
					return result;
				}
			}
			return result;
		}

		/// <summary>
		/// Ground-state tasks skip the syntax check but are still tested for duplicate names; the
		/// duplicate checks run only if the syntax check passed.
		/// </summary>
		internal bool IsTaskNameValid(string taskId, bool silentMode)
		{
			IBusCfgAbstractTaskRelations taskRelations = this.busCfgData.Entities.AbstractTask.Relations;
			IBusCfgAbstractTaskData data = this.busCfgData.Entities.AbstractTask.Data;
			IBusCfgCommunicationTaskRelations communicationTaskRelations = this.busCfgData.Entities.CommunicationTask.Relations;
			IBusCfgCommunicationTaskData communicationTaskData = this.busCfgData.Entities.CommunicationTask.Data;
			IBusCfgAbstractTaskData abstractTaskData = this.busCfgData.Entities.AbstractTask.Data;
			IBusCfgECURelations ecuRelations = this.busCfgData.Entities.ECU.Relations;
			bool result = true;
			if (!this.busCfgData.Entities.AbstractTask.ContainsEntity(taskId))
			{
				throw new EntityDoesNotExistException(taskId);
			}
			IObjectBase entity = this.busCfgData.Entities.AbstractTask.GetEntity(taskId);
			IObjectBase parent = taskRelations.IsChildOfBusCfgECU.Children(entity).First<IObjectBase>();
			if (!this.busCfgData.Entities.GroundStateTask.CanHandleEntity(entity))
			{
				// The first regex match must equal the whole name. "a-b" matches only "a" and
				// fails, and "1abc" matches "abc" and fails. An empty name yields an empty match
				// equal to itself, so the Trim length test is what rejects it.
				Regex regex = new Regex("[_a-zA-Z]+[_a-zA-Z0-9]*");
				if (regex.Match(data.ShortName.GetValue(entity)).ToString().CompareTo(data.ShortName.GetValue(entity)) != 0 || data.ShortName.GetValue(entity).Trim().Length == 0)
				{
					result = false;
					if (!silentMode)
					{
						this.m_SendMessage(MessageIDList.ID_FLCM_TASK_INVALID_NAME, MessagePriority.Error, this, new object[]
						{
							data.ShortName.GetValue(entity)
						});
					}
				}
			}
			if (result)
			{
				foreach (IObjectBase task in ecuRelations.IsParentOfBusCfgApplicationTask.Children(parent))
				{
					// The reference comparison excludes the task itself. Each clashing task sends
					// its own message, so two duplicates produce two messages.
					if (task != entity && data.ShortName.GetValue(entity).Equals(data.ShortName.GetValue(task)))
					{
						result = false;
						if (!silentMode)
						{
							this.m_SendMessage(MessageIDList.ID_FLCM_NAME_NOT_UNIQUE, MessagePriority.Error, this, new object[]
							{
								data.ShortName.GetValue(entity)
							});
						}
					}
				}
				foreach (IObjectBase communicationTask in ecuRelations.IsParentOfBusCfgCommunicationTask.Children(parent))
				{
					// Only standalone communication tasks are compared, as in the overlap check.
					if (communicationTask != entity && !communicationTaskRelations.IsChildOfBusCfgApplicationTask.Children(communicationTask).Any<IObjectBase>() && communicationTaskData.ShortName.GetValue(entity).Equals(communicationTaskData.ShortName.GetValue(communicationTask)))
					{
						result = false;
						if (!silentMode)
						{
							this.m_SendMessage(MessageIDList.ID_FLCM_NAME_NOT_UNIQUE, MessagePriority.Error, this, new object[]
							{
								communicationTaskData.ShortName.GetValue(entity)
							});
						}
					}
				}
				// Ground-state tasks of the same ECU are compared as well, so a name may not
				// repeat across application, standalone communication and ground-state tasks.
				foreach (IObjectBase groundStateTask in ecuRelations.IsParentOfBusCfgGroundStateTask.Children(parent))
				{
					if (groundStateTask != entity && abstractTaskData.ShortName.GetValue(entity).Equals(abstractTaskData.ShortName.GetValue(groundStateTask)))
					{
						result = false;
						if (!silentMode)
						{
							this.m_SendMessage(MessageIDList.ID_FLCM_NAME_NOT_UNIQUE, MessagePriority.Error, this, new object[]
							{
								abstractTaskData.ShortName.GetValue(entity)
							});
						}
					}
				}
			}
			return result;
		}
	}
}
