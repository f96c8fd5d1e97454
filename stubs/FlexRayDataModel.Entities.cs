// Stand-in for the host's FlexRay data model: the entity interfaces of both models. An accessor or a
// relation is one line here; the generic store in DataModel.cs implements them all.
namespace torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel
{
	using System.Collections.Generic;

	using TorneTec.Hbc.Data;
	using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;

	/// <summary>
	/// The values the BusCfg and the KMatrix Channel share.
	/// </summary>
	public interface IFlexRayChannelData
	{
		IDataAccessor<string> DescriptionDe { get; }
		IDataAccessor<string> DescriptionEn { get; }
		IDataAccessor<string> FibexId { get; }
		IDataAccessor<char?> FlexRayChannelName { get; }
		IDataAccessor<string> Id { get; }
		IDataAccessor<string> LongNameDe { get; }
		IDataAccessor<string> LongNameEn { get; }
		IDataAccessor<string> ShortName { get; }
	}

	/// <summary>
	/// The values the BusCfg and the KMatrix Cluster share.
	/// </summary>
	public interface IFlexRayClusterData
	{
		IDataAccessor<string> BitCountingPolicy { get; }
		IDataAccessor<string> DescriptionDe { get; }
		IDataAccessor<string> DescriptionEn { get; }
		IDataAccessor<uint?> DynamicPartLength { get; }
		IDataAccessor<string> FibexId { get; }
		IDataAccessor<uint?> GColdStartAttempts { get; }
		IDataAccessor<uint?> GListenNoise { get; }
		IDataAccessor<uint?> GMacroInitialOffset { get; }
		IDataAccessor<uint?> GMacroPerCycle { get; }
		IDataAccessor<uint?> GMaxPayloadLengthDynamic { get; }
		IDataAccessor<uint?> GMaxWithoutClockCorrectionFatal { get; }
		IDataAccessor<uint?> GMaxWithoutClockCorrectionPassive { get; }
		IDataAccessor<uint?> GNetworkManagementVectorLength { get; }
		IDataAccessor<uint?> GNumberOfMinislots { get; }
		IDataAccessor<uint?> GNumberOfStaticSlots { get; }
		IDataAccessor<uint?> GOffsetCorrectionStart { get; }
		IDataAccessor<uint?> GPayloadLengthStatic { get; }
		IDataAccessor<uint?> GSyncNodeMax { get; }
		IDataAccessor<uint?> GdActionPointOffset { get; }
		IDataAccessor<double?> GdBit { get; }
		IDataAccessor<uint?> GdCASRxLowMax { get; }
		IDataAccessor<double?> GdCycle { get; }
		IDataAccessor<uint?> GdDynamicSlotIdlePhase { get; }
		IDataAccessor<double?> GdMacrotick { get; }
		IDataAccessor<uint?> GdMinislot { get; }
		IDataAccessor<uint?> GdMinislotActionPointOffset { get; }
		IDataAccessor<uint?> GdNIT { get; }
		IDataAccessor<double?> GdSampleClockPeriod { get; }
		IDataAccessor<uint?> GdStaticSlot { get; }
		IDataAccessor<uint?> GdSymbolWindow { get; }
		IDataAccessor<uint?> GdTSSTransmitter { get; }
		IDataAccessor<uint?> GdWakeupSymbolRxIdle { get; }
		IDataAccessor<uint?> GdWakeupSymbolRxLow { get; }
		IDataAccessor<uint?> GdWakeupSymbolRxWindow { get; }
		IDataAccessor<uint?> GdWakeupSymbolTxIdle { get; }
		IDataAccessor<uint?> GdWakeupSymbolTxLow { get; }
		IDataAccessor<string> LongNameDe { get; }
		IDataAccessor<string> LongNameEn { get; }
		IDataAccessor<uint?> NumberOfCycles { get; }
		IDataAccessor<uint?> NumberOfDynamicCycles { get; }
		IDataAccessor<uint?> NumberOfStaticCycles { get; }
		IDataAccessor<string> Physical { get; }
		IDataAccessor<string> PhysicalLayer { get; }
		IDataAccessor<string> PhysicalVersion { get; }
		IDataAccessor<string> ShortName { get; }
		IDataAccessor<string> SingleChannelCRCSelection { get; }
		IDataAccessor<double?> Speed { get; }
		IDataAccessor<uint?> StaticPartLength { get; }
	}

	/// <summary>
	/// The values the BusCfg and the KMatrix CommunicationController share.
	/// </summary>
	public interface IFlexRayCommunicationControllerData
	{
		IDataAccessor<bool?> IsLeadingColdStarter { get; }
		IDataAccessor<uint?> PClusterDriftDamping { get; }
		IDataAccessor<uint?> PDecodingCorrection { get; }
		IDataAccessor<uint?> PDelayCompensationA { get; }
		IDataAccessor<uint?> PDelayCompensationB { get; }
		IDataAccessor<uint?> PExternOffsetCorrection { get; }
		IDataAccessor<uint?> PExternRateCorrection { get; }
		IDataAccessor<uint?> PKeySlotId { get; }
		IDataAccessor<uint?> PLatestTx { get; }
		IDataAccessor<uint?> PMacroInitialOffsetA { get; }
		IDataAccessor<uint?> PMacroInitialOffsetB { get; }
		IDataAccessor<uint?> PMicroInitialOffsetA { get; }
		IDataAccessor<uint?> PMicroInitialOffsetB { get; }
		IDataAccessor<uint?> PMicroPerCycle { get; }
		IDataAccessor<uint?> PMicroPerMacroNom { get; }
		IDataAccessor<uint?> POffsetCorrectionOut { get; }
		IDataAccessor<uint?> PPayloadLengthDynMax { get; }
		IDataAccessor<uint?> PRateCorrectionOut { get; }
		IDataAccessor<uint?> PSamplesPerMicrotick { get; }
		IDataAccessor<string> PWakeupChannel { get; }
		IDataAccessor<uint?> PWakeupPattern { get; }
		IDataAccessor<uint?> PdAcceptedStartupRange { get; }
		IDataAccessor<uint?> PdListenTimeout { get; }
		IDataAccessor<uint?> PdMaxDrift { get; }
		IDataAccessor<double?> PdMicrotick { get; }
	}

	public interface IBusCfgEntities
	{
		IBusCfgAbstractPort AbstractPort { get; }
		IBusCfgAbstractTask AbstractTask { get; }
		IBusCfgApplicationTask ApplicationTask { get; }
		IBusCfgCCBuffer CCBuffer { get; }
		IBusCfgChannel Channel { get; }
		IBusCfgCluster Cluster { get; }
		IBusCfgCommunicationController CommunicationController { get; }
		IBusCfgCommunicationTask CommunicationTask { get; }
		IBusCfgCrcAlgorithm CrcAlgorithm { get; }
		IBusCfgCrcSettings CrcSettings { get; }
		IBusCfgECU ECU { get; }
		IBusCfgECUMembership ECUMembership { get; }
		IBusCfgElement Element { get; }
		IBusCfgFrame Frame { get; }
		IBusCfgGroundStateTask GroundStateTask { get; }
		IBusCfgInPort InPort { get; }
		IBusCfgLPDU LPDU { get; }
		IBusCfgOutPort OutPort { get; }
		IBusCfgPortMembership PortMembership { get; }
		IBusCfgProjectSettings ProjectSettings { get; }
		IBusCfgRoot Root { get; }
		IBusCfgSignal Signal { get; }
		IBusCfgSignalInstance SignalInstance { get; }
	}

	public interface IBusCfgAbstractPort : IEntityContainer<IBusCfgAbstractPortData, IBusCfgAbstractPortRelations> { }

	public interface IBusCfgAbstractPortData
	{
		IDataAccessor<int?> CCMembership { get; }
		IDataAccessor<string> ECUId { get; }
		IDataAccessor<string> ECUPortId { get; }
		IDataAccessor<bool?> GenerateTRCFrameVariable { get; }
		IDataAccessor<bool?> GenerateTRCPDUCRCVariables { get; }
		IDataAccessor<bool?> GenerateTRCPDURawDataVariables { get; }
		IDataAccessor<bool?> GenerateTRCPDUUpdateBitVariables { get; }
		IDataAccessor<bool> GenerateTRCSignalValueVariables { get; }
		IDataAccessor<bool?> GenerateTRCSignalVariable { get; }
		IDataAccessor<string> Id { get; }
		IDataAccessor<bool?> IsMonitored { get; }
		IDataAccessor<bool?> IsSimulated { get; }
		IDataAccessor<bool> SLBlockGeneration { get; }
		IDataAccessor<int> TaskChainCounterValue { get; }
	}

	public interface IBusCfgAbstractPortRelations
	{
		IRelationAccessor ECURef { get; }
		IRelationAccessor IsChildOfBusCfgChannel { get; }
		IRelationAccessor IsChildOfBusCfgCommunicationTask { get; }
		IRelationAccessor IsChildOfBusCfgECU { get; }
		IRelationAccessor IsChildOfBusCfgECUMembership { get; }
		IRelationAccessor IsParentOfBusCfgFrame { get; }
		IRelationAccessor IsParentOfBusCfgLPDU { get; }
		IRelationAccessor IsParentOfBusCfgSignalInstance { get; }
		IRelationAccessor IsParentOfKMatrixAbstractPort { get; }
	}

	public interface IBusCfgAbstractTask : IEntityContainer<IBusCfgAbstractTaskData, IBusCfgAbstractTaskRelations> { }

	public interface IBusCfgAbstractTaskData
	{
		IDataAccessor<int?> BaseCycle { get; }
		IDataAccessor<int?> CycleRepetition { get; }
		IDataAccessor<string> Id { get; }
		IDataAccessor<uint?> Offset { get; }
		IDataAccessor<string> ShortName { get; }
		IDataAccessor<uint?> WCET { get; }
		IDataAccessor<double> WCETAdjustmentFactor { get; }
	}

	public interface IBusCfgAbstractTaskRelations
	{
		IRelationAccessor IsChildOfBusCfgECU { get; }
	}

	public interface IBusCfgApplicationTask : IEntityContainer<IBusCfgApplicationTaskData, IBusCfgApplicationTaskRelations> { }

	public interface IBusCfgApplicationTaskData : IBusCfgAbstractTaskData
	{
		IDataAccessor<string> CCode { get; }
		IDataAccessor<int?> DataCaptureId { get; }
		IDataAccessor<uint?> FunctionWCET { get; }
		IDataAccessor<IList<uint>> OffsetsVector { get; }
		IDataAccessor<bool?> RTTTrigger { get; }
	}

	public interface IBusCfgApplicationTaskRelations : IBusCfgAbstractTaskRelations
	{
		IRelationAccessor IsParentOfBusCfgCommunicationTask { get; }
	}

	public interface IBusCfgCCBuffer : IEntityContainer<IBusCfgCCBufferData, IBusCfgCCBufferRelations> { }

	public interface IBusCfgCCBufferData
	{
		IDataAccessor<EBufferDirection?> BufferDirection { get; }
		IDataAccessor<bool?> BufferInterruptEnable { get; }
		IDataAccessor<uint?> BufferNumber { get; }
		IDataAccessor<EBufferTransmissionMode?> BufferTransmissionMode { get; }
		IDataAccessor<EBufferingType?> BufferingType { get; }
		IDataAccessor<string> Channel { get; }
		IDataAccessor<uint?> CycleCountMask { get; }
		IDataAccessor<uint?> CycleCountValue { get; }
		IDataAccessor<bool?> CycleFilteringEnable { get; }
		IDataAccessor<EFrameContentType?> FrameContents { get; }
		IDataAccessor<EFrameTriggeringType?> FrameTriggeringType { get; }
		IDataAccessor<uint?> PayloadLength { get; }
		IDataAccessor<int?> SlotId { get; }
	}

	public interface IBusCfgCCBufferRelations
	{
		IRelationAccessor IsParentOfBusCfgFrame { get; }
		IRelationAccessor IsParentOfBusCfgLPDU { get; }
	}

	public interface IBusCfgChannel : IEntityContainer<IBusCfgChannelData, IBusCfgChannelRelations> { }

	public interface IBusCfgChannelData : IFlexRayChannelData
	{
	}

	public interface IBusCfgChannelRelations
	{
		IRelationAccessor IsChildOfBusCfgCluster { get; }
		IRelationAccessor IsParentOfBusCfgAbstractPort { get; }
		IRelationAccessor IsParentOfBusCfgCommunicationController { get; }
		IRelationAccessor IsParentOfBusCfgInPort { get; }
		IRelationAccessor IsParentOfBusCfgOutPort { get; }
	}

	public interface IBusCfgCluster : IEntityContainer<IBusCfgClusterData, IBusCfgClusterRelations> { }

	public interface IBusCfgClusterData : IFlexRayClusterData
	{
		IDataAccessor<string> XCPMasterNodeId { get; }
	}

	public interface IBusCfgClusterRelations
	{
		IRelationAccessor IsParentOfBusCfgChannel { get; }
		IRelationAccessor IsParentOfBusCfgECU { get; }
	}

	public interface IBusCfgCommunicationController : IEntityContainer<IBusCfgCommunicationControllerData, IBusCfgCommunicationControllerRelations> { }

	public interface IBusCfgCommunicationControllerData : IFlexRayCommunicationControllerData
	{
		IDataAccessor<uint> BoardNo { get; }
		IDataAccessor<uint> BuffersNumber { get; }
		IDataAccessor<int?> CCMembership { get; }
		IDataAccessor<ESupportedCCType> CCType { get; }
		IDataAccessor<uint> ControllerNo { get; }
		IDataAccessor<uint?> LastMessageBufferInSegment1 { get; }
		IDataAccessor<uint?> MessageBuffer1DataSize { get; }
		IDataAccessor<uint?> MessageBuffer2DataSize { get; }
		IDataAccessor<bool?> PKeySlotUsedForStartup { get; }
		IDataAccessor<bool?> PKeySlotUsedForSync { get; }
		IDataAccessor<string> ShortName { get; }
		IDataAccessor<uint?> TerminationMode { get; }
	}

	public interface IBusCfgCommunicationControllerRelations
	{
		IRelationAccessor IsChildOfBusCfgChannel { get; }
		IRelationAccessor IsParentOfBusCfgAbstractPort { get; }
		IRelationAccessor IsParentOfBusCfgCCBuffer { get; }
		IRelationAccessor IsParentOfBusCfgInPort { get; }
		IRelationAccessor IsParentOfBusCfgOutPort { get; }
	}

	public interface IBusCfgCommunicationTask : IEntityContainer<IBusCfgCommunicationTaskData, IBusCfgCommunicationTaskRelations> { }

	public interface IBusCfgCommunicationTaskData : IBusCfgAbstractTaskData
	{
		IDataAccessor<string> CCode { get; }
		IDataAccessor<ECommunciationTaskType?> TaskType { get; }
	}

	public interface IBusCfgCommunicationTaskRelations : IBusCfgAbstractTaskRelations
	{
		IRelationAccessor IsChildOfBusCfgApplicationTask { get; }
		IRelationAccessor IsParentOfBusCfgAbstractPort { get; }
		IRelationAccessor IsParentOfBusCfgFrame { get; }
		IRelationAccessor IsParentOfBusCfgInPort { get; }
		IRelationAccessor IsParentOfBusCfgLPDU { get; }
		IRelationAccessor IsParentOfBusCfgOutPort { get; }
	}

	public interface IBusCfgCrcAlgorithm : IEntityContainer<IBusCfgCrcAlgorithmData, IBusCfgCrcAlgorithmRelations> { }

	public interface IBusCfgCrcAlgorithmData
	{
		IDataAccessor<int?> Index { get; }
		IDataAccessor<bool?> IsUsed { get; }
		IDataAccessor<string> Name { get; }
	}

	public interface IBusCfgCrcAlgorithmRelations
	{
	}

	public interface IBusCfgCrcSettings : IEntityContainer<IBusCfgCrcSettingsData, IBusCfgCrcSettingsRelations> { }

	public interface IBusCfgCrcSettingsData
	{
		IDataAccessor<string> CrcHeaderFilePath { get; }
		IDataAccessor<string> FrameIdFilePath { get; }
		IDataAccessor<string> IncludePath { get; }
		IDataAccessor<bool?> IsCrcHeaderFilePathRelativeIfPossible { get; }
		IDataAccessor<bool?> IsFrameIdFilePathRelativeIfPossible { get; }
		IDataAccessor<bool?> IsIncludePathRelativeIfPossible { get; }
	}

	public interface IBusCfgCrcSettingsRelations
	{
		IRelationAccessor IsParentOfBusCfgCrcAlgorithm { get; }
	}

	public interface IBusCfgECU : IEntityContainer<IBusCfgECUData, IBusCfgECURelations> { }

	public interface IBusCfgECUData
	{
		IDataAccessor<ESupportedBoardType?> BoardType { get; }
		IDataAccessor<ESupportedCCType?> CCType { get; }
		IDataAccessor<ESupportedIOBoardType?> IOBoardType { get; }
		IDataAccessor<string> Id { get; }
		IDataAccessor<int> ResponseAddress { get; }
		IDataAccessor<string> ShortName { get; }
	}

	public interface IBusCfgECURelations
	{
		IRelationAccessor IsChildOfBusCfgCluster { get; }
		IRelationAccessor IsParentOfBusCfgAbstractPort { get; }
		IRelationAccessor IsParentOfBusCfgAbstractTask { get; }
		IRelationAccessor IsParentOfBusCfgApplicationTask { get; }
		IRelationAccessor IsParentOfBusCfgCommunicationController { get; }
		IRelationAccessor IsParentOfBusCfgCommunicationTask { get; }
		IRelationAccessor IsParentOfBusCfgGroundStateTask { get; }
		IRelationAccessor IsParentOfBusCfgInPort { get; }
		IRelationAccessor IsParentOfBusCfgOutPort { get; }
	}

	public interface IBusCfgECUMembership : IEntityContainer<IBusCfgECUMembershipData, IBusCfgECUMembershipRelations> { }

	public interface IBusCfgECUMembershipData
	{
		IDataAccessor<EECUDisableMode?> ECUDisableMode { get; }
		IDataAccessor<string> EcuID { get; }
		IDataAccessor<bool?> IsInConfiguration { get; }
		IDataAccessor<bool?> IsInMonitoring { get; }
		IDataAccessor<int?> MonitoringCCMembership { get; }
		IDataAccessor<int?> RxCCMembership { get; }
		IDataAccessor<int?> TxCCMembership { get; }
	}

	public interface IBusCfgECUMembershipRelations
	{
		IRelationAccessor IsParentOfBusCfgAbstractPort { get; }
		IRelationAccessor IsParentOfBusCfgInPort { get; }
		IRelationAccessor IsParentOfBusCfgOutPort { get; }
		IRelationAccessor IsParentOfBusCfgPortMembership { get; }
	}

	public interface IBusCfgElement : IEntityContainer<IBusCfgElementData, IBusCfgElementRelations> { }

	public interface IBusCfgElementData
	{
		IDataAccessor<string> EntityTypeName { get; }
		IDataAccessor<string> Id { get; }
		IDataAccessor<string> ShortName { get; }
	}

	public interface IBusCfgElementRelations
	{
	}

	public interface IBusCfgFrame : IEntityContainer<IBusCfgFrameData, IBusCfgFrameRelations> { }

	public interface IBusCfgFrameData
	{
		IDataAccessor<bool> CommitAPIFunctionGeneration { get; }
		IDataAccessor<uint?> DefaultCyclicSwitchCode { get; }
		IDataAccessor<bool> DefaultCyclicSwitchCode_IsUserModified { get; }
		IDataAccessor<uint?> DefaultEventSwitchCode { get; }
		IDataAccessor<bool?> DefaultEventSwitchCode_IsUserModified { get; }
		IDataAccessor<uint?> DefaultTransmissionMode { get; }
		IDataAccessor<string> DefaultTransmissionModeTimingId { get; }
		IDataAccessor<string> ECUFrameId { get; }
		IDataAccessor<bool> EnableTXTransmissionModesSLInterface { get; }
		IDataAccessor<bool?> FillBit { get; }
		IDataAccessor<EFlexRayKeySlotType?> FlexRayKeyFrameType { get; }
		IDataAccessor<string> Id { get; }
		IDataAccessor<bool?> IgnoreUpdateBit { get; }
		IDataAccessor<bool?> InitSLModelStartHWEnable { get; }
		IDataAccessor<bool?> InitSLModelStartSWEnable { get; }
		IDataAccessor<bool?> IsHWDisableable { get; }
		IDataAccessor<bool?> IsRXPayloadLengthManipulable { get; }
		IDataAccessor<bool?> IsSWDisableable { get; }
		IDataAccessor<bool?> IsTXPayloadLengthManipulable { get; }
		IDataAccessor<bool?> KeySlotWasUsed { get; }
		IDataAccessor<uint?> MaxNumberOfSLRXRawDataBytes { get; }
		IDataAccessor<uint?> MaxNumberOfSLTXRawDataBytes { get; }
		IDataAccessor<bool?> OverrideDefaultTransmissionMode { get; }
		IDataAccessor<int?> RXCRCAlgorithmId { get; }
		IDataAccessor<bool?> RXCRCCalculationEnabled { get; }
		IDataAccessor<bool?> RXRawDataSLGeneration { get; }
		IDataAccessor<string> ShortName { get; }
		IDataAccessor<int?> TXCRCAlgorithmId { get; }
		IDataAccessor<bool?> TXCRCCalculationEnabled { get; }
		IDataAccessor<bool?> TXRawDataSLGeneration { get; }
		IDataAccessor<string> UserDefinedId { get; }
	}

	public interface IBusCfgFrameRelations
	{
		IRelationAccessor DefaultTransmissionModeTiming { get; }
		IRelationAccessor ECUFrameRef { get; }
		IRelationAccessor IsChildOfBusCfgAbstractPort { get; }
		IRelationAccessor IsChildOfBusCfgCommunicationTask { get; }
		IRelationAccessor IsChildOfBusCfgInPort { get; }
		IRelationAccessor IsChildOfBusCfgLPDU { get; }
		IRelationAccessor IsChildOfBusCfgOutPort { get; }
		IRelationAccessor IsParentOfBusCfgSignalInstance { get; }
		IRelationAccessor RelatedHILFrameOnTheSecondChannel { get; }
	}

	public interface IBusCfgGroundStateTask : IEntityContainer<IBusCfgGroundStateTaskData, IBusCfgGroundStateTaskRelations> { }

	public interface IBusCfgGroundStateTaskData : IBusCfgAbstractTaskData
	{
		IDataAccessor<IList<string>> EntryCCode { get; }
	}

	public interface IBusCfgGroundStateTaskRelations : IBusCfgAbstractTaskRelations
	{
	}

	public interface IBusCfgInPort : IEntityContainer<IBusCfgInPortData, IBusCfgInPortRelations> { }

	public interface IBusCfgInPortData : IBusCfgAbstractPortData
	{
		IDataAccessor<bool> GenerateTRCPDUReceiveStatusVariables { get; }
		IDataAccessor<bool> GenerateTRCSignalStatusVariables { get; }
		IDataAccessor<bool> RXPayloadLengthPort { get; }
		IDataAccessor<bool?> ReadStatusPort { get; }
	}

	public interface IBusCfgInPortRelations : IBusCfgAbstractPortRelations
	{
		IRelationAccessor RelatedHILInPortOnTheSecondChannel { get; }
	}

	public interface IBusCfgLPDU : IEntityContainer<IBusCfgLPDUData, IBusCfgLPDURelations> { }

	public interface IBusCfgLPDUData
	{
		IDataAccessor<bool?> CommonTXBufferMode { get; }
		IDataAccessor<string> ECULPDUId { get; }
		IDataAccessor<bool?> FillBit { get; }
		IDataAccessor<EFlexRayKeySlotType?> FlexRayKeyFrameType { get; }
		IDataAccessor<bool?> IsHWDisableable { get; }
		IDataAccessor<bool> IsRXPayloadLengthManipulable { get; }
		IDataAccessor<bool?> IsSWDisableable { get; }
		IDataAccessor<bool> IsTXPayloadLengthManipulable { get; }
		IDataAccessor<string> ShortName { get; }
	}

	public interface IBusCfgLPDURelations
	{
		IRelationAccessor ECULPDURef { get; }
		IRelationAccessor IsChildOfBusCfgCommunicationTask { get; }
		IRelationAccessor IsChildOfBusCfgInPort { get; }
		IRelationAccessor IsChildOfBusCfgOutPort { get; }
		IRelationAccessor IsParentOfBusCfgFrame { get; }
		IRelationAccessor RelatedHILLPDUOnTheSecondChannel { get; }
	}

	public interface IBusCfgOutPort : IEntityContainer<IBusCfgOutPortData, IBusCfgOutPortRelations> { }

	public interface IBusCfgOutPortData : IBusCfgAbstractPortData
	{
		IDataAccessor<object> AliveCounterIncrement { get; }
		IDataAccessor<object> AliveCounterStart { get; }
		IDataAccessor<object> AliveCounterStop { get; }
		IDataAccessor<bool> GenerateTRCPDUTXControlVariables { get; }
		IDataAccessor<bool?> GenerateTRCSignalAliveCounterVariables { get; }
		IDataAccessor<bool?> GenerateTRCSignalValidityVariables { get; }
		IDataAccessor<bool?> IsUsedAsAliveCounter { get; }
		IDataAccessor<bool> TXPayloadLengthPort { get; }
	}

	public interface IBusCfgOutPortRelations : IBusCfgAbstractPortRelations
	{
		IRelationAccessor RelatedHILOutPortOnTheSecondChannel { get; }
	}

	public interface IBusCfgPortMembership : IEntityContainer<IBusCfgPortMembershipData, IBusCfgPortMembershipRelations> { }

	public interface IBusCfgPortMembershipData
	{
		IDataAccessor<string> HilPortID { get; }
		IDataAccessor<int?> Membership { get; }
		IDataAccessor<int?> SlotID { get; }
	}

	public interface IBusCfgPortMembershipRelations
	{
		IRelationAccessor IsChildOfBusCfgECUMembership { get; }
		IRelationAccessor IsParentOfBusCfgAbstractPort { get; }
	}

	public interface IBusCfgProjectSettings : IEntityContainer<IBusCfgProjectSettingsData, IBusCfgProjectSettingsRelations> { }

	public interface IBusCfgProjectSettingsData
	{
		IDataAccessor<bool?> ArePhysicalDataTypesDeduced { get; }
		IDataAccessor<uint?> AutomaticComDeliverTaskOffsetShift { get; }
		IDataAccessor<EBufferTransmissionMode?> BufferTransmissionMode { get; }
		IDataAccessor<uint?> ConfigurationId { get; }
		IDataAccessor<uint?> DefaultGlobalTransmissionMode { get; }
		IDataAccessor<EPhysicalDataTypeConversionLayer> PhysicalDataTypeConversionLayer { get; }
		IDataAccessor<bool?> PreparedForMultipleBussesOnCN { get; }
		IDataAccessor<bool?> SaveRelativeCommunicationClusterPath { get; }
		IDataAccessor<string> ShortName { get; }
		IDataAccessor<bool> UseFillBits { get; }
	}

	public interface IBusCfgProjectSettingsRelations
	{
		IRelationAccessor IsParentOfBusCfgCrcSettings { get; }
		IRelationAccessor IsParentOfBusCfgECUMembership { get; }
	}

	public interface IBusCfgRoot : IEntityContainer<IBusCfgRootData, IBusCfgRootRelations> { }

	public interface IBusCfgRootData
	{
		IDataAccessor<string> DataManagerAssemblyVersion { get; }
		IDataAccessor<string> FlexRayConfigurationManagerAssemblyVersion { get; }
		IDataAccessor<double?> RXSlotSafetyMarginFactor { get; }
		IDataAccessor<double?> TXSlotSafetyMarginFactor { get; }
	}

	public interface IBusCfgRootRelations
	{
		IRelationAccessor IsParentOfBusCfgCluster { get; }
		IRelationAccessor IsParentOfBusCfgProjectSettings { get; }
	}

	public interface IBusCfgSignal : IEntityContainer<IBusCfgSignalData, IBusCfgSignalRelations> { }

	public interface IBusCfgSignalData
	{
		IDataAccessor<object> CodedDefaultValue { get; }
		IDataAccessor<object> CodedInitialValue { get; }
		IDataAccessor<EDataTypeTypes?> DefaultSLDataType { get; }
		IDataAccessor<string> ECUSignalId { get; }
		IDataAccessor<string> Id { get; }
		IDataAccessor<object> PhysicalDefaultValue { get; }
		IDataAccessor<object> PhysicalInitialValue { get; }
		IDataAccessor<string> ShortName { get; }
		IDataAccessor<bool?> ValidityPort { get; }
	}

	public interface IBusCfgSignalRelations
	{
		IRelationAccessor ECUSignalRef { get; }
		IRelationAccessor IsParentOfBusCfgSignalInstance { get; }
		IRelationAccessor RelatedHILSignalOnTheSecondChannel { get; }
	}

	public interface IBusCfgSignalInstance : IEntityContainer<IBusCfgSignalInstanceData, IBusCfgSignalInstanceRelations> { }

	public interface IBusCfgSignalInstanceData
	{
		IDataAccessor<string> ECUSignalInstanceId { get; }
		IDataAccessor<string> Id { get; }
		IDataAccessor<bool?> IsUsedForRXCRCCalculation { get; }
		IDataAccessor<bool?> IsUsedForTXCRCCalculation { get; }
		IDataAccessor<string> ShortName { get; }
	}

	public interface IBusCfgSignalInstanceRelations
	{
		IRelationAccessor ECUSignalInstanceRef { get; }
		IRelationAccessor IsChildOfBusCfgFrame { get; }
		IRelationAccessor IsChildOfBusCfgInPort { get; }
		IRelationAccessor IsChildOfBusCfgOutPort { get; }
		IRelationAccessor IsChildOfBusCfgSignal { get; }
		IRelationAccessor RelatedHILSignalInstanceOnTheSecondChannel { get; }
	}

	public interface IKMatrixEntities
	{
		IKMatrixAbsolutelyScheduledTiming AbsolutelyScheduledTiming { get; }
		IKMatrixAbstractPort AbstractPort { get; }
		IKMatrixChannel Channel { get; }
		IKMatrixCluster Cluster { get; }
		IKMatrixCoding Coding { get; }
		IKMatrixCommunicationController CommunicationController { get; }
		IKMatrixCyclicControlledTiming CyclicControlledTiming { get; }
		IKMatrixECU ECU { get; }
		IKMatrixElement Element { get; }
		IKMatrixFrame Frame { get; }
		IKMatrixFrameMultiplexer FrameMultiplexer { get; }
		IKMatrixInPort InPort { get; }
		IKMatrixLPDU LPDU { get; }
		IKMatrixOutPort OutPort { get; }
		IKMatrixRoot Root { get; }
		IKMatrixSignal Signal { get; }
		IKMatrixSignalInstance SignalInstance { get; }
		IKMatrixSubFrame SubFrame { get; }
		IKMatrixTransmissionModeDeclaration TransmissionModeDeclaration { get; }
		IKMatrixTransmissionModeTiming TransmissionModeTiming { get; }
	}

	public interface IKMatrixAbsolutelyScheduledTiming : IEntityContainer<IKMatrixAbsolutelyScheduledTimingData, IKMatrixAbsolutelyScheduledTimingRelations> { }

	public interface IKMatrixAbsolutelyScheduledTimingData
	{
		IDataAccessor<uint?> PDUPosition { get; }
		IDataAccessor<int?> PDUUpdateBitPosition { get; }
	}

	public interface IKMatrixAbsolutelyScheduledTimingRelations
	{
	}

	public interface IKMatrixAbstractPort : IEntityContainer<IKMatrixAbstractPortData, IKMatrixAbstractPortRelations> { }

	public interface IKMatrixAbstractPortData
	{
		IDataAccessor<string> Id { get; }
	}

	public interface IKMatrixAbstractPortRelations
	{
		IRelationAccessor IsChildOfKMatrixChannel { get; }
		IRelationAccessor IsChildOfKMatrixECU { get; }
		IRelationAccessor IsParentOfKMatrixFrame { get; }
		IRelationAccessor IsParentOfKMatrixSignalInstance { get; }
	}

	public interface IKMatrixChannel : IEntityContainer<IKMatrixChannelData, IKMatrixChannelRelations> { }

	public interface IKMatrixChannelData : IFlexRayChannelData
	{
	}

	public interface IKMatrixChannelRelations
	{
	}

	public interface IKMatrixCluster : IEntityContainer<IKMatrixClusterData, IKMatrixClusterRelations> { }

	public interface IKMatrixClusterData : IFlexRayClusterData
	{
	}

	public interface IKMatrixClusterRelations
	{
		IRelationAccessor IsParentOfKMatrixChannel { get; }
		IRelationAccessor IsParentOfKMatrixECU { get; }
	}

	public interface IKMatrixCoding : IEntityContainer<IKMatrixCodingData, IKMatrixCodingRelations> { }

	public interface IKMatrixCodingData
	{
		IDataAccessor<uint?> CodedBitLength { get; }
		IDataAccessor<EDataTypes?> CodedDataType { get; }
		IDataAccessor<object> CodedMaxValue { get; }
		IDataAccessor<EIntervalType?> CodedMaxValueIntervalType { get; }
		IDataAccessor<object> CodedMinValue { get; }
		IDataAccessor<EIntervalType?> CodedMinValueIntervalType { get; }
		IDataAccessor<ECodedToPhysConversionType?> CodedToPhysConversionType { get; }
		IDataAccessor<bool?> InvalidValueCorrectness { get; }
		IDataAccessor<bool?> IsCodedMaxValueDeduced { get; }
		IDataAccessor<bool?> IsCodedMinValueDeduced { get; }
		IDataAccessor<bool> IsPhysicalDataTypeDeduced { get; }
		IDataAccessor<bool?> IsPhysicalDataTypeUsable { get; }
		IDataAccessor<bool?> IsPhysicalMaxValueDeduced { get; }
		IDataAccessor<bool?> IsPhysicalMinValueDeduced { get; }
		IDataAccessor<string> N0 { get; }
		IDataAccessor<string> N1 { get; }
		IDataAccessor<EDataTypes?> PhysicalDataType { get; }
		IDataAccessor<object> PhysicalMaxValue { get; }
		IDataAccessor<EIntervalType?> PhysicalMaxValueIntervalType { get; }
		IDataAccessor<object> PhysicalMinValue { get; }
		IDataAccessor<EIntervalType?> PhysicalMinValueIntervalType { get; }
	}

	public interface IKMatrixCodingRelations
	{
	}

	public interface IKMatrixCommunicationController : IEntityContainer<IKMatrixCommunicationControllerData, IKMatrixCommunicationControllerRelations> { }

	public interface IKMatrixCommunicationControllerData : IFlexRayCommunicationControllerData
	{
		IDataAccessor<bool> PKeySlotUsedForStartup { get; }
		IDataAccessor<bool> PKeySlotUsedForSync { get; }
	}

	public interface IKMatrixCommunicationControllerRelations
	{
	}

	public interface IKMatrixCyclicControlledTiming : IEntityContainer<IKMatrixCyclicControlledTimingData, IKMatrixCyclicControlledTimingRelations> { }

	public interface IKMatrixCyclicControlledTimingData
	{
		IDataAccessor<double?> RepeatingTimeRangeMaxValue { get; }
	}

	public interface IKMatrixCyclicControlledTimingRelations
	{
	}

	public interface IKMatrixECU : IEntityContainer<IKMatrixECUData, IKMatrixECURelations> { }

	public interface IKMatrixECUData
	{
		IDataAccessor<string> Id { get; }
		IDataAccessor<string> ShortName { get; }
	}

	public interface IKMatrixECURelations
	{
		IRelationAccessor IsParentOfKMatrixAbstractPort { get; }
		IRelationAccessor IsParentOfKMatrixOutPort { get; }
	}

	public interface IKMatrixElement : IEntityContainer<IKMatrixElementData, IKMatrixElementRelations> { }

	public interface IKMatrixElementData
	{
		IDataAccessor<string> Id { get; }
	}

	public interface IKMatrixElementRelations
	{
	}

	public interface IKMatrixFrame : IEntityContainer<IKMatrixFrameData, IKMatrixFrameRelations> { }

	public interface IKMatrixFrameData
	{
		IDataAccessor<int?> BaseCycle { get; }
		IDataAccessor<int?> CycleRepetition { get; }
		IDataAccessor<EFrameContentType?> FrameContentType { get; }
		IDataAccessor<EFrameTriggeringType?> FrameTriggeringType { get; }
		IDataAccessor<EFrameTriggeringType?> FrameTriggeringTypeCh2 { get; }
		IDataAccessor<string> Id { get; }
		IDataAccessor<bool?> IsStartUpFrame { get; }
		IDataAccessor<bool?> IsSyncFrame { get; }
		IDataAccessor<uint?> Offset { get; }
		IDataAccessor<int?> PayloadLength { get; }
		IDataAccessor<string> ShortName { get; }
		IDataAccessor<int?> SlotId { get; }
	}

	public interface IKMatrixFrameRelations
	{
		IRelationAccessor IsChildOfKMatrixInPort { get; }
		IRelationAccessor IsChildOfKMatrixLPDU { get; }
		IRelationAccessor IsChildOfKMatrixOutPort { get; }
		IRelationAccessor IsParentOfKMatrixAbsolutelyScheduledTiming { get; }
		IRelationAccessor IsParentOfKMatrixCluster { get; }
		IRelationAccessor IsParentOfKMatrixFrameMultiplexer { get; }
		IRelationAccessor IsParentOfKMatrixSignalInstance { get; }
		IRelationAccessor IsParentOfKMatrixTransmissionModeDeclaration { get; }
	}

	public interface IKMatrixFrameMultiplexer : IEntityContainer<IKMatrixFrameMultiplexerData, IKMatrixFrameMultiplexerRelations> { }

	public interface IKMatrixFrameMultiplexerData
	{
	}

	public interface IKMatrixFrameMultiplexerRelations
	{
		IRelationAccessor IsChildOfKMatrixFrame { get; }
		IRelationAccessor IsParentOfKMatrixSubFrame { get; }
	}

	public interface IKMatrixInPort : IEntityContainer<IKMatrixInPortData, IKMatrixInPortRelations> { }

	public interface IKMatrixInPortData : IKMatrixAbstractPortData
	{
	}

	public interface IKMatrixInPortRelations : IKMatrixAbstractPortRelations
	{
	}

	public interface IKMatrixLPDU : IEntityContainer<IKMatrixLPDUData, IKMatrixLPDURelations> { }

	public interface IKMatrixLPDUData
	{
		IDataAccessor<int?> BaseCycle { get; }
		IDataAccessor<int?> CycleRepetition { get; }
		IDataAccessor<EFrameContentType?> FrameContentType { get; }
		IDataAccessor<string> Id { get; }
		IDataAccessor<bool?> IsDynamicFlexRayFrame { get; }
		IDataAccessor<uint?> Offset { get; }
		IDataAccessor<uint?> PayloadLength { get; }
		IDataAccessor<string> ShortName { get; }
		IDataAccessor<int?> SlotId { get; }
	}

	public interface IKMatrixLPDURelations
	{
		IRelationAccessor IsChildOfKMatrixFrame { get; }
		IRelationAccessor IsChildOfKMatrixInPort { get; }
		IRelationAccessor IsChildOfKMatrixOutPort { get; }
		IRelationAccessor IsParentOfKMatrixFrame { get; }
	}

	public interface IKMatrixOutPort : IEntityContainer<IKMatrixOutPortData, IKMatrixOutPortRelations> { }

	public interface IKMatrixOutPortData : IKMatrixAbstractPortData
	{
	}

	public interface IKMatrixOutPortRelations : IKMatrixAbstractPortRelations
	{
	}

	public interface IKMatrixRoot : IEntityContainer<IKMatrixRootData, IKMatrixRootRelations> { }

	public interface IKMatrixRootData
	{
		IDataAccessor<string> ECUNetworkFileFormat { get; }
		IDataAccessor<bool?> ECUNetworkFileIsPDUBased { get; }
		IDataAccessor<string> ECUNetworkFileName { get; }
	}

	public interface IKMatrixRootRelations
	{
		IRelationAccessor IsParentOfKMatrixCluster { get; }
	}

	public interface IKMatrixSignal : IEntityContainer<IKMatrixSignalData, IKMatrixSignalRelations> { }

	public interface IKMatrixSignalData
	{
		IDataAccessor<ulong?> CodedDefaultValue { get; }
		IDataAccessor<string> Id { get; }
		IDataAccessor<string> ShortName { get; }
	}

	public interface IKMatrixSignalRelations
	{
		IRelationAccessor IsParentOfKMatrixCoding { get; }
		IRelationAccessor IsParentOfKMatrixSignalInstance { get; }
	}

	public interface IKMatrixSignalInstance : IEntityContainer<IKMatrixSignalInstanceData, IKMatrixSignalInstanceRelations> { }

	public interface IKMatrixSignalInstanceData
	{
		IDataAccessor<uint?> BitPosition { get; }
		IDataAccessor<string> Id { get; }
		IDataAccessor<bool> InCycleRepeated { get; }
		IDataAccessor<string> ShortName { get; }
	}

	public interface IKMatrixSignalInstanceRelations
	{
		IRelationAccessor IsChildOfKMatrixAbstractPort { get; }
		IRelationAccessor IsChildOfKMatrixFrame { get; }
		IRelationAccessor IsChildOfKMatrixInPort { get; }
		IRelationAccessor IsChildOfKMatrixOutPort { get; }
		IRelationAccessor IsChildOfKMatrixSignal { get; }
		IRelationAccessor IsChildOfKMatrixSubFrame { get; }
	}

	public interface IKMatrixSubFrame : IEntityContainer<IKMatrixSubFrameData, IKMatrixSubFrameRelations> { }

	public interface IKMatrixSubFrameData
	{
		IDataAccessor<EFrameTriggeringType?> FrameTriggeringType { get; }
		IDataAccessor<ESubPDUType?> SubPDUType { get; }
		IDataAccessor<uint?> SwitchCode { get; }
	}

	public interface IKMatrixSubFrameRelations
	{
		IRelationAccessor IsChildOfKMatrixFrameMultiplexer { get; }
		IRelationAccessor IsParentOfKMatrixSignalInstance { get; }
	}

	public interface IKMatrixTransmissionModeDeclaration : IEntityContainer<IKMatrixTransmissionModeDeclarationData, IKMatrixTransmissionModeDeclarationRelations> { }

	public interface IKMatrixTransmissionModeDeclarationData
	{
	}

	public interface IKMatrixTransmissionModeDeclarationRelations
	{
		IRelationAccessor IsParentOfKMatrixTransmissionModeTiming { get; }
	}

	public interface IKMatrixTransmissionModeTiming : IEntityContainer<IKMatrixTransmissionModeTimingData, IKMatrixTransmissionModeTimingRelations> { }

	public interface IKMatrixTransmissionModeTimingData
	{
		IDataAccessor<uint?> TransmissionMode { get; }
	}

	public interface IKMatrixTransmissionModeTimingRelations
	{
		IRelationAccessor IsParentOfKMatrixCyclicControlledTiming { get; }
	}
}
