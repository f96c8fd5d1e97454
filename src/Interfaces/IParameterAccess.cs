/*
 * Declares generic parameter access on data model elements through typed IDataAccessor instances.
 * It offers reads, writes and a per-parameter configurable flag. There are also helpers for
 * recomputing WCETs, keeping a parameter the same across ports, and finding the HIL ports and
 * frames related by frame or slot.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	using System.Collections.Generic;

	using TorneTec.Hbc.Data;

	/// <summary>
	/// Reads and writes the parameters of the node configuration with their rules and side effects.
	/// </summary>
	public interface IParameterAccess
	{
		T GetParameter<T>(IObjectBase element, IDataAccessor<T> dataAcessor);

		/// <summary>
		/// Reads through an accessor of type T but returns a U, so the caller picks the result
		/// type.
		/// </summary>
		U GetParameter<T, U>(IObjectBase element, IDataAccessor<T> dataAcessor);

		void SetParameter<T>(IObjectBase element, IDataAccessor<T> parameter, T value);

		/// <summary>
		/// The configurable flag is kept per element and per accessor and is separate from the
		/// value itself.
		/// </summary>
		bool GetConfigurable<T>(IObjectBase element, IDataAccessor<T> dataAccessor);

		void SetConfigurable<T>(IObjectBase element, IDataAccessor<T> dataAcessor, bool configurable);

		void RecalculateAllWCETs<T>(IObjectBase ecu, IDataAccessor<T> parameter);

		void SynchronizeWithOtherPorts<T>(IObjectBase port, IObjectBase hilSignalInstance, IDataAccessor<T> dataAccessor);

		/// <summary>
		/// isMonitoring and ecuPortId choose which ports of the HIL frame are returned.
		/// </summary>
		IEnumerable<IObjectBase> GetAllHilPortsOfFrame(bool isMonitoring, string ecuPortId, IObjectBase hilFrame);

		/// <summary>
		/// Returns the frames of the given HIL port that use the given slot ID.
		/// </summary>
		IEnumerable<IObjectBase> GetAllHilFramesWithSlotId(IObjectBase hilPort, int slotId);
	}
}
