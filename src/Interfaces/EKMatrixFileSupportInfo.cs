/*
 * Rates a KMatrix file version as Newer, Older or Supported;
 * IKMatrixFileInformation.FileSupportInfo reports it.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces
{
	public enum EKMatrixFileSupportInfo
	{
		Newer,
		Older,
		Supported
	}
}
