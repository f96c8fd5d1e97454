using System;
using System.Linq;
using TorneTec.Hbc.Data;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// Class responsible for node-specific (torneTec manageable) operations performed under BusCfg data modell.
    /// </summary>
    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
    {
        //#################################################### Methods ###################################################################

        /// <summary>
        /// Checks whether the supplied torneTec specific node settings are compatible with the hardware and the current configuration.
        /// The settings are applied temporarily and the previous values are restored before the method returns.
        /// </summary>
        /// <param name="nodeId">ECU entity id.</param>
        /// <param name="boardType">Desired board type.</param>
        /// <param name="IOBoardType">Desired I/O board type.</param>
        /// <param name="CCType">Desired controller type.</param>
        /// <param name="silentMode">If set to true the error messages are not raised.</param>
        /// <returns>The information if specified configuration is allowed.</returns>
        /// <exception cref="EntityDoesNotExistException">The supplied id does not exist in the supplied XML file.</exception>
        /// <exception cref="IncorrectEntityTypeException">Supplied id does not represent the expected data model entity type (ECU).</exception>
        /// <exception cref="ArgumentException">
        /// <para>Supplied board type is not supported by the module.</para>
        /// <para>Supplied I/O board type is not supported by the module.</para>
        /// <para>Supplied controller type is not supported by the module.</para>
        /// </exception>
        internal EBoardTypeCompatibilityLevel CheckConfigurationAgainstHardware(string nodeId, ESupportedBoardType boardType, ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, bool silentMode)
        {
            // new on an enum yields its zero value. Every later step runs only while retVal is
            // Equal, so the limitation checks and the trial apply depend on Equal being that
            // starting value.
            EBoardTypeCompatibilityLevel retVal = new EBoardTypeCompatibilityLevel();


            //#################################### States #####################################

            if (!(busCfgData.Entities.ECU.ContainsEntity(nodeId)))
                throw new EntityDoesNotExistException(nodeId);

            IObjectBase entity = busCfgData.Entities.ECU.GetEntity(nodeId);
            IBusCfgECUData eCUData = busCfgData.Entities.ECU.Data;
            IBusCfgCommunicationTaskData communicationTaskData = busCfgData.Entities.CommunicationTask.Data;
            IKMatrixRootRelations rootRelations = kMatrixData.Entities.Root.Relations;
            IBusCfgClusterRelations clusterRelations = busCfgData.Entities.Cluster.Relations;
            IBusCfgChannelRelations channelRelations = busCfgData.Entities.Channel.Relations;


            if (!(busCfgData.Entities.ECU.CanHandleEntity(entity)))
                throw new IncorrectEntityTypeException(nodeId, busCfgData.Entities.ECU.GetType().ToString());

            if (!(GetSupportedProcessorBoards().Contains(boardType)))
                throw new ArgumentException();

            if (!(GetSupportedIOBoards(boardType).Contains(IOBoardType)))
                throw new ArgumentException();

            if (!(GetSupportedCCs(boardType, IOBoardType).Contains(CCType)))
                throw new ArgumentException();





            // These are read before anything is written, so step 2 can put the node back exactly
            // as it was, whatever the outcome.
            ESupportedBoardType currentBoardType = eCUData.BoardType.GetValue(entity).Value;
            ESupportedIOBoardType currentIOBoardType = eCUData.IOBoardType.GetValue(entity).Value;
            ESupportedCCType CurrentCCType = eCUData.CCType.GetValue(entity).Value;

            // The offsets are put back after the last WCET refresh, so anything that refresh wrote
            // to them is overwritten. A task variable stays null when no task of that type exists,
            // and that task is then left alone.
            IObjectBase CommunicationTask = null;
            UInt32 CommunicationTaskOffset = 0;
            IObjectBase BackgroundTask = null;
            UInt32 BackgroundTaskOffset = 0;

            //save current task offsets for later use
            foreach (IObjectBase cfgTask in busCfgData.Entities.CommunicationTask.TopNodes)
            {
                ECommunciationTaskType? taskType = communicationTaskData.TaskType.GetValue(cfgTask);
                // When several top-level tasks share a type, the last one enumerated is the one
                // saved and later restored.
                if (taskType == ECommunciationTaskType.TransmitTx)
                {
                    BackgroundTask = cfgTask;
                    BackgroundTaskOffset = Convert.ToUInt32(communicationTaskData.Offset.GetValue(BackgroundTask), formatProvider);
                }
                if (communicationTaskData.TaskType.GetValue(cfgTask).Value == ECommunciationTaskType.TransmitRx)
                {
                    CommunicationTask = cfgTask;
                    CommunicationTaskOffset = Convert.ToUInt32(communicationTaskData.Offset.GetValue(CommunicationTask), formatProvider);
                }
            }

            // #################################### Verify against limitations ##################################################
            // 
            if ((CCType == ESupportedCCType.None) && m_torneTecNodeConsistencyChecker.IsPreparedForMultipleBussesOnCNAndIsSlave())
            {
                // Infeasible skips the protocol checks and the trial apply, but the restore below
                // still runs and rewrites the unchanged values.
                retVal = EBoardTypeCompatibilityLevel.Infeasible;
                if (silentMode == false)
                    m_SendMessage(MessageIDList.GSTIsNotRealizable, MessagePriority.Normal, this, new object[] { EnumToString(CCType) });
            }

            // #################################### Change setup ##################################################


            if (retVal == EBoardTypeCompatibilityLevel.Equal)//check critical issues...
            {
                // The protocol 2.1 checks only report through m_SendMessage; they never change
                // retVal here.
                if (((CCType == ESupportedCCType.AC1_S1V3) || (CCType == ESupportedCCType.AC1_S2V3) || (CCType == ESupportedCCType.AC2_S1V2) || (CCType == ESupportedCCType.AC2_S2V2)))
                {
                    // First() throws InvalidOperationException if the model has no root or the
                    // root has no cluster.
                    IObjectBase root = busCfgData.Entities.Root.TopNodes.First();
                    IObjectBase cluster = busCfgData.Entities.Root.Relations.IsParentOfBusCfgCluster.Children(root).First();
                    FlexRayProtocol2_1ParametersCheck.CheckGlobalProtocolParameters(busCfgData, m_SendMessage, silentMode, this, EnumToString(CCType), cluster);
                    foreach (IObjectBase cfgChannel in clusterRelations.IsParentOfBusCfgChannel.Children(cluster))
                    {
                        // Channels without a communication controller are skipped, and only the
                        // first controller of a channel is checked.
                        if (channelRelations.IsParentOfBusCfgCommunicationController.Children(cfgChannel).Any())
                        {
                            IObjectBase CC = channelRelations.IsParentOfBusCfgCommunicationController.Children(cfgChannel).First();
                            FlexRayProtocol2_1ParametersCheck.CheckLocalProtocolParameter(busCfgData, m_SendMessage, silentMode, this, EnumToString(CCType), CC, IsDualChannelCluster);
                        }
                    }
                }
            }

            // #################################### Change configuration ####################################

            //1) Apply new values
            if (retVal == EBoardTypeCompatibilityLevel.Equal)
            {
                // The candidate values go into the live model so that the WCET refresh,
                // CanGSTBeCreated and the consistency check evaluate them instead of the current
                // setup.
                eCUData.BoardType.SetValue(entity, boardType); //NOT OBSOLETE SYNTAX
                eCUData.IOBoardType.SetValue(entity, IOBoardType);
                eCUData.CCType.SetValue(entity, CCType);

                //Recalculate WCET
                RefreshAllTasksWCETs(entity);


                if (!CanGSTBeCreated())
                {
                    // Concurent also skips the consistency check below.
                    retVal = EBoardTypeCompatibilityLevel.Concurent;
                    if (silentMode == false)
                        m_SendMessage(MessageIDList.GSTNotCreated, MessagePriority.Normal, this, new object[] { EnumToString(boardType), EnumToString(IOBoardType), EnumToString(CCType) });
                }

                //check consistency of a configuration in busCfg model against checkRules dictionary
                if ((retVal == EBoardTypeCompatibilityLevel.Equal) && (m_torneTecNodeConsistencyChecker.CheckConfigurationConsistency(silentMode, false) == false))
                {
                    retVal = EBoardTypeCompatibilityLevel.CanNotBeCreated;
                }
            }
            //2) Restore previous values
            eCUData.BoardType.SetValue(entity, currentBoardType); //NOT OBSOLETE SYNTAX
            // This runs for every result. It is not in a finally block, so an exception thrown
            // after step 1 leaves the candidate values in the model.
            eCUData.IOBoardType.SetValue(entity, currentIOBoardType);
            eCUData.CCType.SetValue(entity, CurrentCCType);

            //Recalculate WCET
            RefreshAllTasksWCETs(entity);
            //3) Restore task offsets
            if (CommunicationTask != null)
                communicationTaskData.Offset.SetValue(CommunicationTask, CommunicationTaskOffset);
            if (BackgroundTask != null)
                communicationTaskData.Offset.SetValue(BackgroundTask, BackgroundTaskOffset);

            return retVal;
        }



        /// <summary>
        /// Runs CheckConfigurationAgainstHardware method with messages enabled; the silentMode argument is not used.
        /// </summary> 
        internal void ListConfigurationViolations(string nodeId, ESupportedBoardType boardType, ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, bool silentMode)
        {
            // The result is discarded; passing false makes every failed check raise its message.
            CheckConfigurationAgainstHardware(nodeId, boardType, IOBoardType, CCType, false);
        }
    }
}
