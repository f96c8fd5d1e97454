// Stand-in for the host's FlexRay data model interfaces: the two models (KMatrix and BusCfg),
// their entity containers, value accessors and relations. Called members only.
namespace torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel
{
	using System.Collections.Generic;

	using TorneTec.Hbc.Data;
	using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
	using torneTec.Common.Foundation.BasicDataStructureInterfaces;

	/// <summary>
	/// The node configuration (BusCfg) model.
	/// </summary>
	public interface IBusCfgData
	{
		IBusCfgEntities Entities { get; }

		void Clear();
	}

	/// <summary>
	/// The FlexRay network (KMatrix) model as imported.
	/// </summary>
	public interface IKMatrixData
	{
		IKMatrixEntities Entities { get; }

		void Clear();

		void SynchronizeIds();
	}

	/// <summary>
	/// The objects of one entity with their values and relations.
	/// </summary>
	public interface IEntityContainer<TData, TRelations> : IAbstractBusEntity
	{
		TData Data { get; }

		TRelations Relations { get; }

		IEnumerable<IObjectBase> TopNodes { get; }

		IObjectBase Generate();

		IObjectBase Generate(string id);

		IObjectBase GetEntity(object id);

		bool ContainsEntity(object id);

		void Delete(object elementOrId);

		IObjectBase CloneEntity(IObjectBase element, string id);

		void CloneRelations(IObjectBase element, IObjectBase clone);
	}

	/// <summary>
	/// A relation of an entity to the objects of another entity.
	/// </summary>
	public interface IRelationAccessor : IForest<IObjectBase>
	{
		void Add(IObjectBase related, IObjectBase element);

		void Remove(IObjectBase related, IObjectBase element);

		void Clear(IObjectBase element);

		IEnumerable<IObjectBase> Ancestors(IObjectBase element);

		IResult CanAdd(IObjectBase related);
	}

	/// <summary>
	/// Gives the additional information of an accessor, e.g. its "Name".
	/// </summary>
	public interface IAdditionalInformation
	{
		object AdditionalInformation(string key);
	}
}
