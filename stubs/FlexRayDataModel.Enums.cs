// Stand-in for the host's FlexRay data model enumerations: every member the code uses.
namespace torneTec.FlexRayMM.FlexRayDataModel.Interfaces
{
	public enum EBufferDirection
	{
		Consumer,
		Producer,
		RECEIVE,
		RequestedEventBuffer,
		Rx,
		TRANSMIT,
		Tx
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
		AUTOSAR_StartupFrame_Transmission,
		AUTOSAR_Sync_Frame_Transmission,
		BackgroundTransmitFrames,
		DynamicDeliverTask,
		DynamicFetchTask,
		E2ETransmit,
		EntryCode,
		ExitCode,
		FT,
		InitTask,
		InterruptTriggered,
		Normal,
		NullFrame_Transmission,
		OnInterruptTask,
		Receive,
		Rx,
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
		Tx,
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
		PhysicalValue,
		RawValue,
		Unspecified
	}

	public enum EDataTypes
	{
		BINARY,
		BIT,
		Byte,
		DOUBLE,
		Double,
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
		FLOAT_32_BIT_IEEE_754,
		FLOAT_64_BIT_IEEE_754,
		Float,
		INT16,
		INT32,
		INT64,
		INT8,
		Int,
		Long,
		PACKED_BIT,
		SByte,
		SIGNED_INTEGER_16_BIT,
		SIGNED_INTEGER_32_BIT,
		SINGLE,
		SInt16,
		SInt32,
		SInt8,
		Short,
		U32,
		U64,
		UINT16,
		UINT32,
		UINT64,
		UINT8,
		UInt,
		UInt16,
		UInt32,
		UInt8,
		ULong,
		UNSIGNED_INTEGER_16_BIT,
		UNSIGNED_INTEGER_32_BIT,
		UShort,
		bitfield,
		bytefield,
		doubleValue,
		int16,
		uint16,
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
		ECUMapping,
		FlexRayCfg,
		FrameData,
		HILInPort,
		HILOutPort,
		HILSignal,
		InPortData,
		LPDUData,
		OutPortData,
		PDUMapping,
		SignalCoding,
		SignalData,
		SignalInstanceData,
		SignalMapping
	}

	public enum EFlexRayKeySlotType
	{
		DynamicSlot,
		Idle,
		KEY_SLOT,
		KeyIndicatorForNextCycle,
		NONE,
		None,
		NotUsedAsKeyslot,
		STARTUP_FRAME,
		SYNC_AND_NULL_FRAME,
		Startup,
		StartupFrame,
		Sync,
		SyncAndStartUp,
		SyncFrame,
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
		XCPInAndXCPOut,
		XCPOut,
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
		Inhibited_In_EXF,
		Inhibited_In_SYNC_Frames,
		Mixed,
		Not_Supported_OR_Inhibited,
		OddlyTOEStatic,
		Reserved,
		Reserved_in_Wakeup_missing_NullFrame,
		STATIC,
		SemiStaticEvenTransmitted,
		SemiStaticOddlyTransmitted,
		Static,
		Static16bit,
		StaticDouble,
		StaticEvenTransmitted,
		StaticOddTransmitted,
		StaticSingle,
		StaticStartupSync,
		StaticSync,
		StatorSyncReserved,
		TransmitTriggered,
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
		APU82481,
		DS1005,
		DS1006,
		DS1007,
		DS1401,
		DS2650,
		DS2655,
		DS4QNX,
		DS600,
		FRBase,
		FRConfigurable,
		FRMultiCC,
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
		E_ERAY,
		E_FPGA,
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
		eCC_ERAY,
		eCC_MFR4200,
		eCC_MFR4300,
		eCC_MFR4300_FPGA_V1,
		eCC_MFR4310,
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
