using System;
using System.Collections;
using System.Globalization;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// This class provides a buffer comparer method, which is necessary to sort the buffers by their payload.
    /// </summary>
    class BufferPayloadComparer : IComparer
    {
        /// <summary>
        /// Used on every call both to recognise CCBuffer entities and to read their payload length.
        /// </summary>
        private IBusCfgData busCfgData;

        /// <summary>
        /// Constructor of the comparer class
        /// </summary>
        /// <param name="busCfgData">Buscfgdata</param>
        public BufferPayloadComparer(IBusCfgData busCfgData)
        {
            this.busCfgData = busCfgData;
        }

        #region IComparer Members
        /// <summary>
        /// Comparer method for buffers
        /// </summary>
        /// <param name="x">first buffer, which should be compared</param>
        /// <param name="y">second buffer, which should be compared</param>
        /// <returns>-1,0,1</returns>
        public int Compare(object x, object y)
        {
            IDataAccessor<uint?> payload = busCfgData.Entities.CCBuffer.Data.PayloadLength;
            // Returned when either argument is not a CCBuffer entity, so such objects compare
            // equal to everything.
            int returnValue = 0;
            //compare the payload fo the two buffers using the buscfgdata accessor
            if ((x is IObjectBase) && (y is IObjectBase)
                && busCfgData.Entities.CCBuffer.CanHandleEntity((IObjectBase)x)
                && busCfgData.Entities.CCBuffer.CanHandleEntity((IObjectBase)y))
            {
                // A null payload length converts to 0, so buffers without a length sort before all
                // others.
                int firstPayload = Convert.ToInt32(payload.GetValue((IObjectBase)x), CultureInfo.GetCultureInfo("en-US"));
                int secondPayload = Convert.ToInt32(payload.GetValue((IObjectBase)y), CultureInfo.GetCultureInfo("en-US"));

                // Sorts buffers in ascending order of payload length.
                return firstPayload.CompareTo(secondPayload);
            }
            return returnValue;
        }
        #endregion
    }
}
