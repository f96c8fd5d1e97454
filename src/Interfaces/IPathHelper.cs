namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	/// <summary>
	/// Converts a path from absolute to relative and back.
	/// </summary>
	public interface IPathHelper
	{
		string TransformPath(string path, string absolutePathPart, bool toRelative, out bool couldConvert);
	}
}
