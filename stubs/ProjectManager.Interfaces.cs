// Stand-in for the host's project manager interfaces, through which it loads, saves and clears the
// data of its project components. Called members only.
namespace torneTec.FlexRayMM.ProjectManager.Interfaces
{
	using System;
	using System.Reflection;

	public interface IProjectComponent
	{
		object DataObject { get; set; }

		void ClearDataStructure();

		Type GetDeserializationType(AssemblyName assemblyName, string typeName);
	}

	public interface IChangableProjectComponent
	{
		bool IsChanged { get; set; }
	}
}
