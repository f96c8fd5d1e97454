// Stand-in for the host's KMatrix importer, which reads FIBEX and AUTOSAR ECU network files. This one
// reads a small XML image of the KMatrix model instead:
//   <ECUNetworkFile Format="FIBEX" Version="1.0"> <Root> <Cluster Id="c1" GdCycle="5000"> ... </ECUNetworkFile>
// Each element is an object of the KMatrix entity of its name (id from its Id attribute), each attribute
// the value of that entity's accessor of the same name, or, where it names a relation of the entity, the
// space-separated ids of the objects it links to; a nested element is a child of its parent element.
namespace torneTec.FlexRayMM.KMatrixImporter
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Xml.Linq;

	using TorneTec.Hbc.Data;
	using torneTec.Bus.Common.BusDataAccessSupporter;
	using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
	using torneTec.FlexRayMM.KMatrixImporter.Interfaces;
	using torneTec.FlexRayMM.MessageManager.Interfaces;

	public class ECUNetworkFileReader : IECUNetworkFileReader
	{
		private static readonly Version SupportedVersion = new Version(1, 0);

		private IKMatrixData kMatrixData;

		public ECUNetworkFileReader(SendMessage sendMessage)
		{
		}

		public ECUNetworkFileReader(IMessageManagerMessageSaver messageHandler)
		{
		}

		public bool KMatrixFileValidationEnable { get; set; }

		public void SetDataStructureReference(IKMatrixData kMatrixData)
		{
			this.kMatrixData = kMatrixData;
		}

		public void ClearDataStructure()
		{
			this.kMatrixData.Clear();
		}

		/// <summary>
		/// Replaces the KMatrix by the network of the file; throws if the file is not such an XML image.
		/// </summary>
		public void ImportECUNetwork(string fileName, bool silentMode)
		{
			XElement file = XDocument.Load(fileName).Root;
			if (file.Name != "ECUNetworkFile")
			{
				throw new FormatException(fileName + " is not an ECU network file");
			}
			this.kMatrixData.Clear();
			try
			{
				var links = new List<Action>();
				foreach (XElement element in file.Elements())
				{
					this.Read(element, null, links);
				}
				links.ForEach(link => link());
				IObjectBase root = this.kMatrixData.Entities.Root.TopNodes.First();
				this.kMatrixData.Entities.Root.Data.ECUNetworkFileName.SetValue(root, Path.GetFullPath(fileName));
				this.kMatrixData.Entities.Root.Data.ECUNetworkFileFormat.SetValue(root, (string)file.Attribute("Format"));
			}
			catch
			{
				this.kMatrixData.Clear();
				throw;
			}
		}

		private void Read(XElement element, DataObject parent, List<Action> links)
		{
			string entityName = element.Name.LocalName;
			object entity = Property(this.kMatrixData.Entities, entityName);
			object data = Property(entity, "Data");
			object relations = Property(entity, "Relations");
			var created = (DataObject)Interfaces(entity).Select(i => i.GetMethod("Generate", new[] { typeof(string) }))
				.First(m => m != null).Invoke(entity, new object[] { (string)element.Attribute("Id") });

			foreach (XAttribute attribute in element.Attributes().Where(a => a.Name != "Id"))
			{
				string name = attribute.Name.LocalName;
				PropertyInfo accessorProperty = Interfaces(data).Select(i => i.GetProperty(name)).FirstOrDefault(p => p != null);
				if (accessorProperty != null)
				{
					object accessor = accessorProperty.GetValue(data);
					Type type = accessorProperty.PropertyType.GetGenericArguments()[0];
					accessor.GetType().GetMethod("SetValue").Invoke(accessor, new[] { created, Parse(attribute.Value, type) });
					continue;
				}
				var relation = (IRelationAccessor)Property(relations, name);
				links.Add(() =>
				{
					foreach (string id in attribute.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
					{
						relation.Add(this.kMatrixData.Entities.Element.GetEntity(id), created);
					}
				});
			}

			if (parent != null)
			{
				Relation.Link(parent, created);
			}
			foreach (XElement child in element.Elements())
			{
				this.Read(child, created, links);
			}
		}

		private static IEnumerable<Type> Interfaces(object proxy)
		{
			return proxy.GetType().GetInterfaces();
		}

		/// <summary>
		/// The property of that name of one of the object's interfaces; throws if there is none.
		/// </summary>
		private static object Property(object source, string name)
		{
			PropertyInfo property = Interfaces(source).Select(i => i.GetProperty(name)).FirstOrDefault(p => p != null);
			if (property == null)
			{
				throw new FormatException("Unknown KMatrix entity, value or relation: " + name);
			}
			return property.GetValue(source);
		}

		private static object Parse(string text, Type type)
		{
			Type valueType = Nullable.GetUnderlyingType(type) ?? type;
			if (valueType.IsEnum)
			{
				return Enum.Parse(valueType, text);
			}
			if (valueType == typeof(char))
			{
				return text[0];
			}
			return valueType == typeof(object) ? text : Convert.ChangeType(text, valueType, CultureInfo.InvariantCulture);
		}

		public IECUNetworkFileInfo GetFileInfo(string fileName)
		{
			XElement file = XDocument.Load(fileName).Root;
			var version = (string)file.Attribute("Version");
			int comparison = version == null ? 0 : new Version(version).CompareTo(SupportedVersion);
			return new ECUNetworkFileInfo
			{
				FileName = fileName,
				FileModificationTime = File.GetLastWriteTime(fileName),
				FileFormat = (string)file.Attribute("Format"),
				FileVersion = version,
				FileSupportInfo = comparison == 0 ? EKMatrixFileSupportInfo.Supported
					: comparison > 0 ? EKMatrixFileSupportInfo.Newer : EKMatrixFileSupportInfo.Older,
				SchemaValidationSupported = false,
			};
		}

		private class ECUNetworkFileInfo : IECUNetworkFileInfo
		{
			public string FileName { get; set; }

			public DateTime FileModificationTime { get; set; }

			public string FileFormat { get; set; }

			public string FileVersion { get; set; }

			public EKMatrixFileSupportInfo FileSupportInfo { get; set; }

			public bool SchemaValidationSupported { get; set; }
		}
	}
}
