// Stand-in for the host's message manager: message ids and priorities the code sends, the SendMessage
// delegate and the message saver interface.
namespace torneTec.FlexRayMM.MessageManager.Interfaces
{
	/// <summary>
	/// Sends a message of the given id and priority to the host's message window.
	/// </summary>
	public delegate void SendMessage(MessageIDList messageId, MessagePriority priority, object sender, params object[] args);

	public interface IMessageManagerMessageSaver
	{
		void SendMessage(MessageIDList messageId, MessagePriority priority, object sender, params object[] args);
	}

	public enum MessageIDList
	{
		AT_WIZARD_ANALYZER_OFFSET_TOO_BIG_WCET_EXCEPTION,
		AT_WIZARD_ANALYZER_OFFSET_WITHIN_FREE_SPACE_EXCEPTION,
		AT_WIZARD_ANALYZER_SEND_TASK_EXEEDING_STATIC_PART_EXCEPTION,
		CLUSTER_CONFIGURATION_PAYLOAD_FRAME_EXCEED_EXCEPTION,
		CMID900CoudNotFindFrame,
		CMID901CoudNotFindSignal,
		CMID902SignalInstanceCoudNotFindSignal,
		CMID903CoudNotFindECU,
		CMID904CoudNotFindPort,
		CMID905FrameExistsAsKMatrixElementButNotFrame,
		CMID906SignalExistsAsKMatrixElementButNotSignal,
		CMID907SignalExistsAsKMatrixElementButNotSignal,
		CMID908ECUExistsAsKMatrixElementButNotECU,
		CMID910PortExistsAsKMatrixElementButNotPort,
		CMID955DefaultTransmissionModeTimingExistsAsKMatrixElementButNot,
		CMID956CoudNotFindDefaultTransmissionModeTiming,
		CheckErrorECUOutPortIdECUIdMismatch,
		CheckErrorECUOutPortIdNotExistent,
		CheckErrorECUOutPortIdNotExistentInFrame,
		CheckErrorECUPortIdECUIdMismatch,
		CheckErrorECUPortIdNotExistent,
		CheckErrorECUPortIdNotExistentInFrame,
		CheckErrorFrameContainingSignalInstanceNotPresent,
		CheckErrorMonitorECUIdNotExistent,
		CheckErrorMonitorSignalInstanceMissing,
		CheckErrorSignalInstanceNotPresent,
		CheckWarningCodedDefaultValueReset,
		CheckWarningCodedInitialValueReset,
		CheckWarningKeySlotFrameNotSyncOrStartUp,
		CheckWarningSyncOrStartUpFrameNotKeySlot,
		CheckWarningValidityPortDisabled,
		CheckWarningValidityPortEnabled,
		Error_FileNotFound,
		Error_K_Matrix_zu_fib_File_Validation_Error,
		FSC00950,
		FlexRayClusterNotEqual,
		FlexRayProtocol2_1ParameterOutOfRange,
		FrCfgMM_BinaryCfgIsNotFreeForMultipleBus_Error,
		GSTIsNotRealizable,
		GSTNotCreated,
		HardwareChangeErrorMessage,
		HardwareConfigurationChangedMessage,
		IDS_MSG_C215_OUT_OF_TASK_MEMORY,
		ID_1268_MsgErr_NMaxAbstractTaskPerdSPACENodeIsExceeded,
		ID_25104,
		ID_25117,
		ID_FLCM_APPTASK_AND_GROUNDSTATETASK_ARE_OVERLAPPED,
		ID_FLCM_INVALID_BASE_CYCLE_CHANGED_TO_0,
		ID_FLCM_INVALID_BASE_CYCLE_GREATER_EQUAL_CYCLE_REPETITION,
		ID_FLCM_INVALID_CYCLE_REPETITION_CHANGED_TO_1,
		ID_FLCM_NAME_NOT_UNIQUE,
		ID_FLCM_TASK_INVALID_CYCLE_REPETITION_VALUE,
		ID_FLCM_TASK_INVALID_NAME,
		Info11_NotAllFramesAssigned,
		Info12_TooMuchPKeyTypeFrames,
		Info1501_CCType_Did_Not_Matched,
		Info19_MembershipDependency,
		InformationDataAreMissing,
		Internal_InternalError_Informational_Message_1303,
		M6773_SignalChanged_TxESig__0__DeActivated,
		MSG_WZRD_AFTER_KMATRIX_CHANGE_TASK_REMOVED,
		MSG_WZRD_STATIC_PART_TO_SHORT,
		MessageID_E2E_Wrong_Task_Placement,
		MessageID_Task_Consistency_Check_Failed,
		MsgCFGCheck3,
		OVERALLCYCLECAPACITYEXCEEDED,
		UI00310_WCETValuesHaveChanged,
		UI00957_RemoveUnsharedRelatedSignals
	}

	public enum MessagePriority
	{
		Critical,
		Error,
		High,
		INFORMATIONLEVEL3,
		Important,
		Info,
		Information,
		MessagePriority_5,
		Normal,
		User_Information,
		Warning,
		eERROR,
		enLowPriority
	}
}
