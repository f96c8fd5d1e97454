namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	/// <summary>
	/// A CRC algorithm definition.
	/// </summary>
	public interface IAlgorithm
	{
		string Name { get; set; }

		int ID { get; set; }

		bool Used { get; set; }
	}
}
