// Stand-in for the host's data access interfaces (TorneTec.Hbc.Data): called members only.
namespace TorneTec.Hbc.Data
{
	/// <summary>
	/// An object of the host's data model.
	/// </summary>
	public interface IObjectBase
	{
	}

	/// <summary>
	/// Result of an operation on the data model.
	/// </summary>
	public interface IResult
	{
		bool Succeeded { get; }
	}

	/// <summary>
	/// Reads and writes one value of the objects of an entity.
	/// </summary>
	public interface IDataAccessor<T>
	{
		T GetValue(IObjectBase element);

		IResult SetValue(IObjectBase element, T value);

		bool IsSettable(IObjectBase element);

		T this[IObjectBase element] { get; set; }

		object AdditionalInformation(string key);
	}
}
