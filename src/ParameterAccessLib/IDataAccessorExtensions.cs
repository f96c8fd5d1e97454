/*
 * Forwards a settable flag for an entity to an untyped data accessor through its ISettableSettable
 * interface.
 */
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using TorneTec.Hbc.Data;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager.ParameterAccessLib
{
  internal static class IDataAccessorExtensions
  {
    internal static void SetSettable(dynamic dataAccessor, IObjectBase entity, bool isSettable)
    {
      // The conversion from dynamic fails at run time when the accessor does not implement that
      // interface.
      ISettableSettable settableDataAccessor = (ISettableSettable)dataAccessor;
      settableDataAccessor.SetSettable(entity, isSettable);
    }
  }
}
