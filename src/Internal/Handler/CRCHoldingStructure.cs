/*
 * Groups a list of algorithm entries with three paths, each paired with a flag that says whether
 * that path is relative; every member is a plain settable property.
 */
using System.Collections.Generic;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Internal.Handler
{
    public class CRCHoldingStructure : ICRCHoldingStructure
    {
        public List<IAlgorithm> CRCAlgorithms { get; set; }
        public string HeaderPath { get; set; }
        public string IncludePath { get; set; }
        public string FrameIDPath { get; set; }
        public bool IsHeaderPathRelative { get; set; }
        public bool IsIncludePathRelative { get; set; }
        public bool IsFrameIDPathRelative { get; set; }

        public CRCHoldingStructure()
        {
            // Starts with an empty list so callers can add entries at once; the three path strings
            // stay null until they are set.
            CRCAlgorithms = new List<IAlgorithm>();
        }
    }
}
