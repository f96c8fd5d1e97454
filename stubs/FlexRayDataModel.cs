// Stand-in for the host's old FlexRay data structure, which the component asks for the types that
// deserialize projects of older versions.
namespace torneTec.FlexRayMM.FlexRayDataModel.Interfaces
{
	public interface IDataStructure
	{
	}
}

namespace torneTec.FlexRayMM.FlexRayDataModel
{
	using System;
	using System.Linq;
	using System.Reflection;

	using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
	using torneTec.FlexRayMM.MessageManager.Interfaces;
	using torneTec.FlexRayMM.ProjectManager.Interfaces;

	public class DataStructure : IDataStructure, IProjectComponent
	{
		public DataStructure(EDataStructureType dataStructureType, SendMessage sendMessage)
		{
			this.DataStructureType = dataStructureType;
		}

		public EDataStructureType DataStructureType { get; private set; }

		public object DataObject { get; set; }

		public void ClearDataStructure()
		{
			this.DataObject = null;
		}

		/// <summary>
		/// The type of the given name in the loaded assembly of the given name, or null.
		/// </summary>
		public Type GetDeserializationType(AssemblyName assemblyName, string typeName)
		{
			return AppDomain.CurrentDomain.GetAssemblies()
				.Where(assembly => assembly.GetName().Name == assemblyName.Name)
				.Select(assembly => assembly.GetType(typeName))
				.FirstOrDefault(type => type != null);
		}
	}
}
