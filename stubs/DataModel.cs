// Stand-in for the host's FlexRay data model: one small generic in-memory store that implements every
// entity container, value accessor and relation of FlexRayDataModel.Entities.cs, and the bus data
// access supporter through which a host project hands out its two models.
namespace torneTec.Bus.Common.BusDataAccessSupporter
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Reflection;
	using System.Text.RegularExpressions;

	using TorneTec.Hbc.Data;
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces;
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
	using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
	using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;

	/// <summary>
	/// The two models of one host project.
	/// </summary>
	public class BusDataAccessSupporter : IBusDataAccessSupporter, IFlexRayDataModelAccess
	{
		private readonly BusCfgModel busCfgData = new BusCfgModel();
		private readonly KMatrixModel kMatrixData = new KMatrixModel();

		public IFlexRayDataModelAccess FlexRayDataModel
		{
			get { return this; }
		}

		public IBusCfgData BusCfgData(object context)
		{
			return this.busCfgData;
		}

		public IKMatrixData KMatrixData(object context)
		{
			return this.kMatrixData;
		}
	}

	public class BusCfgModel : Model, IBusCfgData
	{
		public BusCfgModel() : base("BusCfg")
		{
			this.Entities = Proxy<IBusCfgEntities, EntitiesProxy>(this, null);
		}

		public IBusCfgEntities Entities { get; private set; }
	}

	public class KMatrixModel : Model, IKMatrixData
	{
		public KMatrixModel() : base("KMatrix")
		{
			this.Entities = Proxy<IKMatrixEntities, EntitiesProxy>(this, null);
		}

		public IKMatrixEntities Entities { get; private set; }

		public void SynchronizeIds()
		{
			this.byId = this.objects.ToDictionary(o => o.Id);
		}
	}

	/// <summary>
	/// An object of one model, with its values, its parent/child links and its named links.
	/// </summary>
	public sealed class DataObject : IObjectBase
	{
		internal DataObject(Model model, string entity, string id)
		{
			this.Model = model;
			this.Entity = entity;
			this.Id = id;
		}

		public string Id { get; internal set; }

		public string Entity { get; private set; }

		internal Model Model { get; private set; }

		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
		internal readonly HashSet<string> NotSettable = new HashSet<string>();
		internal readonly List<DataObject> Parents = new List<DataObject>();
		internal readonly List<DataObject> Children = new List<DataObject>();
		internal readonly Dictionary<string, List<DataObject>> Links = new Dictionary<string, List<DataObject>>();
		internal readonly List<KeyValuePair<string, DataObject>> LinkedBy = new List<KeyValuePair<string, DataObject>>();

		/// <summary>
		/// True if this object is of the entity <paramref name="entity"/> of the model <paramref name="model"/>
		/// (every object is an Element; tasks are AbstractTasks, in- and out-ports AbstractPorts).
		/// </summary>
		public bool Is(string model, string entity)
		{
			return this.Model.Name == model && (entity == "Element" || entity == this.Entity ||
				(entity == "AbstractTask" && this.Entity.EndsWith("Task", StringComparison.Ordinal)) ||
				(entity == "AbstractPort" && (this.Entity == "InPort" || this.Entity == "OutPort")));
		}

		internal void Unlink()
		{
			this.Parents.ForEach(p => p.Children.Remove(this));
			this.Children.ForEach(c => c.Parents.Remove(this));
			this.LinkedBy.ForEach(l => l.Value.Links[l.Key].Remove(this));
			foreach (var link in this.Links)
			{
				link.Value.ForEach(target => target.LinkedBy.Remove(new KeyValuePair<string, DataObject>(link.Key, this)));
			}
			this.Parents.Clear();
			this.Children.Clear();
			this.Links.Clear();
			this.LinkedBy.Clear();
		}

		public override string ToString()
		{
			return this.Model.Name + "." + this.Entity + " " + this.Id;
		}
	}

	/// <summary>
	/// The objects of one model; its Entities, Data and Relations interfaces are implemented by proxies.
	/// </summary>
	public abstract class Model
	{
		protected readonly List<DataObject> objects = new List<DataObject>();
		protected Dictionary<string, DataObject> byId = new Dictionary<string, DataObject>();
		private readonly Dictionary<string, object> containers = new Dictionary<string, object>();

		protected Model(string name)
		{
			this.Name = name;
		}

		public string Name { get; private set; }

		public void Clear()
		{
			this.objects.ForEach(o => o.Unlink());
			this.objects.Clear();
			this.byId.Clear();
		}

		internal IEnumerable<DataObject> All(string entity)
		{
			return this.objects.Where(o => o.Is(this.Name, entity)).ToList();
		}

		internal DataObject Find(object id, string entity)
		{
			DataObject found;
			return id != null && this.byId.TryGetValue(id.ToString(), out found) && found.Is(this.Name, entity) ? found : null;
		}

		internal DataObject Generate(string entity, string id)
		{
			id = id ?? Guid.NewGuid().ToString();
			if (this.byId.ContainsKey(id))
			{
				throw new EntityAlreadyExistsException(id);
			}
			var created = new DataObject(this, entity, id);
			this.objects.Add(created);
			this.byId[id] = created;
			return created;
		}

		internal void Delete(DataObject element)
		{
			if (element != null && this.objects.Remove(element))
			{
				this.byId.Remove(element.Id);
				element.Unlink();
			}
		}

		internal object Container(string entity, Type type)
		{
			object container;
			if (!this.containers.TryGetValue(entity, out container))
			{
				container = Proxy(type, typeof(ContainerProxy), this, entity);
				this.containers[entity] = container;
			}
			return container;
		}

		protected static T Proxy<T, TProxy>(Model model, string entity) where TProxy : ModelProxy
		{
			return (T)Proxy(typeof(T), typeof(TProxy), model, entity);
		}

		internal static object Proxy(Type type, Type proxyType, Model model, string entity)
		{
			var proxy = (ModelProxy)DispatchProxy.Create(type, proxyType);
			proxy.Model = model;
			proxy.Entity = entity;
			return proxy;
		}
	}

	public abstract class ModelProxy : DispatchProxy
	{
		internal Model Model { get; set; }

		internal string Entity { get; set; }

		private readonly Dictionary<MethodInfo, object> members = new Dictionary<MethodInfo, object>();

		protected object Member(MethodInfo method, Func<string, object> create)
		{
			object member;
			if (!this.members.TryGetValue(method, out member))
			{
				member = create(method.Name.Substring("get_".Length));
				this.members[method] = member;
			}
			return member;
		}
	}

	/// <summary>
	/// Entities: each property is the container of the entity of its name.
	/// </summary>
	public class EntitiesProxy : ModelProxy
	{
		protected override object Invoke(MethodInfo targetMethod, object[] args)
		{
			return this.Model.Container(targetMethod.Name.Substring("get_".Length), targetMethod.ReturnType);
		}
	}

	/// <summary>
	/// Data: each property is the accessor of the value of its name.
	/// </summary>
	public class DataProxy : ModelProxy
	{
		protected override object Invoke(MethodInfo targetMethod, object[] args)
		{
			return this.Member(targetMethod, name => Activator.CreateInstance(
				typeof(Accessor<>).MakeGenericType(targetMethod.ReturnType.GetGenericArguments()), name));
		}
	}

	/// <summary>
	/// Relations: each property is the relation of its name.
	/// </summary>
	public class RelationsProxy : ModelProxy
	{
		protected override object Invoke(MethodInfo targetMethod, object[] args)
		{
			return this.Member(targetMethod, name => new Relation(name));
		}
	}

	/// <summary>
	/// The container of one entity.
	/// </summary>
	public class ContainerProxy : ModelProxy
	{
		protected override object Invoke(MethodInfo targetMethod, object[] args)
		{
			switch (targetMethod.Name)
			{
				case "get_Data":
					return this.Member(targetMethod, name => Model.Proxy(targetMethod.ReturnType, typeof(DataProxy), this.Model, this.Entity));
				case "get_Relations":
					return this.Member(targetMethod, name => Model.Proxy(targetMethod.ReturnType, typeof(RelationsProxy), this.Model, this.Entity));
				case "get_TopNodes":
					return this.Model.All(this.Entity).Cast<IObjectBase>();
				case "Generate":
					return this.Model.Generate(this.Entity, args.Length == 0 ? null : (string)args[0]);
				case "GetEntity":
					return this.Model.Find(args[0], this.Entity);
				case "ContainsEntity":
					return this.Model.Find(args[0], this.Entity) != null;
				case "CanHandleEntity":
					return args[0] is DataObject && ((DataObject)args[0]).Is(this.Model.Name, this.Entity);
				case "Delete":
					this.Model.Delete(args[0] as DataObject ?? this.Model.Find(args[0], this.Entity));
					return null;
				case "CloneEntity":
					var original = (DataObject)args[0];
					var clone = this.Model.Generate(original.Entity, (string)args[1]);
					foreach (var value in original.Values)
					{
						clone.Values[value.Key] = value.Value;
					}
					clone.NotSettable.UnionWith(original.NotSettable);
					return clone;
				case "CloneRelations":
					var source = (DataObject)args[0];
					var target = (DataObject)args[1];
					source.Parents.ForEach(p => Relation.Link(p, target));
					source.Children.ForEach(c => Relation.Link(target, c));
					foreach (var link in source.Links)
					{
						link.Value.ForEach(related => Relation.Link(link.Key, target, related));
					}
					return null;
			}
			throw new NotSupportedException(targetMethod.Name);
		}
	}

	internal class Result : IResult
	{
		internal Result(bool succeeded)
		{
			this.Succeeded = succeeded;
		}

		public bool Succeeded { get; private set; }
	}

	/// <summary>
	/// One value of every object that has it; "Id" is the object's id.
	/// </summary>
	public class Accessor<T> : IDataAccessor<T>, ISettableSettable, IAdditionalInformation
	{
		public Accessor(string name)
		{
			this.Name = name;
		}

		public string Name { get; private set; }

		public T GetValue(IObjectBase element)
		{
			var dataObject = (DataObject)element;
			object value;
			if (this.Name == "Id")
			{
				value = dataObject.Id;
			}
			else if (!dataObject.Values.TryGetValue(this.Name, out value) || value == null)
			{
				return default(T);
			}
			if (value is T)
			{
				return (T)value;
			}
			Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			return (T)(type.IsEnum ? (value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, value))
				: Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
		}

		public IResult SetValue(IObjectBase element, T value)
		{
			var dataObject = element as DataObject;
			if (dataObject == null || this.Name == "Id")
			{
				return new Result(false);
			}
			dataObject.Values[this.Name] = value;
			return new Result(true);
		}

		public bool IsSettable(IObjectBase element)
		{
			return !((DataObject)element).NotSettable.Contains(this.Name);
		}

		public void SetSettable(IObjectBase element, bool isSettable)
		{
			if (isSettable)
			{
				((DataObject)element).NotSettable.Remove(this.Name);
			}
			else
			{
				((DataObject)element).NotSettable.Add(this.Name);
			}
		}

		public T this[IObjectBase element]
		{
			get { return this.GetValue(element); }
			set { this.SetValue(element, value); }
		}

		public object AdditionalInformation(string key)
		{
			return key == "Name" ? this.Name : null;
		}

		public override string ToString()
		{
			return this.Name;
		}
	}

	/// <summary>
	/// A relation named IsParentOf[Model][Entity] or IsChildOf[Model][Entity] is the parent/child link seen
	/// from the owner's side; any other name is a link of its own (its target entity read from the name).
	/// </summary>
	public class Relation : IRelationAccessor
	{
		private readonly string targetModel;
		private readonly string targetEntity;
		private readonly bool? toChildren;

		public Relation(string name)
		{
			this.Name = name;
			Match match = Regex.Match(name, "^(IsParentOf|IsChildOf)(BusCfg|KMatrix)(\\w+)$");
			if (match.Success)
			{
				this.toChildren = match.Groups[1].Value == "IsParentOf";
				this.targetModel = match.Groups[2].Value;
				this.targetEntity = match.Groups[3].Value;
				return;
			}
			match = Regex.Match(name, "^RelatedHIL(\\w+)OnTheSecondChannel$");
			if (match.Success)
			{
				this.targetModel = "BusCfg";
				this.targetEntity = match.Groups[1].Value;
				return;
			}
			match = Regex.Match(name, "^ECU(\\w*)Ref$");
			this.targetModel = "KMatrix";
			this.targetEntity = match.Success ? (match.Groups[1].Length == 0 ? "ECU" : match.Groups[1].Value) : "TransmissionModeTiming";
		}

		public string Name { get; private set; }

		public IEnumerable<IObjectBase> Children(IObjectBase element)
		{
			var owner = (DataObject)element;
			List<DataObject> related;
			if (owner == null)
			{
				return new List<DataObject>();
			}
			if (this.toChildren == null)
			{
				return owner.Links.TryGetValue(this.Name, out related) ? related.ToList() : new List<DataObject>();
			}
			return (this.toChildren.Value ? owner.Children : owner.Parents)
				.Where(o => o.Is(this.targetModel, this.targetEntity)).ToList();
		}

		public IEnumerable<IObjectBase> Ancestors(IObjectBase element)
		{
			var ancestors = new List<DataObject>();
			var open = new Queue<DataObject>(((DataObject)element).Parents);
			while (open.Count > 0)
			{
				DataObject parent = open.Dequeue();
				if (!ancestors.Contains(parent))
				{
					ancestors.Add(parent);
					parent.Parents.ForEach(open.Enqueue);
				}
			}
			return ancestors.Where(o => o.Is(this.targetModel, this.targetEntity)).ToList();
		}

		public IResult CanAdd(IObjectBase related)
		{
			return new Result(related is DataObject && ((DataObject)related).Is(this.targetModel, this.targetEntity));
		}

		public void Add(IObjectBase related, IObjectBase element)
		{
			if (!this.CanAdd(related).Succeeded)
			{
				throw new IncorrectEntityTypeException(this.Name, related);
			}
			if (this.toChildren == null)
			{
				Link(this.Name, (DataObject)element, (DataObject)related);
			}
			else if (this.toChildren.Value)
			{
				Link((DataObject)element, (DataObject)related);
			}
			else
			{
				Link((DataObject)related, (DataObject)element);
			}
		}

		public void Remove(IObjectBase related, IObjectBase element)
		{
			var owner = (DataObject)element;
			var other = (DataObject)related;
			List<DataObject> links;
			if (this.toChildren == null)
			{
				if (owner.Links.TryGetValue(this.Name, out links) && links.Remove(other))
				{
					other.LinkedBy.Remove(new KeyValuePair<string, DataObject>(this.Name, owner));
				}
			}
			else
			{
				DataObject parent = this.toChildren.Value ? owner : other;
				DataObject child = this.toChildren.Value ? other : owner;
				parent.Children.Remove(child);
				child.Parents.Remove(parent);
			}
		}

		public void Clear(IObjectBase element)
		{
			foreach (IObjectBase related in this.Children(element))
			{
				this.Remove(related, element);
			}
		}

		internal static void Link(DataObject parent, DataObject child)
		{
			if (!parent.Children.Contains(child))
			{
				parent.Children.Add(child);
				child.Parents.Add(parent);
			}
		}

		internal static void Link(string name, DataObject owner, DataObject related)
		{
			List<DataObject> links;
			if (!owner.Links.TryGetValue(name, out links))
			{
				links = new List<DataObject>();
				owner.Links[name] = links;
			}
			if (!links.Contains(related))
			{
				links.Add(related);
				related.LinkedBy.Add(new KeyValuePair<string, DataObject>(name, owner));
			}
		}

		public override string ToString()
		{
			return this.Name;
		}
	}
}
