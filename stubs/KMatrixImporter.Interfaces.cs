// Stand-in for the interfaces of the host's KMatrix importer (FIBEX/AUTOSAR reader). Called members only.
namespace torneTec.FlexRayMM.KMatrixImporter.Interfaces
{
	using System;

	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;

	/// <summary>
	/// Asks the user for a KMatrix file when the one of a project is missing.
	/// </summary>
	public delegate string GetKMatrixFileName();

	public enum EKMatrixFileSupportInfo
	{
		Supported,
		Newer,
		Older
	}

	public interface IECUNetworkFileInfo
	{
		string FileName { get; }

		DateTime FileModificationTime { get; }

		string FileFormat { get; }

		string FileVersion { get; }

		EKMatrixFileSupportInfo FileSupportInfo { get; }

		bool SchemaValidationSupported { get; }
	}

	public interface IECUNetworkFileReader
	{
		bool KMatrixFileValidationEnable { get; set; }

		void SetDataStructureReference(IKMatrixData kMatrixData);

		void ImportECUNetwork(string fileName, bool silentMode);

		IECUNetworkFileInfo GetFileInfo(string fileName);

		void ClearDataStructure();
	}
}
