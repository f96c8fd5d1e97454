/*
 * Declares how the ports of the node are assigned to communication controllers. The ports can
 * share a node-wide membership object, or a single HIL port can be given its own membership. The
 * handler can set, clear and synchronize these memberships.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	using TorneTec.Hbc.Data;

	/// <summary>
	/// Assigns the ports of the torneTec node to its communication controllers.
	/// </summary>
	public interface IMembershipHandler
	{
		IObjectBase GetMembership(string ecuID);

		/// <summary>
		/// TX, RX and monitoring memberships are passed as three ints. The bool result goes with
		/// the roll-back flag, which decides what happens to an inconsistent result.
		/// </summary>
		bool SetCCMembership(int txCCMembership, int rxCCMembership, int monitoringCCMembership, bool mustRollBackIfConfigurationIsInconsistent, IObjectBase hilEcuMembership);

		void SetCCMembershipForConfigurationState(IObjectBase element);

		void ClearDataObject(IObjectBase element);

		/// <summary>
		/// Separate port membership comes as a define, undefine and query trio on the same hilPort.
		/// </summary>
		void DefineSeparateHilPortMembership(IObjectBase hilPort, IObjectBase hilEcuMembership, int hilPortMembership);

		void UndefineSeparateHilPortMembership(IObjectBase hilPort, IObjectBase hilEcuMembership);

		bool HasSeparateMembership(IObjectBase hilPort);

		void SynchronizeMemberships(IObjectBase hilEcuMembership);

		void SynchronizeEcuMemberhships();
	}
}
