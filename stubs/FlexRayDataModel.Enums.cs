// Stand-in for the host's FlexRay data model enumerations: every member the code uses.
namespace torneTec.FlexRayMM.FlexRayDataModel.Interfaces
{
	public enum EBufferDirection
	{
		Consumer,
		Producer,
		RequestedEventBuffer
	}

	public enum EBufferTransmissionMode
	{
		PartitionBuffering,
		TriggerModeAlwaysAtSubsequentStaticSlotBoundary
	}

	public enum EBufferingType
	{
		Double,
		Single
	}

	public enum ECodedToPhysConversionType
	{
		Direct,
		Factor,
		FormulaIdentical,
		Identical,
		Linear,
		NotDefined,
		UndefinedLinear
	}

	public enum ECommunciationTaskType
	{
		BackgroundTransmitFrames,
		DynamicDeliverTask,
		DynamicFetchTask,
		E2ETransmit,
		FT,
		InitTask,
		InterruptTriggered,
		Normal,
		OnInterruptTask,
		Receive,
		Send,
		SendReceive,
		StaticDeliverTask,
		StaticFetchTask,
		StaticSend,
		TimeTriggered,
		Transmit,
		TransmitFrames,
		TransmitRx,
		TransmitTx,
		Unknown
	}

	public enum EDataStructureType
	{
		HilBusConfiguration
	}

	public enum EDataTypeTypes
	{
		Coded,
		Physical,
		Unspecified
	}

	public enum EDataTypes
	{
		BIT,
		ETypeBinary,
		ETypeDouble,
		ETypeInt16,
		ETypeInt32,
		ETypeInt64,
		ETypeInt8,
		ETypeSingle,
		ETypeString,
		ETypeUInt16,
		ETypeUInt32,
		ETypeUInt64,
		ETypeUInt8,
		PACKED_BIT,
		U32,
		U64,
		bitfield,
		unknown
	}

	public enum EECUDisableMode
	{
		DisableOnlyPlugged,
		Disabled,
		Enabled,
		LeaveComplete,
		LockGroundState,
		None,
		SoftDisable,
		StopCommunication,
		e_ECUAndChannel,
		ecuDisableModeIgnoreDisabledState
	}

	public enum EElementType
	{
		FrameData,
		InPortData,
		LPDUData,
		OutPortData,
		SignalData,
		SignalInstanceData
	}

	public enum EFlexRayKeySlotType
	{
		DynamicSlot,
		Startup,
		Unspecified,
		e_Null,
		e_Startup,
		e_Sync
	}

	public enum EFrameContentType
	{
		Default,
		DualPort,
		FromAPIProgrammedByteArray,
		NM,
		NULL_Frame,
		NetworkManagement,
		NotUsed_Invalid,
		PayloadAndNetworkManagement,
		Signals,
		XCP,
		XCPRequest,
		XCPResponse,
		XCPRuntimeConfigured,
		XCP_with_Padding,
		XCPonFlexRay,
		XCPonFlexRayLargeDLC,
		XCPoverFlexRayCommandFrame,
		XCPoverFlexRayResponseFrame,
		e_CouplingMessage
	}

	public enum EFrameDirection
	{
		FrameError,
		RX,
		Rx,
		TX,
		Tx,
		TxRx
	}

	public enum EFrameTriggeringType
	{
		@event,
		AbsolutelyScheduled,
		BOTH,
		CHRL2_CHH1_CHRH2_CHL1,
		Combined_Channel,
		DYNAMIC,
		DYNAMIC_PERIODIC,
		DYNAMIC_SINGLE,
		DoubleTransmitTriggered,
		DoubleTransmitTriggeredWithCycleMatch,
		DoubleTransmitTriggeredWithNexMatch,
		Dual,
		EvenlyTOEStatic,
		FIXED_ASYNC,
		Inhibited_In_SYNC_Frames,
		Mixed,
		Not_Supported_OR_Inhibited,
		OddlyTOEStatic,
		Reserved,
		Reserved_in_Wakeup_missing_NullFrame,
		STATIC,
		SemiStaticEvenTransmitted,
		SemiStaticOddlyTransmitted,
		Static16bit,
		StaticEvenTransmitted,
		StaticOddTransmitted,
		StaticStartupSync,
		StaticSync,
		StatorSyncReserved,
		TransmitTriggeredWithCycleMatch,
		TransmitTriggeredWithNexMatch,
		Transmit_Even_Cycle,
		Transmit_Every_Cycle,
		UNKNOWN,
		cyclic,
		cyclicDominating,
		eventDominating,
		eventDominatingAndCyclic,
		eventOnChange
	}

	public enum EIntervalType
	{
		Closed
	}

	public enum EPhysicalDataTypeConversionLayer
	{
		Port
	}

	public enum ESubPDUType
	{
		Dynamic,
		N_Pdu
	}

	public enum ESupportedBoardType
	{
		DS1005,
		DS1006,
		DS1007,
		DS1401,
		DS2650,
		DS2655,
		DS4QNX,
		DS600,
		SCALEXIO
	}

	public enum ESupportedCCType
	{
		AC1_S1V3,
		AC1_S2V3,
		AC2_S1V2,
		AC2_S2V2,
		CC4200,
		CC4300,
		CC4300OnCC7070,
		CCE5,
		CCE5OnCC7070,
		DS180,
		DS181_FIUC,
		DS181_PCC,
		DS181_QSC,
		DS183,
		DS4340,
		ERay,
		ERay5200,
		ERay5203,
		ExternalERay,
		FPGAv11,
		MFR4200,
		MFR4300,
		MFR4500_1,
		MFRx3x,
		None,
		Other,
		SYSERayMainFunction,
		V34x,
		V850ES,
		ds3342,
		ds4340,
		eE_Ray_PFR37C5,
		torneTec
	}

	public enum ESupportedIOBoardType
	{
		DS1403,
		DS1507,
		DS1512,
		DS2211,
		DS401,
		DS4501,
		DS4505,
		FIU,
		FIUC,
		FIU_QUAD,
		ds2671_ds4340
	}

	public enum ETaskType
	{
		Application,
		BackgroundTask,
		Communication,
		E2ECommunication,
		GroundState,
		InterruptTriggered,
		TimeTriggered
	}
}
