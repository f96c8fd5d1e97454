// Stand-in for the host's data access base interfaces and exceptions: called members only.
namespace torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common
{
	using TorneTec.Hbc.Data;

	public interface IAbstractBusEntity
	{
		bool CanHandleEntity(IObjectBase element);

		bool ContainsEntity(string id);
	}

	public interface ISettableSettable
	{
		void SetSettable(IObjectBase element, bool isSettable);
	}
}

namespace torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions
{
	using System;

	public class EntityAlreadyExistsException : Exception
	{
		public EntityAlreadyExistsException(string message) : base(message)
		{
		}
	}

	public class EntityDoesNotExistException : Exception
	{
		public EntityDoesNotExistException(string message) : base(message)
		{
		}
	}

	public class IncorrectEntityTypeException : Exception
	{
		public IncorrectEntityTypeException(string message, object element) : base(message)
		{
			this.Element = element;
		}

		public object Element { get; private set; }
	}
}

namespace torneTec.Common.Foundation.BasicDataStructureInterfaces
{
	using System.Collections.Generic;

	using TorneTec.Hbc.Data;

	public interface IForest<T>
	{
		IEnumerable<IObjectBase> Children(T element);
	}
}
