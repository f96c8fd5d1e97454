/*
 * Adds an extension method that sets whether an entity is settable by passing the call to the
 * accessor's ISettableSettable implementation.
 */
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using TorneTec.Hbc.Data;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// Additional methods for the IDataAccessor.
    /// </summary>
    internal static class IDataAccessorExtensions 
    {
        /// <summary>
        /// The accessor must also implement ISettableSettable, or the explicit cast throws
        /// InvalidCastException and nothing is set.
        /// </summary>
        internal static void SetSettable<T>(this IDataAccessor<T> dataAccessor, IObjectBase entity, bool isSettable)
        {
            ((ISettableSettable)dataAccessor).SetSettable(entity, isSettable);
        }
    }
}
