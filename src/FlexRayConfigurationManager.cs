/*
 * Manages the FlexRay configuration part of a project. It holds the KMatrix and bus-configuration
 * data models and passes them to a consistency checker, a node configuration supporter and a
 * configuration wizard, and it creates further helpers only when they are first requested. When
 * the project manager assigns a new data object, the DataObject setter rebinds every collaborator
 * to the new models. It then runs version-dependent repair and migration steps, checks
 * consistency, refreshes derived data such as WCETs, and writes the running assembly versions back
 * into the root. Clearing empties both models and raises the same notification event that loading
 * raises. Status messages go out through the SendMessage delegate given at construction.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;

	using TorneTec.Hbc.Data;

	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces;
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
	using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
	using torneTec.FlexRayMM.FlexRayConfigurationManager.Internal.Handler;
	using torneTec.FlexRayMM.FlexRayConfigurationManager.ParameterAccessLib;
	using torneTec.FlexRayMM.FlexRayDataModel;
	using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
	using torneTec.FlexRayMM.MessageManager.Interfaces;
	using torneTec.FlexRayMM.ProjectManager.Interfaces;

	/// <summary>
	/// Top level class of the FlexRay Configuration Manager for accessing its facets.
	/// </summary>
	public class FlexRayConfigurationManager : IFlexRayConfigurationManager, IChangableProjectComponent, IProjectComponent
	{
		/** @name AGetter - Methods
		Encapsulate internal mechanisms and getting objects for internal uses. */
		///@{

		/// <summary>
		/// Get the CA Data.
		/// </summary>
		/// <returns>The CA Data.</returns>
		public IBusCfgData GetBusCfgData()
		{
			return busCfgData;
		}

		/// <summary>
		/// Get the KMatrix Data.
		/// </summary>
		/// <returns>The KMatrix Data.</returns>
		public IKMatrixData GetKMatrixData()
		{
			return kMatrixData;
		}

		public IMembershipHandler GetCCMembershipHandler()
		{
			return m_CCMembershipHandler;
		}

		/// <summary>
		/// The wizard, checker and supporter returned here are the instances created and linked to
		/// each other in the constructor, and they stay the same for the life of this object.
		/// </summary>
		public IdSPACENodeConfigurationWizard GetdSPACENodeConfigurationWizard()
		{
			return m_torneTecNodeConfigurationWizard;
		}

		public IdSPACENodeConsistencyChecker GetdSPACENodeConsistencyChecker()
		{
			return m_torneTecNodeConsistencyChecker;
		}

		public IdSPACENodeConfigurationSupporter GetdSPACENodeConfigurationSupporter()
		{
			return m_torneTecNodeConfigurationSupporter;
		}

		///@}

		/// AGetter
		/**@}*/

		void IProjectComponent.ClearDataStructure()
		{
			// Clear is called on the model objects already held rather than replacing them, so
			// earlier references to them now see empty data.
			this.busCfgData.Clear();
			this.kMatrixData.Clear();

			//We need the notification here to update the TopLevelTreeNodeView
			this.OnDataSetOrCleared();

			// The task/frame direction cache is initialized after clearing, so it is built from
			// the empty models.
			this.m_torneTecNodeConfigurationSupporter.InitializeTaskFrameDirectionCache();
		}

		/// <summary>
		/// The getter always returns null. The setter performs the whole project load: rebinding,
		/// repair, consistency check, migration, refresh and version stamping. A failing load is
		/// signalled by ArgumentException.
		/// </summary>
		object IProjectComponent.DataObject
		{
			get
			{
				return null;
			}

			set
			{
				// A null value is rejected before anything is rebound, so the current data
				// references stay as they were.
				if (value == null)
				{
					throw new ArgumentException("Value is null");
				}

				//The project manager replaces its dataobjectwrapper by a new top level command,
				//which holds a new instance of the data model. Therefore we need to give
				//out references of maintained data structures.
				if (value is IBusDataAccessSupporter)
				{
					// Only a bus data-access supporter replaces the model references. For any
					// other non-null value the setter works on the models already held.
					this.SetDataStructuresReferences(
						((IBusDataAccessSupporter)value).FlexRayDataModel.KMatrixData(null),
						((IBusDataAccessSupporter)value).FlexRayDataModel.BusCfgData(null));
				}

				// rootData is read before the try block so that the final version stamp after all
				// steps can reuse it.
				IBusCfgRootData rootData = this.busCfgData.Entities.Root.Data;

				IObjectBase root;

				//Using the datastructure is necessary because the loaded .cc only consists of
				//the ClusterConfiguration. Therefore we need the list of clusters to find the root element.

				try
				{
					root = this.busCfgData.Entities.Root.TopNodes.First();
					string currentVersion = rootData.FlexRayConfigurationManagerAssemblyVersion.GetValue(root);
					if (currentVersion.CompareTo("2.0.0.2") == 0)
					{
						// Part1 rewrites ECU signal ids before references between the models are
						// restored. Part2 walks the relations that exist after the restore, so
						// these three calls must stay in this order.
						this.BugFixForCBDI_3_0_Part1();
					}

					(this.GetdSPACENodeConfigurationSupporter() as torneTecNodeConfigurationSupporter).RestoreReferencesBetweenDataStructures(false);
					if (currentVersion.CompareTo("2.0.0.2") == 0)
					{
						this.BugFixForCBDI_3_0_Part2();
					}
				}
				catch
				{
					// Any exception from the block, including First() on an empty root list, is
					// replaced by this ArgumentException. The original exception type and message
					// are not passed on.
					throw new ArgumentException("Project load failed");
				}

				// Consistency is checked after restore and repair. A false result aborts the load
				// before migration, refresh or any version stamping.
				if (!this.GetdSPACENodeConsistencyChecker().CheckProjectDataConsistency())
				{
					throw new ArgumentException("Project load failed");
				}

				if (value is IBusDataAccessSupporter)
				{
					// ProjectSettings must have at least one top node. First() here is outside the
					// try block above, so an empty list throws InvalidOperationException directly.
					IObjectBase projectSettingsRoot = this.busCfgData.Entities.ProjectSettings.TopNodes.First();
					IParameterAccess parameterAccess = GetParameterAccess();
					// The stored parameter is a bool?, and .Value throws if it holds null.
					bool arePhysicalDataTypesDeduced =
						parameterAccess.GetParameter<bool?>(
						projectSettingsRoot,
						this.busCfgData.Entities.ProjectSettings.Data.ArePhysicalDataTypesDeduced).Value;

					IObjectBase busCfgDataRoot = this.busCfgData.Entities.Root.TopNodes.First();

					if (arePhysicalDataTypesDeduced)
					{
						this.m_torneTecNodeConfigurationSupporter.DeducePhysicalDataTypes();
					}

					//The migration to DataModel 3.0 requires checks whether the project 
					// has to be migrated in its semantic relationships.
					var toVersion = new Version(2, 0, 0, 2);

					var actVersion = new Version(this.busCfgData.Entities.Root.Data.DataManagerAssemblyVersion.GetValue(busCfgDataRoot));
					if (actVersion < toVersion)
					{
						// After this check, the data manager version is overwritten with the
						// running assembly's version. A project saved afterwards therefore skips
						// migration on its next load.
						this.MigrationTo3_0();
					}

					// Updating the assembly version of the datamanager, so that only dirty projects 
					// saved by newer version of the FlexRayConfigurationManager will be backwardly 
					// compatible.
					this.busCfgData.Entities.Root.Data.DataManagerAssemblyVersion.SetValue(
						busCfgDataRoot,
						System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

					//We need the notification here to update the TopLevelTreeNodeView
					this.OnDataSetOrCleared();

					// The cache is initialized only after migration and the notification, so it
					// reflects the fully loaded data.
					this.m_torneTecNodeConfigurationSupporter.InitializeTaskFrameDirectionCache();

					// After the WCET refresh, the KMatrix handler is marked as imported and its
					// change notification is raised. The handler is created at this point if it
					// does not exist yet.
					UpdateWCET();

					(this.GetKMatrixHandler() as KMatrixHandler).KMatrixFileImported = true;
					(this.GetKMatrixHandler() as KMatrixHandler).OnKMatrixFileImportedChanged();
				}

				if (root != null)
				{
					rootData.FlexRayConfigurationManagerAssemblyVersion.SetValue(
						root,
						FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location)
						.FileVersion.ToString());
				}
			}
		}

		/// <summary>
		/// Repairs bus-configuration signals whose ECUSignalId names no KMatrix signal by looking
		/// up a KMatrix signal with the same short name.
		/// </summary>
		private void BugFixForCBDI_3_0_Part1()
		{
			IKMatrixSignalData kmatrixSignalData = this.kMatrixData.Entities.Signal.Data;
			IBusCfgSignalData busCfgSignalData = this.busCfgData.Entities.Signal.Data;

			foreach (IObjectBase signal in this.busCfgData.Entities.Signal.TopNodes)
			{
				string ecuSignalId = busCfgSignalData.ECUSignalId.GetValue(signal);
				// Signals whose stored id already exists among the KMatrix signals are left
				// unchanged.
				if (!kMatrixData.Entities.Signal.ContainsEntity(ecuSignalId))
				{
					// try to find corresponding KMatrix-Signal
					foreach (IObjectBase kMatrixSignal in this.kMatrixData.Entities.Signal.TopNodes)
					{
						// The loop does not stop at the first match. With duplicate short names,
						// the id of the last matching KMatrix signal is kept: two KMatrix signals
						// "Speed" with ids A then B leave B.
						if (kmatrixSignalData.ShortName.GetValue(kMatrixSignal).Equals(busCfgSignalData.ShortName.GetValue(signal)))
						{
							busCfgSignalData.ECUSignalId.SetValue(signal, kmatrixSignalData.Id.GetValue(kMatrixSignal));                            
						}
					}
				}
			}
		}

		/// <summary>
		/// For every bus signal instance, checks that each of its bus ports mirrors a KMatrix port
		/// of the linked ECU signal instance. Unmatched ports are reported and the signal is
		/// removed from simulation and monitoring for that port.
		/// </summary>
		private void BugFixForCBDI_3_0_Part2()
		{
			IBusCfgSignalInstanceRelations busCfgSignalInstanceRelations = busCfgData.Entities.SignalInstance.Relations;
			IBusCfgSignalInstanceData busCfgSignalInstanceData = busCfgData.Entities.SignalInstance.Data;
			IBusCfgSignalData busCfgSignalData = this.busCfgData.Entities.Signal.Data;

			IBusCfgAbstractPortRelations busCfgAbstractPortRelations = this.busCfgData.Entities.AbstractPort.Relations;
			IBusCfgInPortData busCfgInPortData = this.busCfgData.Entities.InPort.Data;
			IBusCfgOutPortData busCfgOutPortData = this.busCfgData.Entities.OutPort.Data;

			IKMatrixSignalInstanceRelations kMatrixSignalInstanceRelations = this.kMatrixData.Entities.SignalInstance.Relations;

			IBusCfgECUData busCfgECUData = this.busCfgData.Entities.ECU.Data;

			// Distinct().ToList() takes a snapshot, so each instance is visited once and removals
			// inside the loop do not change the sequence being iterated.
			foreach (IObjectBase signalInstance in this.busCfgData.Entities.SignalInstance.TopNodes.Distinct<IObjectBase>().ToList<IObjectBase>())
			{
				// Every signal instance must have an ECU signal instance reference, otherwise
				// First() throws.
				IObjectBase ecuSignalInstanceRef = busCfgSignalInstanceRelations.ECUSignalInstanceRef.Children(signalInstance).First<IObjectBase>();

				foreach (IObjectBase busCfgInPort in busCfgSignalInstanceRelations.IsChildOfBusCfgInPort.Children(signalInstance).Distinct<IObjectBase>().ToList<IObjectBase>())
				{
					bool isFound = false;

					// IsMonitored is a nullable flag, and .Value throws if it is unset.
					bool isMonitored = busCfgInPortData.IsMonitored.GetValue(busCfgInPort).Value;
					if (isMonitored)
					{
						foreach (IObjectBase kMatrixOutPort in kMatrixSignalInstanceRelations.IsChildOfKMatrixOutPort.Children(ecuSignalInstanceRef))
						{
							// The KMatrix port under the bus in-port is compared by reference with
							// each KMatrix out port of the ECU signal instance. A monitored
							// in-port is accepted when it mirrors a sending port.
							if (busCfgAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(busCfgInPort).First<IObjectBase>() == kMatrixOutPort)
							{
								isFound = true;
								break;
							}
						}
					}

					// Simulation is considered only when the port is not monitored, so a port with
					// both flags is checked only as monitored. A port with neither flag is never
					// found and is removed below.
					bool isSimulated = !isMonitored && busCfgInPortData.IsSimulated.GetValue(busCfgInPort).Value;
					if (isSimulated)
					{
						// A simulated in-port is accepted when its KMatrix port is one of the
						// KMatrix in ports of the ECU signal instance.
						foreach (IObjectBase kMatrixInPort in kMatrixSignalInstanceRelations.IsChildOfKMatrixInPort.Children(ecuSignalInstanceRef))
						{
							if (busCfgAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(busCfgInPort).First<IObjectBase>() == kMatrixInPort)
							{
								isFound = true;
								break;
							}
						}
					}

					if (!isFound)
					{
						IObjectBase busCfgSignal = busCfgSignalInstanceRelations.IsChildOfBusCfgSignal.Children(signalInstance).First<IObjectBase>();

						// The info message names the signal's short name and the port id before
						// removal starts.
						this.m_SendMessage(MessageIDList.UI00957_RemoveUnsharedRelatedSignals, MessagePriority.Info, this,
                            busCfgSignalData.ShortName.GetValue(busCfgSignal),
                            busCfgInPortData.ECUPortId.GetValue(busCfgInPort));

						// Removal always uses the first ECU top node as the owning ECU.
						IObjectBase busCfgECU = this.busCfgData.Entities.ECU.TopNodes.First<IObjectBase>();
						// Each removal has its own try block with an empty catch. A failing
						// simulation removal still lets the monitoring removal run, and neither
						// error is reported.
						try
						{
							this.m_torneTecNodeConfigurationSupporter.RemoveSignalFromSimulation(
                                busCfgECUData.Id.GetValue(busCfgECU),
                                busCfgSignalInstanceData.Id.GetValue(signalInstance),
                                busCfgInPortData.ECUPortId.GetValue(busCfgInPort));
						}
						catch { }

						try
						{
							this.m_torneTecNodeConfigurationSupporter.RemoveSignalFromMonitoring(
                                busCfgECUData.Id.GetValue(busCfgECU),
                                busCfgSignalInstanceData.Id.GetValue(signalInstance),
                                busCfgInPortData.ECUPortId.GetValue(busCfgInPort));
						}
						catch { }
					}
				}
			}

			// The second pass covers bus out-ports. No flags are consulted: every out-port must
			// mirror a KMatrix out port of the same ECU signal instance.
			foreach (IObjectBase signalInstance in this.busCfgData.Entities.SignalInstance.TopNodes.Distinct<IObjectBase>().ToList<IObjectBase>())
			{
				IObjectBase ecuSignalInstanceRef = busCfgSignalInstanceRelations.ECUSignalInstanceRef.Children(signalInstance).First<IObjectBase>();

				foreach (IObjectBase busCfgOutPort in busCfgSignalInstanceRelations.IsChildOfBusCfgOutPort.Children(signalInstance).Distinct<IObjectBase>().ToList<IObjectBase>())
				{
					bool isFound = false;

					foreach (IObjectBase kMatrixOutPort in kMatrixSignalInstanceRelations.IsChildOfKMatrixOutPort.Children(ecuSignalInstanceRef))
					{
						if (busCfgAbstractPortRelations.IsParentOfKMatrixAbstractPort.Children(busCfgOutPort).First<IObjectBase>() == kMatrixOutPort)
						{
							isFound = true;
							break;
						}
					}

					if (!isFound)
					{
						IObjectBase busCfgSignal = busCfgSignalInstanceRelations.IsChildOfBusCfgSignal.Children(signalInstance).First<IObjectBase>();
						IObjectBase busCfgECU = this.busCfgData.Entities.ECU.TopNodes.First<IObjectBase>();

						this.m_SendMessage(MessageIDList.UI00957_RemoveUnsharedRelatedSignals, MessagePriority.Info, this,
                            busCfgSignalData.ShortName.GetValue(busCfgSignal),
                            busCfgOutPortData.ECUPortId.GetValue(busCfgOutPort));

						try
						{
							this.m_torneTecNodeConfigurationSupporter.RemoveSignalFromSimulation(
                                busCfgECUData.Id.GetValue(busCfgECU),
                                busCfgSignalInstanceData.Id.GetValue(signalInstance),
                                busCfgInPortData.ECUPortId.GetValue(busCfgOutPort));
						}
						catch { }

						try
						{
							this.m_torneTecNodeConfigurationSupporter.RemoveSignalFromMonitoring(
                                busCfgECUData.Id.GetValue(busCfgECU),
                                busCfgSignalInstanceData.Id.GetValue(signalInstance),
                                busCfgInPortData.ECUPortId.GetValue(busCfgOutPort));
						}
						catch { }
					}
				}
			}
		}

		/// <summary>
		/// Recomputes the WCET of every communication task of one ECU and reports a message when
		/// any value changed.
		/// </summary>
		private void UpdateWCET()
		{
			// Only the first root, its first cluster and that cluster's first ECU are considered.
			// An empty list at any level makes First() throw.
			IObjectBase root = this.busCfgData.Entities.Root.TopNodes.First();
			IBusCfgRootRelations busCfgRootRelations = this.busCfgData.Entities.Root.Relations;

			IObjectBase cluster = busCfgRootRelations.IsParentOfBusCfgCluster.Children(root).First<IObjectBase>();
			IBusCfgClusterRelations busCfgClusterRelations = this.busCfgData.Entities.Cluster.Relations;

			IObjectBase responseNode = busCfgClusterRelations.IsParentOfBusCfgECU.Children(cluster).First<IObjectBase>();
			IBusCfgECURelations busCfgECURelations = this.busCfgData.Entities.ECU.Relations;

			IBusCfgCommunicationTaskData communicationTaskData = this.busCfgData.Entities.CommunicationTask.Data;

			// The snapshot array is sized from the task count before the refresh.
			uint[] oldWcet = new uint[busCfgECURelations.IsParentOfBusCfgCommunicationTask.Children(responseNode).Count()];
			int arrayPos = 0;
			bool changed = false;

			foreach (IObjectBase commTask in busCfgECURelations.IsParentOfBusCfgCommunicationTask.Children(responseNode))
			{
				// WCET is stored as text and parsed with the en-US culture, so the result does not
				// depend on the user's regional settings.
				oldWcet[arrayPos] = Convert.ToUInt32(communicationTaskData.WCET.GetValue(commTask), System.Globalization.CultureInfo.GetCultureInfo("en-US"));
				arrayPos++;
			}

			(this.GetdSPACENodeConfigurationSupporter() as torneTecNodeConfigurationSupporter).RefreshAllTasksWCETs(responseNode);

			arrayPos = 0;
			// Values are compared by position, the n-th task before against the n-th task after.
			// For example, old [100, 200] and new [100, 250] set changed.
			foreach (IObjectBase commTask in busCfgECURelations.IsParentOfBusCfgCommunicationTask.Children(responseNode))
			{
				if (oldWcet[arrayPos] != Convert.ToUInt32(communicationTaskData.WCET.GetValue(commTask), System.Globalization.CultureInfo.GetCultureInfo("en-US")))
				{
					changed = true;
				}
				arrayPos++;
			}
			if (changed)
			{
				// A single message is sent no matter how many tasks changed.
				this.m_SendMessage(MessageIDList.UI00310_WCETValuesHaveChanged, MessagePriority.Info, this, null);
			}
		}

		/// <summary>
		/// Fills in transmission-mode parameters for frames that have none, removes unused L-PDUs,
		/// and sets the relative cluster path setting.
		/// </summary>
		private void MigrationTo3_0()
		{
			// The project default can be null, which counts as differing from any new value below.
			uint? defaultValueOfProject = this.busCfgData.Entities.ProjectSettings.Data.DefaultGlobalTransmissionMode.GetValue(
				this.busCfgData.Entities.ProjectSettings.TopNodes.First());

			// Check whether the Timings have to be corrected to be unique within their
			// Transmission Mode Declarations.
			bool isTimingOrderCorrectionRequired = false;
			IObjectBase rootKMatrix = this.kMatrixData.Entities.Root.TopNodes.FirstOrDefault();
			if (rootKMatrix != null)
			{
				string eCUNetworkFileFormat = this.kMatrixData.Entities.Root.Data.ECUNetworkFileFormat.GetValue(rootKMatrix);
				// Timing correction applies only when a KMatrix root exists and its file format
				// equals "AUTOSAR" ignoring case. A null or empty format disables it.
				isTimingOrderCorrectionRequired = !string.IsNullOrEmpty(eCUNetworkFileFormat) && eCUNetworkFileFormat.ToUpperInvariant() == "AUTOSAR";
			}

			foreach (IObjectBase hilFrame in this.busCfgData.Entities.Frame.TopNodes)
			{
				// Only frames without a default transmission mode timing are initialized, so
				// frames that already have one keep their settings.
				if (!this.busCfgData.Entities.Frame.Relations.DefaultTransmissionModeTiming.Children(hilFrame).Any())
				{
					uint newTransmissionModeValue = this.GetTransmissionModeValueToBeSet(isTimingOrderCorrectionRequired, hilFrame);
					// Example: with a project default of 1, a new value of 0 gives true and a new
					// value of 1 gives false. With no project default the flag is always true.
					bool attributeValueDiffersFromDefaultValue = !defaultValueOfProject.HasValue || newTransmissionModeValue != defaultValueOfProject.Value;

					this.m_torneTecNodeConfigurationSupporter.SetInitialTransmissionModeParameters(
						hilFrame,
						attributeValueDiffersFromDefaultValue,
						newTransmissionModeValue,
						this.kMatrixData);
				}
			}

			// Remove obsolete HIL L-PDUs
			RemoveObsoleteHilLPdus(this.busCfgData.Entities.LPDU.TopNodes.ToList<IObjectBase>());

			// Set the SaveRelativeCommunicationClusterPath parameter
			var projectSettings = this.busCfgData.Entities.ProjectSettings.TopNodes.FirstOrDefault();
			// The L-PDU cleanup just above receives a ToList copy, so deletions do not change the
			// list being walked. Afterwards the path setting is copied from the KMatrix handler,
			// which is created here if needed.
			this.busCfgData.Entities.ProjectSettings.Data.SaveRelativeCommunicationClusterPath.SetValue(
				projectSettings, this.GetKMatrixHandler().SaveRelativeKMatrixFilePath);
		}

		/// <summary>
		/// Determine the transmission mode value to be set.
		/// </summary>
		private uint GetTransmissionModeValueToBeSet(bool isTimingOrderCorrectionRequired, IObjectBase hilFrame)
		{
			// 1 is returned unless every condition below holds.
			uint newTransmissionModeValue = 1u;

			if (isTimingOrderCorrectionRequired && hilFrame != null)
			{
				var rel = this.busCfgData.Entities.Frame.Relations;
				var kMatrixFrame = rel.ECUFrameRef.Children(hilFrame).FirstOrDefault();
				if (kMatrixFrame != null)
				{
					var kMatrixRel = this.kMatrixData.Entities.Frame.Relations;
					// Multiplexed frames keep the value 1.
					if (!kMatrixRel.IsParentOfKMatrixFrameMultiplexer.Children(kMatrixFrame).Any<IObjectBase>())
					{
						var relation2 = kMatrixRel.IsParentOfKMatrixTransmissionModeDeclaration.Children(kMatrixFrame).FirstOrDefault<IObjectBase>();

						if (relation2 != null)
						{
							List<IObjectBase> cyclicControlledTimingList = new List<IObjectBase>();

							// Collects the distinct cyclic controlled timings, taking at most the
							// first one under each transmission mode timing.
							foreach (IObjectBase transmissionModeTiming in this.kMatrixData.Entities.TransmissionModeDeclaration.Relations.IsParentOfKMatrixTransmissionModeTiming.Children(relation2))
							{
								IObjectBase cyclicControlledTiming = this.kMatrixData.Entities.TransmissionModeTiming.Relations.IsParentOfKMatrixCyclicControlledTiming.
									Children(transmissionModeTiming).FirstOrDefault();

								if (cyclicControlledTiming != null && !cyclicControlledTimingList.Contains(cyclicControlledTiming))
								{
									cyclicControlledTimingList.Add(cyclicControlledTiming);
								}
							}

							// Exactly two distinct timings are required. One or three timings
							// leave the value at 1.
							if (cyclicControlledTimingList.Count == 2)
							{
								var cyclicControlledTimingData = this.kMatrixData.Entities.CyclicControlledTiming.Data;

								double? repetition0 = cyclicControlledTimingData.RepeatingTimeRangeMaxValue.GetValue(cyclicControlledTimingList[0]);
								double? repetition1 = cyclicControlledTimingData.RepeatingTimeRangeMaxValue.GetValue(cyclicControlledTimingList[1]);

								if (repetition0 != null && repetition1 != null)
								{
									int comparison = repetition0.Value.CompareTo(repetition1.Value);
									// Equal maximum repetition times, for example 0.01 and 0.01,
									// give 0. Different times such as 0.01 and 0.02 keep 1.
									if (comparison == 0)
									{
										newTransmissionModeValue = 0;
									}
								}
								else
								{
									// If either timing has no repetition maximum, the value
									// becomes 0.
									newTransmissionModeValue = 0;
								}
							}
						}
					}
				}
			}

			return newTransmissionModeValue;
		}

		public Type GetDeserializationType(System.Reflection.AssemblyName assemblyName, string typeName)
		{
			Type deserializationType = null;

			// Each call builds a new bus-configuration DataStructure only to ask it for the type,
			// so calls share no state.
			IDataStructure dataStructure = new DataStructure(EDataStructureType.HilBusConfiguration, this.m_SendMessage);
			deserializationType = ((IProjectComponent)dataStructure).GetDeserializationType(assemblyName, typeName);

			return deserializationType;
		}

#pragma warning disable 693

		/// <summary>
		/// Both accessors delegate to the static ParametersConfigurator and use no state of this
		/// instance.
		/// </summary>
		public void SetParameter<T>(IObjectBase element, IDataAccessor<T> parameter, T value)
		{
			ParametersConfigurator.SetParameter<T>(element, parameter, value);
		}

		public T GetParameter<T>(IObjectBase element, IDataAccessor<T> parameter)
		{
			return ParametersConfigurator.GetParameter<T>(element, parameter);
		}

#pragma warning restore 693

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="sendMessage">MessageManager function for exchanging status messages. Eg.: this.SendMessage</param>
		public FlexRayConfigurationManager(SendMessage sendMessage)
		{
			this.m_SendMessage = sendMessage;

			// Creation order follows the dependencies: the checker first, then the supporter,
			// which needs the checker and this object, then the wizard, which needs both.
			this.m_torneTecNodeConsistencyChecker = new torneTecNodeConsistencyChecker(sendMessage);
			this.m_torneTecNodeConfigurationSupporter = new torneTecNodeConfigurationSupporter(this.m_torneTecNodeConsistencyChecker, this, sendMessage);
			this.m_torneTecNodeConfigurationWizard = new torneTecNodeConfigurationWizard(
                this.m_torneTecNodeConfigurationSupporter,
                this.m_torneTecNodeConsistencyChecker,
                this.m_SendMessage);

			// The supporter receives the wizard after the wizard is created, which completes the
			// link between the two.
			this.m_torneTecNodeConfigurationSupporter.ConfiguredSPACENodeConfigurationWizard(this.m_torneTecNodeConfigurationWizard);

			this.m_CCMembershipHandler = new MembershipHandler(this, this.m_SendMessage);

			this.m_CRCHelper = new CRCHelper(this, this.m_SendMessage);

			// Parameter access is created lazily by GetParameterAccess.
			this.pAccess = null;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="messageHandler">MessageManager function for exchanging status messages. Eg.: this.MessageHandler</param>
		public FlexRayConfigurationManager(IMessageManagerMessageSaver messageHandler)
		{
			this.m_MessageHandler = messageHandler;
			// The message handler is kept so that GetKMatrixHandler can use the handler-based
			// constructor.
			this.m_SendMessage = new SendMessage(messageHandler.SendMessage);

			this.m_torneTecNodeConsistencyChecker = new torneTecNodeConsistencyChecker(this.m_SendMessage);
			this.m_torneTecNodeConfigurationSupporter = new torneTecNodeConfigurationSupporter(this.m_torneTecNodeConsistencyChecker, this, this.m_SendMessage);
			this.m_torneTecNodeConfigurationWizard = new torneTecNodeConfigurationWizard(
                this.m_torneTecNodeConfigurationSupporter,
                this.m_torneTecNodeConsistencyChecker,
                this.m_SendMessage);

			this.m_torneTecNodeConfigurationSupporter.ConfiguredSPACENodeConfigurationWizard(this.m_torneTecNodeConfigurationWizard);

			this.m_CCMembershipHandler = new MembershipHandler(this, this.m_SendMessage);

			this.m_CRCHelper = new CRCHelper(this, this.m_SendMessage);

			this.pAccess = null;
		}

		/// <summary>
		/// action that needs to be taken after reading ECU network file
		/// not in KMatrixHandler because of separation of concern
		/// (KMatrixHandler should be used for HIL-specific stuff)
		/// </summary>
		public void RefreshAfterECUNetworkRead()
		{
			// The three collaborators are refreshed in this fixed order: supporter, wizard,
			// checker.
			this.m_torneTecNodeConfigurationSupporter.RefreshAfterECUNetworkRead();
			this.m_torneTecNodeConfigurationWizard.RefreshAfterECUNetworkRead();
			this.m_torneTecNodeConsistencyChecker.RefreshAfterECUNetworkRead();
		}

		public void SetDataStructuresReferences(IKMatrixData kMatrixData, IBusCfgData busCfgData)
		{
			// The model fields stay null until this is called, so loading or clearing before it
			// fails.
			this.kMatrixData = kMatrixData;
			this.busCfgData = busCfgData;

			// The checker, supporter and wizard all receive the same model references as this
			// object.
			this.m_torneTecNodeConsistencyChecker.SetDataStructuresReferences(kMatrixData, busCfgData);
			this.m_torneTecNodeConfigurationSupporter.SetDataStructuresReferences(kMatrixData, busCfgData);
			this.m_torneTecNodeConfigurationWizard.SetDataStructuresReferences(kMatrixData, busCfgData);
		}

		public IParameterAccess GetParameterAccess()
		{
			if (this.pAccess == null)
			{
				// Created once and reused for every later call.
				this.pAccess = new ParameterAccess(this);
			}
			return this.pAccess;
		}

        public IHardwareConfigurationHelper GetHardwareConfigurationHelper()
		{
			if (m_HardwareConfigurationHelper == null)
			{
                // Creating this helper also creates the parameter access object if it does not
                // exist yet.
                m_HardwareConfigurationHelper = new HardwareConfigurationHelper(this, GetParameterAccess(), m_SendMessage);
			}
            return m_HardwareConfigurationHelper;
		}

		public ICRCHelper GetCRCHelper()
		{
			return this.m_CRCHelper;
		}

		public IPathHelper GetPathHelper()
		{
            // m_PathHelper is static, so one instance is shared by every
            // FlexRayConfigurationManager.
            if (m_PathHelper == null)
			{
                m_PathHelper = new PathHelper();
			}
            return m_PathHelper;
		}

		public IKMatrixHandler GetKMatrixHandler()
		{
			if (this.m_KMatrixHandler == null)
			{
				// The KMatrix handler constructor is chosen by which constructor built this
				// object.
				if (this.m_MessageHandler != null)
				{
					this.m_KMatrixHandler = new KMatrixHandler(this, this.m_MessageHandler);
				}
				else
				{
					this.m_KMatrixHandler = new KMatrixHandler(this, this.m_SendMessage);
				}
			}
			return this.m_KMatrixHandler;
		}

		/// <summary>
		/// Remove the old L-PDUs from the cluster which were created for simulating and monitoring
		/// signals on the FlexRay network and now need to be removed, because of the optimization. 
		/// </summary>
		/// <param name="hilLPduList">The list of candidates to be removed.</param>
		internal void RemoveObsoleteHilLPdus(IEnumerable<IObjectBase> hilLPduList)
		{
			// Nothing happens if the supporter is not of the concrete type or if the list is null.
			var nodeConfigurationSupporter = this.GetdSPACENodeConfigurationSupporter() as torneTecNodeConfigurationSupporter;
			if (nodeConfigurationSupporter != null && hilLPduList != null)
			{
				var lpduRelations = this.busCfgData.Entities.LPDU.Relations;

				var commTasks = new List<IObjectBase>();

				foreach (var hilLPdu in hilLPduList)
				{
					// An L-PDU counts as used if it is related to any bus out-port or in-port.
					bool isUsed = lpduRelations.IsChildOfBusCfgOutPort.Children(hilLPdu).Any() ||
							  lpduRelations.IsChildOfBusCfgInPort.Children(hilLPdu).Any();

					// For an unused L-PDU, the link to its second-channel counterpart is removed
					// and that counterpart's common Tx buffer mode is reset. Its communication
					// tasks are recorded, then the L-PDU is deleted.
					if (!isUsed)
					{
						// Remove channel relation
						var channelLPdu = nodeConfigurationSupporter.RemoveRelatedElementOnTheSecondChannel(
															 hilLPdu,
															 lpduRelations.RelatedHILLPDUOnTheSecondChannel);

						// Reset the common Tx buffer mode
						if (channelLPdu != null)
						{
							nodeConfigurationSupporter.ResetLPDUCommonTXBufferMode(channelLPdu);
						}

						// Tasks are read before Delete and deduplicated, so each affected task is
						// recalculated once.
						foreach (var ct in lpduRelations.IsChildOfBusCfgCommunicationTask.Children(hilLPdu))
						{
							if (!commTasks.Contains(ct))
							{
								commTasks.Add(ct);
							}
						}

						this.busCfgData.Entities.LPDU.Delete(hilLPdu);
					}
				}

				var elementIdAccessor = this.busCfgData.Entities.Element.Data.Id;
				// WCETs are recalculated by element id only after all deletions have finished.
				foreach (var commTask in commTasks)
				{
					nodeConfigurationSupporter.RecalculateWCET(
						elementIdAccessor.GetValue(commTask));
				}
			}
		}

		#region Private Fields

		private MembershipHandler m_CCMembershipHandler;

		private torneTecNodeConfigurationSupporter m_torneTecNodeConfigurationSupporter;

		private torneTecNodeConfigurationWizard m_torneTecNodeConfigurationWizard;

		private torneTecNodeConsistencyChecker m_torneTecNodeConsistencyChecker;

		private IKMatrixData kMatrixData;

		private IBusCfgData busCfgData;

		private IMessageManagerMessageSaver m_MessageHandler = null;
		private SendMessage m_SendMessage = null;

		private ParameterAccess pAccess = null;
		private CRCHelper m_CRCHelper;
		private HardwareConfigurationHelper m_HardwareConfigurationHelper;
		/// <summary>
		/// Static field, shared across all instances.
		/// </summary>
		private static PathHelper m_PathHelper;

		/// <summary>
		/// Created on first use by GetKMatrixHandler.
		/// </summary>
		private KMatrixHandler m_KMatrixHandler = null;

		private const int m_CurrentProjectFileVersion = 3;

		#endregion

		/// <summary>
		/// True, if the FlexRay configuration been changed from the last saving. Otherwise false.
		/// </summary>
		public bool IsChanged
		{
			get { return this.m_IsChanged; }
			set
			{
				// The event fires only on an actual change, so setting the same value twice raises
				// it once.
				if (this.m_IsChanged != value)
				{
					this.m_IsChanged = value;
					this.OnIsChangedPropertyChangedEvent(this.m_IsChanged);
				}
			}
		}

		public bool SchemaValidation { get; set; }

		private bool m_IsChanged = false;


		/// <summary>
		/// Add event handler for notification about changed implemented data structures: BusDataAccessSupporter
		/// </summary>
		public event EventHandler DataSetOrClearedEvent;

		/// <summary>
		/// Notifies that the DataObject was set or the DataObject was cleared
		/// </summary>
		protected void OnDataSetOrCleared()
		{
			// Raised by both loading and clearing. The null check skips the call when no handler
			// is attached.
			if (this.DataSetOrClearedEvent != null)
			{
				this.DataSetOrClearedEvent(this, new EventArgs());
			}
		}

		public event IsChangedPropertyChanged IsChangedPropertyChangedEvent;

		protected void OnIsChangedPropertyChangedEvent(bool NewValue)
		{
			// Raised with the new value after the backing field has been updated.
			if (this.IsChangedPropertyChangedEvent != null)
			{
				IsChangedPropertyChangedEvent(NewValue);
			}
		}
	}
}
