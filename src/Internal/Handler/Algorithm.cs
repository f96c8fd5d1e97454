/*
 * Value-type record for one algorithm entry, holding a name, a numeric ID and an in-use flag.
 */
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Internal.Handler
{
    public struct Algorithm : IAlgorithm
    {
        public string Name { get; set; }
        public int ID { get; set; }
        public bool Used { get; set; }
    }
}
