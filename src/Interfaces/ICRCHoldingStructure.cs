namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	using System.Collections.Generic;

	/// <summary>
	/// The CRC algorithm definitions and paths of a crc-data document.
	/// </summary>
	public interface ICRCHoldingStructure
	{
		List<IAlgorithm> CRCAlgorithms { get; set; }
	}
}
