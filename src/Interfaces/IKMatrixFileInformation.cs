/*
 * Describes a KMatrix file read-only. It gives the file's name, modification time, format and
 * version, how its version is supported, and whether schema validation is supported for it.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	using System;

	/// <summary>
	/// Information about a KMatrix file.
	/// </summary>
	public interface IKMatrixFileInformation
	{
		string FileName { get; }

		DateTime FileModificationTime { get; }

		string FileFormat { get; }

		string FileVersion { get; }

		EKMatrixFileSupportInfo FileSupportInfo { get; }

		bool SchemaValidationSupportInfo { get; }
	}
}
