/*
 * Manages CRC algorithm definitions and CRC output settings held in the bus configuration model,
 * and converts them to and from a "crc-data" XML document. Algorithms are entities linked under a
 * CRC settings node; Write serializes them with three path settings. Read replaces the node's
 * algorithms and sets its paths from a schema-validated document, while ReadToStructure parses the
 * same document into a detached CRCHoldingStructure without touching the model.
 * RebuildCRCAlgorithmList recomputes each algorithm's IsUsed flag from the RX and TX algorithm ids
 * that frames reference. Model data and parameter access come from the configuration manager on
 * every use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using System.Collections.ObjectModel;
using System.Linq;
using torneTec.FlexRayMM.ProjectManager.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Internal.Handler
{
  internal class CRCHelper : ICRCHelper
  {
    private IFlexRayConfigurationManager _flexRayConfigurationManager;
    private SendMessage _sendMessage;

    /// <summary>
    /// Not cached: each access asks the manager again, so calls see whatever bus data the manager
    /// currently returns.
    /// </summary>
    private IBusCfgData busCfgData
    {
      get { return _flexRayConfigurationManager.GetBusCfgData(); }
    }

    private IParameterAccess ParameterAccess
    {
      get
      {
        return _flexRayConfigurationManager.GetParameterAccess();
      }
    }

    public CRCHelper(IFlexRayConfigurationManager flexRayConfigurationManager, SendMessage sendMessage)
    {
      _flexRayConfigurationManager = flexRayConfigurationManager;
      _sendMessage = sendMessage;
    }

    /// <summary>
    /// Recomputes IsUsed for every algorithm under the first CRC settings node of the first project
    /// settings node; First() throws InvalidOperationException if either node is missing. An
    /// algorithm counts as used when its Index equals an RX or TX CRC algorithm id of some
    /// top-level frame. For example, frames referencing ids 1 and 3 mark algorithms with index 1
    /// and 3 true and index 2 false.
    /// </summary>
    internal static void RebuildCRCAlgorithmList(IFlexRayConfigurationManager configManager)
    {
      IObjectBase projectSetting = configManager.GetBusCfgData().Entities.ProjectSettings.TopNodes.First();
      IBusCfgProjectSettingsRelations iPSRelations = configManager.GetBusCfgData().Entities.ProjectSettings.Relations;
      IObjectBase crcSetting = iPSRelations.IsParentOfBusCfgCrcSettings.Children(projectSetting).First();
      IBusCfgCrcSettingsRelations iCSRelations = configManager.GetBusCfgData().Entities.CrcSettings.Relations;
      IList<IObjectBase> algorithms = iCSRelations.IsParentOfBusCfgCrcAlgorithm.Children(crcSetting).ToList();
      var usedAlgorithmIds = GetUsedCRCAlgorithmIds(configManager);

      IDataAccessor<bool?> isUsedAccessor = configManager.GetBusCfgData().Entities.CrcAlgorithm.Data.IsUsed;
      IDataAccessor<int?> indAccessor = configManager.GetBusCfgData().Entities.CrcAlgorithm.Data.Index;

      // Every algorithm's flag is overwritten, so a flag that was true becomes false once no frame
      // references that index.
      foreach (var alg in algorithms)
      {
        configManager.GetParameterAccess().SetParameter(alg, isUsedAccessor,
          usedAlgorithmIds.Contains(configManager.GetParameterAccess().GetParameter(alg, indAccessor).Value));
      }
    }

    #region ICRCHelper members

    /// <summary>
    /// Only reorders the arguments for the private overload, which does the name validation and
    /// linking.
    /// </summary>
    public IObjectBase CreateAlgorithmDefinition(string id, string name, int index, IObjectBase parent, bool isUsed)
    {
      return CreateAlgorithmDefinition(id, name, index, isUsed, parent);
    }

    /// <summary>
    /// The cast requires the manager to implement IChangableProjectComponent; otherwise the as-cast
    /// yields null and setting IsChanged throws NullReferenceException.
    /// </summary>
    public void DeleteCrcAlgorithmDefinition(IObjectBase algToDelete)
    {
      busCfgData.Entities.CrcAlgorithm.Delete(algToDelete);
      (_flexRayConfigurationManager as IChangableProjectComponent).IsChanged = true;
    }

    /// <summary>
    /// The objects returned here and by CreateCRCHoldingStructure are plain instances and are not
    /// added to the bus configuration model.
    /// </summary>
    public IAlgorithm CreateCRCAlgotithmStructure()
    {
      return new Algorithm();
    }

    /// <summary>
    /// Create CRC-Holding strtucture
    /// </summary>
    public ICRCHoldingStructure CreateCRCHoldingStructure()
    {
      return new CRCHoldingStructure();
    }

    /// <summary>
    /// Translate the information of a Collecction of CRCAlgorithmTuples to a XMLElement.
    /// </summary>
    /// <param name="xmlElement">XMLElement for the algorithms</param>
    /// <param name="elements">Collection with algorithms</param>
    public void ToXmlElement(XmlElement xmlElement, IList<IObjectBase> elements)
    {
      IDataAccessor<string> nameAccessor = busCfgData.Entities.CrcAlgorithm.Data.Name;
      IDataAccessor<int?> indexAccessor = busCfgData.Entities.CrcAlgorithm.Data.Index;

      // Each entry becomes an algorithm element with an index attribute and a name child, appended
      // in list order. Convert.ToString turns a null index or name into an empty string, so unset
      // values are written as empty text.
      foreach (var alg in elements)
      {
        XmlElement algElement = xmlElement.OwnerDocument.CreateElement("algorithm");
        string indexStr = Convert.ToString(indexAccessor.GetValue(alg));
        algElement.SetAttribute("index", indexStr);
        XmlElement nameElement = algElement.OwnerDocument.CreateElement("name");
        string nameStr = Convert.ToString(nameAccessor.GetValue(alg));
        nameElement.AppendChild(algElement.OwnerDocument.CreateTextNode(nameStr));
        algElement.AppendChild(nameElement);
        xmlElement.AppendChild(algElement);
      }
    }

    /// <summary>
    /// Translate the XML-Element to CRC-Holding structure
    /// </summary>
    /// <param name="xmlElement">xml element</param>
    /// <param name="structure">structure</param>
    private void FromXmlElementToStructure(XmlElement xmlElement, CRCHoldingStructure structure)
    {
      // GetElementsByTagName matches descendants at any depth, not only direct children. A
      // non-integer index makes XmlConvert.ToInt32 throw FormatException, and the name is read
      // from the first child node of the first name element.
      foreach (XmlElement algElement in xmlElement.GetElementsByTagName("algorithm"))
      {
        Algorithm tp = new Algorithm();
        tp.ID = XmlConvert.ToInt32(algElement.GetAttribute("index"));
        XmlElement name = algElement.GetElementsByTagName("name")[0] as XmlElement;
        tp.Name = (name.ChildNodes[0] as XmlText).Value;
        structure.CRCAlgorithms.Add(tp);
      }
    }

    /// <summary>
    /// Replaces rather than merges: all existing algorithm children of crcElement are deleted
    /// first, then one new algorithm is created per XML entry with a fresh GUID id, its XML index
    /// and IsUsed false. RebuildCRCAlgorithmList can recompute the flags afterwards.
    /// </summary>
    public void FromXmlElement(XmlElement xmlElement, IObjectBase crcElement, IParameterAccess pAccess)
    {
      IBusCfgCrcSettingsRelations iRelations = busCfgData.Entities.CrcSettings.Relations;
      IList<IObjectBase> oldAlgorithms = iRelations.IsParentOfBusCfgCrcAlgorithm.Children(crcElement).ToList();
      foreach (var oldAlg in oldAlgorithms)
      {
        busCfgData.Entities.CrcAlgorithm.Delete(oldAlg);
      }
      // Deletion happens before any entry is parsed, so an exception on a later entry leaves the
      // old algorithms removed and only some new ones created.
      foreach (XmlElement algElement in xmlElement.GetElementsByTagName("algorithm"))
      {
        int id = XmlConvert.ToInt32(algElement.GetAttribute("index"));
        string name = algElement.GetElementsByTagName("name")[0].ChildNodes[0].Value;
        CreateAlgorithmDefinition(Guid.NewGuid().ToString(), name, id, false, crcElement);
      }
    }

    /// <summary>
    /// Serialize the information contained in a CRCDefinition to the stream.
    /// </summary>
    /// <param name="stream">Stream</param>
    /// <param name="crcData">CRC-Definition to translate</param>
    public void Write(Stream stream, IObjectBase crcData, IParameterAccess pAccess)
    {
      // Output layout: a crc-data root containing algorithms, crc-file-path, include-path and
      // frame-id-file-path, each path element carrying a relative attribute and the path as text.
      // ReadToStructure and Read expect exactly these element names.
      XmlDocument doc = new XmlDocument();
      XmlElement rootElement = doc.CreateElement("crc-data");
      doc.AppendChild(rootElement);

      XmlElement algElement = doc.CreateElement("algorithms");
      IBusCfgCrcSettingsRelations csRelations = busCfgData.Entities.CrcSettings.Relations;
      var algorithms = csRelations.IsParentOfBusCfgCrcAlgorithm.Children(crcData).ToList();
      ToXmlElement(algElement, algorithms);
      rootElement.AppendChild(algElement);

      // settings
      IDataAccessor<bool?> isHeaderPathRelativeIfPossibleAccessor = busCfgData.Entities.CrcSettings.Data.IsCrcHeaderFilePathRelativeIfPossible;
      IDataAccessor<string> headerPathAccessor = busCfgData.Entities.CrcSettings.Data.CrcHeaderFilePath;
      IDataAccessor<bool?> isIncludePathRelativeIfPossibleAccessor = busCfgData.Entities.CrcSettings.Data.IsIncludePathRelativeIfPossible;
      IDataAccessor<string> incudePathAccessor = busCfgData.Entities.CrcSettings.Data.IncludePath;
      IDataAccessor<bool?> isFrameIdFilePathRelativeIfPossibleAccessor = busCfgData.Entities.CrcSettings.Data.IsFrameIdFilePathRelativeIfPossible;
      IDataAccessor<string> frameIdFilePathAccessor = busCfgData.Entities.CrcSettings.Data.FrameIdFilePath;

      XmlElement pathElement = doc.CreateElement("crc-file-path");
      // Convert.ToBoolean returns false for a null bool?, so an unset flag is written as "false".
      pathElement.SetAttribute("relative", XmlConvert.ToString(Convert.ToBoolean(isHeaderPathRelativeIfPossibleAccessor.GetValue(crcData))));
      pathElement.AppendChild(doc.CreateTextNode(headerPathAccessor.GetValue(crcData)));
      rootElement.AppendChild(pathElement);

      XmlElement includePathElement = doc.CreateElement("include-path");
      includePathElement.SetAttribute("relative", XmlConvert.ToString(Convert.ToBoolean(isIncludePathRelativeIfPossibleAccessor.GetValue(crcData))));
      includePathElement.AppendChild(doc.CreateTextNode(incudePathAccessor.GetValue(crcData)));
      rootElement.AppendChild(includePathElement);

      XmlElement frameIdPathElement = doc.CreateElement("frame-id-file-path");
      frameIdPathElement.SetAttribute("relative", XmlConvert.ToString(Convert.ToBoolean(isFrameIdFilePathRelativeIfPossibleAccessor.GetValue(crcData))));
      frameIdPathElement.AppendChild(doc.CreateTextNode(frameIdFilePathAccessor.GetValue(crcData)));
      rootElement.AppendChild(frameIdPathElement);

      doc.Save(stream);
    }

    public ICRCHoldingStructure ReadToStructure(Stream stream)
    {
      // Validation runs against the embedded crc_data schema before any element is read. With
      // XmlResolver null, no external resources are fetched, and Validate(null) without a handler
      // throws XmlSchemaValidationException at the first error.
      CRCHoldingStructure structure = new CRCHoldingStructure();
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.Schemas.Add(XmlSchema.Read(new StringReader(Properties.Resources.crc_data), null));
      doc.Load(stream);
      doc.Validate(null);
      // The XmlNodeList indexer returns null when no crc-data element exists, which is turned into
      // a schema exception here instead of a later NullReferenceException.
      XmlElement crcRootElement = doc.GetElementsByTagName("crc-data")[0] as XmlElement;
      if (crcRootElement == null)
      {
        throw new XmlSchemaValidationException("The element \"crc-data\" dosn't exist in target namespace.");
      }
      XmlElement algElement = crcRootElement.GetElementsByTagName("algorithms")[0] as XmlElement;
      FromXmlElementToStructure(algElement, structure);

      XmlElement pathElement = crcRootElement.GetElementsByTagName("crc-file-path")[0] as XmlElement;
      structure.IsHeaderPathRelative = XmlConvert.ToBoolean(pathElement.GetAttribute("relative"));
      // An empty element has no text child, so the header path keeps the structure's default
      // instead of being set.
      XmlText pathText = pathElement.FirstChild as XmlText;
      if (pathText != null)
      {
        structure.HeaderPath = pathText.Value;
      }

      XmlElement includePathElement = crcRootElement.GetElementsByTagName("include-path")[0] as XmlElement;
      structure.IsIncludePathRelative = XmlConvert.ToBoolean(includePathElement.GetAttribute("relative"));
      XmlText iPathText = includePathElement.FirstChild as XmlText;
      if (iPathText != null)
      {
        structure.IncludePath = iPathText.Value;
      }

      // frame-id-file-path may be missing from a document; then the frame-id path defaults to
      // relative with an empty path.
      XmlElement frameIdPathElement = crcRootElement.GetElementsByTagName("frame-id-file-path")[0] as XmlElement;
      if (frameIdPathElement != null)
      {
        structure.IsFrameIDPathRelative = XmlConvert.ToBoolean(frameIdPathElement.GetAttribute("relative"));
        XmlText frameIdPathText = frameIdPathElement.FirstChild as XmlText;
        if (frameIdPathText != null)
        {
          structure.FrameIDPath = frameIdPathText.Value;
        }
      }
      else
      {
        structure.IsFrameIDPathRelative = true;
        structure.FrameIDPath = string.Empty;
      }

      return structure;
    }

    /// <summary>
    /// Deserialize the information in the stream to a CRCDefinition.
    /// </summary>
    /// <param name="stream">Stream</param>
    /// <param name="crcData">CRC-Definition to translate to.</param>
    public void Read(Stream stream, IObjectBase crcData, IParameterAccess pAccess)
    {
      // Mirrors ReadToStructure but writes into crcData through pAccess. Because loading and
      // validation finish before FromXmlElement runs, an invalid document leaves the model
      // unchanged.
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.Schemas.Add(XmlSchema.Read(new StringReader(Properties.Resources.crc_data), null));
      doc.Load(stream);
      doc.Validate(null);
      XmlElement crcRootElement = doc.GetElementsByTagName("crc-data")[0] as XmlElement;
      if (crcRootElement == null)
      {
        throw new XmlSchemaValidationException("The element \"crc-data\" dosn't exist in target namespace.");
      }
      XmlElement algElement = crcRootElement.GetElementsByTagName("algorithms")[0] as XmlElement;
      // Algorithms are replaced before the path settings, so a failure while reading the paths
      // leaves the algorithms already replaced.
      FromXmlElement(algElement, crcData, pAccess);
      IDataAccessor<bool?> isHeaderPathRelativeIfPossibleAccessor = busCfgData.Entities.CrcSettings.Data.IsCrcHeaderFilePathRelativeIfPossible;
      IDataAccessor<string> headerPathAccessor = busCfgData.Entities.CrcSettings.Data.CrcHeaderFilePath;

      IDataAccessor<bool?> isIncludePathRelativeIfPossibleAccessor = busCfgData.Entities.CrcSettings.Data.IsIncludePathRelativeIfPossible;
      IDataAccessor<string> incudePathAccessor = busCfgData.Entities.CrcSettings.Data.IncludePath;
      IDataAccessor<bool?> isFrameIdFilePathRelativeIfPossibleAccessor = busCfgData.Entities.CrcSettings.Data.IsFrameIdFilePathRelativeIfPossible;
      IDataAccessor<string> frameIdFilePathAccessor = busCfgData.Entities.CrcSettings.Data.FrameIdFilePath;

      XmlElement pathElement = crcRootElement.GetElementsByTagName("crc-file-path")[0] as XmlElement;
      // When the path element has no text, only the relative flag is updated and the previously
      // stored path is kept, not cleared.
      pAccess.SetParameter(crcData, isHeaderPathRelativeIfPossibleAccessor, XmlConvert.ToBoolean(pathElement.GetAttribute("relative")));
      XmlText pathText = pathElement.FirstChild as XmlText;
      if (pathText != null)
      {
        pAccess.SetParameter(crcData, headerPathAccessor, pathText.Value);
      }

      XmlElement includePathElement = crcRootElement.GetElementsByTagName("include-path")[0] as XmlElement;
      pAccess.SetParameter(crcData, isIncludePathRelativeIfPossibleAccessor, XmlConvert.ToBoolean(includePathElement.GetAttribute("relative")));
      XmlText iPathText = includePathElement.FirstChild as XmlText;
      if (iPathText != null)
      {
        pAccess.SetParameter(crcData, incudePathAccessor, iPathText.Value);
      }

      XmlElement frameIdPathElement = crcRootElement.GetElementsByTagName("frame-id-file-path")[0] as XmlElement;
      if (frameIdPathElement != null)
      {
        pAccess.SetParameter(crcData, isFrameIdFilePathRelativeIfPossibleAccessor, XmlConvert.ToBoolean(frameIdPathElement.GetAttribute("relative")));
        XmlText frameIdPathText = frameIdPathElement.FirstChild as XmlText;
        if (frameIdPathText != null)
        {
          pAccess.SetParameter(crcData, frameIdFilePathAccessor, frameIdPathText.Value);
        }
      }
      else
      {
        // Same defaults as ReadToStructure for a missing frame-id-file-path element, written into
        // the model so any earlier value is overwritten.
        pAccess.SetParameter(crcData, isFrameIdFilePathRelativeIfPossibleAccessor, true);
        pAccess.SetParameter(crcData, frameIdFilePathAccessor, string.Empty);
      }
    }
    #endregion

    #region private methods

    /// <summary>
    /// The entity is generated before the name checks run. A null name throws
    /// ArgumentNullException. A name that trims to nothing, such as "  ", throws ArgumentException.
    /// </summary>
    private IObjectBase CreateAlgorithmDefinition(string id, string name, int index, bool isUsed, IObjectBase parent)
    {
      IObjectBase algo = busCfgData.Entities.CrcAlgorithm.Generate(id);
      if (name == null)
      {
        throw new ArgumentNullException("name");
      }
      if (name.Trim().Length == 0)
      {
        throw new ArgumentException("The string contains whitespaces or is empty.", "name");
      }

      IDataAccessor<string> nameAccessor = busCfgData.Entities.CrcAlgorithm.Data.Name;
      IDataAccessor<int?> indAccessor = busCfgData.Entities.CrcAlgorithm.Data.Index;
      IDataAccessor<bool?> isUsedAccessor = busCfgData.Entities.CrcAlgorithm.Data.IsUsed;

      // Name, index and IsUsed are set through ParameterAccess before the algorithm is linked to
      // its parent, so the algorithm already carries its values by the time the link is added.
      ParameterAccess.SetParameter(algo, nameAccessor, name);
      ParameterAccess.SetParameter(algo, indAccessor, index);
      ParameterAccess.SetParameter(algo, isUsedAccessor, isUsed);

      IBusCfgCrcSettingsRelations crcSettingsRelations = busCfgData.Entities.CrcSettings.Relations;
      // Links the algorithm under the given CRC settings node. Write, FromXmlElement and
      // RebuildCRCAlgorithmList find algorithms only through this relation.
      crcSettingsRelations.IsParentOfBusCfgCrcAlgorithm.Add(algo, parent);

      return algo;
    }

    /// <summary>
    /// Collects the distinct RX and TX CRC algorithm ids over all top-level frames, skipping null
    /// ids. For example, a frame with RX 2 and TX 2 and another with RX 5 yield {2, 5}, in
    /// first-seen order.
    /// </summary>
    private static ICollection<int> GetUsedCRCAlgorithmIds(IFlexRayConfigurationManager configManager)
    {
      var foundResult = new List<int>();
      var rxIdAccessor = configManager.GetBusCfgData().Entities.Frame.Data.RXCRCAlgorithmId;
      var txIdAccessor = configManager.GetBusCfgData().Entities.Frame.Data.TXCRCAlgorithmId;
      foreach (var frame in configManager.GetBusCfgData().Entities.Frame.TopNodes)
      {
        int? usedId = rxIdAccessor.GetValue(frame);
        if (usedId.HasValue && !foundResult.Contains(usedId.Value))
        {
          foundResult.Add(usedId.Value);
        }
        usedId = txIdAccessor.GetValue(frame);
        if (usedId.HasValue && !foundResult.Contains(usedId.Value))
        {
          foundResult.Add(usedId.Value);
        }
      }
      return foundResult;
    }

    #endregion
  }
}
