using System;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager.ParameterAccessLib
{
  /// <summary>
  /// Type of intance propagation.
  /// </summary>
  public enum PropagationType
  {
    /// <summary>
    /// Not propagated (root / source).
    /// </summary>
    Port,
    /// <summary>
    /// Propagated via FRAME.
    /// </summary>
    Frame,
    /// <summary>
    /// Propagated via FRAME/SLOT.
    /// </summary>
    FrameWithSlotID,
    /// <summary>
    /// Propagated via other sources: e.g. STARTUPFRAME or SLOT/FRAME.
    /// </summary>
    Other
  }
}
