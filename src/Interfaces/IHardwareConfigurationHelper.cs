/*
 * Declares how the node's hardware is picked and checked. The choices form a chain: processor
 * board, then IO board, then controller module. Each list of available options depends on the
 * choices above it. Compatibility can be checked on one, two or all three levels before a choice
 * is applied. The helper also keeps the TX and RX slot safety margin factors against a read-only
 * maximum, announces changes through an event, and converts slot lengths to microseconds.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	using System;
	using System.Collections.Generic;

	using TorneTec.Hbc.Data;
	using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;

	/// <summary>
	/// Chooses the hardware of the torneTec node by name and keeps its slot safety margins.
	/// </summary>
	public interface IHardwareConfigurationHelper
	{
		/// <summary>
		/// Uses the plain EventHandler signature, so subscribers get no details of the change in
		/// the event arguments.
		/// </summary>
		event EventHandler HardwareConfigurationChangedEvent;

		string UsedProcessorBoardType { get; }

		string UsedIOBoardType { get; }

		string UsedControllerModule { get; }

		double TXSlotSafetyMarginFactor { get; set; }

		double RXSlotSafetyMarginFactor { get; set; }

		double MaximumSlotSafetyMarginFactor { get; }

		void SendHardwareConfigurationMessage();

		/// <summary>
		/// Each overload takes one more level of the chain; all of them return an
		/// EBoardTypeCompatibilityLevel.
		/// </summary>
		EBoardTypeCompatibilityLevel CheckHardwareConfiguration(string processorBoardType);

		EBoardTypeCompatibilityLevel CheckHardwareConfiguration(string processorBoardType, string IOBoardType);

		EBoardTypeCompatibilityLevel CheckHardwareConfiguration(string processorBoardType, string IOBoardType, string controllerModule);

		/// <summary>
		/// One overload takes the board as ESupportedBoardType and the other as its string form.
		/// </summary>
		bool IsLoggingAndReplayConfigurationCompatibleWithHardwareConfiguration(ESupportedBoardType processorBoardType);

		bool IsLoggingAndReplayConfigurationCompatibleWithHardwareConfiguration(string processorBoardType);

		void SetHardwareConfiguration(string processorBoardTypeString, string ioBoardTypeString, string controllerModuleString);

		bool SearchAndSetFirstCompatibleHardware();

		void SetCurrentHardwareConfiguration(string processorBoard, string ioBoard, string controllerBoard);

		IList<string> GetAvailableProcessorBoardTypes();

		/// <summary>
		/// The IO board list depends on the processor board, and the controller module list below
		/// depends on both.
		/// </summary>
		IList<string> GetAvailableIOBoardTypes(string processorBoardType);

		IList<string> GetAvailableControllerModules(string processorBoardType, string IOBoardType);

		/// <summary>
		/// Fills the two lists the caller passes in and returns nothing.
		/// </summary>
		void GetHILControllersAndBuffers(List<IObjectBase> hilControllers, List<IObjectBase> hilBuffers);

		double GetMicroSeconds(double slotLength);

		void ResetSafetyMargins();
	}
}
