namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	using torneTec.FlexRayMM.KMatrixImporter.Interfaces;

	/// <summary>
	/// Imports the KMatrix (ECU network file) and keeps its path in the project.
	/// </summary>
	public interface IKMatrixHandler
	{
		string ProjectPath { get; set; }

		bool SaveRelativeKMatrixFilePath { get; set; }

		bool KMatrixFileImported { get; }

		string ImportedKMatrixFilePathName { get; }

		GetKMatrixFileName GetKMatrixFileName { set; }

		bool ImportKMatrixFile(string fileName, IHardwareConfigurationHelper hardwareWrapper);

		void ImportKMarixFileInProjectLoadProcess(string pathName);

		IKMatrixFileInformation GetFileInfo(string fileName);
	}
}
