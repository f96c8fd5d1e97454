/*
 * Declares the CRC algorithm operations. It creates and deletes algorithm definition objects under
 * a parent and builds detached IAlgorithm and ICRCHoldingStructure values. It also moves crc-data
 * between the data model and XML elements or streams. Read and FromXmlElement fill an existing
 * IObjectBase through an IParameterAccess, while ReadToStructure returns a new holding structure
 * instead.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	using System.Collections.Generic;
	using System.IO;
	using System.Xml;

	using TorneTec.Hbc.Data;

	/// <summary>
	/// Defines the CRC algorithms of the node and reads and writes them as crc-data XML.
	/// </summary>
	public interface ICRCHelper
	{
		IObjectBase CreateAlgorithmDefinition(string id, string name, int index, IObjectBase parent, bool isUsed);

		void DeleteCrcAlgorithmDefinition(IObjectBase algToDelete);

		IAlgorithm CreateCRCAlgotithmStructure();

		ICRCHoldingStructure CreateCRCHoldingStructure();

		void ToXmlElement(XmlElement xmlElement, IList<IObjectBase> elements);

		void FromXmlElement(XmlElement xmlElement, IObjectBase crcElement, IParameterAccess pAccess);

		void Write(Stream stream, IObjectBase crcData, IParameterAccess pAccess);

		ICRCHoldingStructure ReadToStructure(Stream stream);

		void Read(Stream stream, IObjectBase crcData, IParameterAccess pAccess);
	}
}
