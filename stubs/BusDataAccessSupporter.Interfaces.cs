// Stand-in for the host's bus data access supporter: the object through which a host project hands
// out its two FlexRay models. Called members only.
namespace torneTec.Bus.Common.BusDataAccessSupporter.Interfaces
{
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;

	public interface IBusDataAccessSupporter
	{
		IFlexRayDataModelAccess FlexRayDataModel { get; }
	}

	public interface IFlexRayDataModelAccess
	{
		IBusCfgData BusCfgData(object context);

		IKMatrixData KMatrixData(object context);
	}
}
