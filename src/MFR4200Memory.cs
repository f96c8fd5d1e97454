/*
 * Holds two fixed limits, 59 buffers and a maximum frame payload of 32, exposed only through
 * static getters.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    internal static class MFR4200Memory
    {
        /// <summary>
        /// Nothing here reassigns these fields, so both getters return these initial values.
        /// </summary>
        private static uint m_BuffersCount = 59;
        private static uint m_MaxFramePayload = 32;

        public static uint BuffersCount
        {
            get { return MFR4200Memory.m_BuffersCount; }
        }

        public static uint MaxFramePayload
        {
            get { return MFR4200Memory.m_MaxFramePayload; }
        }
    }
}
