namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	/// <summary>
	/// Notifies that the IsChanged property of a project component has changed.
	/// </summary>
	public delegate void IsChangedPropertyChanged(bool newValue);
}
