/*
 * Holds one record of a value to propagate: the parameter and element it concerns, the value, the
 * propagation kind and a slot ID, all set only by the constructor.
 */
using System.Diagnostics;
using TorneTec.Hbc.Data;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager.ParameterAccessLib
{
  /// <summary>
  /// The debugger summary shows every property except PropagationType.
  /// </summary>
  [DebuggerDisplay("Element: {Element}, Parameter: {Parameter}, Value: {Value}, SlotID: {SlotID}")]
  public class PropagationHolder
  {
    public object Parameter { get; private set; }
    public IObjectBase Element { get; private set; }
    public object Value { get; private set; }
    public PropagationType PropagationType { get; private set; }
    public int SlotID { get; private set; }

    public PropagationHolder(object parameter, IObjectBase element, object value, PropagationType type, int slotId)
    {
      Parameter = parameter;
      Element = element;
      Value = value;
      this.PropagationType = type;
      SlotID = slotId;
    }
  }

}
