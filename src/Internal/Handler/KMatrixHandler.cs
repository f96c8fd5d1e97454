/*
 * Imports a K-Matrix (ECU network) file into the configuration manager's K-Matrix data through an
 * ECUNetworkFileReader, and tracks the project state around it: whether a file is imported,
 * whether there are unsaved changes, and how the file path is persisted. DataObject connects this
 * to project saving and loading. Its getter writes a version-3 dictionary holding the file path.
 * Its setter reads a path back and passes it to ImportKMarixFileInProjectLoadProcess, which
 * resolves relative paths against the project directory, imports the file, and falls back to the
 * GetKMatrixFileName callback when the file is missing. IsChanged and KMatrixFileImported raise
 * their events only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using System.Reflection;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.FlexRayMM.ProjectManager.Interfaces;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
using torneTec.FlexRayMM.KMatrixImporter.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager.Internal.Handler
{
    public class KMatrixHandler : IKMatrixHandler, IChangableProjectComponent, IProjectComponent
    {
        /// <summary>
        /// Backs SaveRelativeKMatrixFilePath. Project load sets it to true when a relative path was
        /// resolved and to false for a rooted path, and ClearDataStructure resets it to false.
        /// </summary>
        private bool saveKMatrixFilePathRelative;
        private bool m_KMatrixFileImported;

        protected bool m_IsChanged;
        /// <summary>
        /// Callback asked for a replacement path when the saved file no longer exists. It is set
        /// only through the write-only GetKMatrixFileName property and may be null; then the
        /// callback step is skipped and KMatrixFileName keeps its previous value.
        /// </summary>
        private GetKMatrixFileName m_GetKMatrixFileName;

        #region IKMatrixHandler Members

        private IFlexRayConfigurationManager FlexRayConfigurationManager
        {
            get;
            set;
        }

        /// <summary>
        /// Reader that does the parsing. Each import and ClearDataStructure first re-points it at
        /// configManager.GetKMatrixData(), so it works on the data the manager currently returns.
        /// </summary>
        private IECUNetworkFileReader KMatrixFileImporter
        {
            get;
            set;
        }

        private SendMessage SendMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Points the reader at the configuration manager's K-Matrix data and reports this class's
        /// own messages through the given SendMessage delegate.
        /// </summary>
        public KMatrixHandler(IFlexRayConfigurationManager configManager, SendMessage sendMessage)
        {
            FlexRayConfigurationManager = configManager;
            KMatrixFileImporter = new KMatrixImporter.ECUNetworkFileReader(sendMessage);
            KMatrixFileImporter.SetDataStructureReference(configManager.GetKMatrixData());
            SendMessage = sendMessage;
        }

        /// <summary>
        /// The reader receives the message saver itself, and the saver's SendMessage method is
        /// wrapped into the delegate this class uses, for example for the file-not-found error
        /// during project load.
        /// </summary>
        public KMatrixHandler(IFlexRayConfigurationManager configManager, IMessageManagerMessageSaver messageHandler)
        {
            FlexRayConfigurationManager = configManager;
            KMatrixFileImporter = new KMatrixImporter.ECUNetworkFileReader(messageHandler);
            KMatrixFileImporter.SetDataStructureReference(configManager.GetKMatrixData());
            SendMessage = new SendMessage(messageHandler.SendMessage);
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler KMatrixFileImportedChangedEvent;
        public event IsChangedPropertyChanged IsChangedPropertyChangedEvent;
        /// <summary>
        /// Copies the event to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot cause a NullReferenceException.
        /// </summary>
        protected void OnIsChangedPropertyChangedEvent(bool NewValue)
        {
            IsChangedPropertyChanged temp = IsChangedPropertyChangedEvent;
            if (temp != null)
            {
                temp(NewValue);
            }
        }
        #endregion

        #region KMatrixHandler Members

        /// <summary>
        /// Path of the project file. Its directory, taken with Path.GetDirectoryName, is the base
        /// the path helper uses when converting between relative and absolute K-Matrix paths.
        /// </summary>
        public string ProjectPath { get; set; }

        /// <summary>
        /// Receives the path returned by the GetKMatrixFileName callback. If it is null after the
        /// callback, the load fails with ArgumentException; otherwise that file is imported.
        /// </summary>
        public string KMatrixFileName { get; set; }

        /// <summary>
        /// Gets a value indicating whether the KMatrixFile path was changed in loading.
        /// </summary>        
        public bool KMatrixFilePathWasChangedInLoading { get; private set; }

        public bool KMatrixFileImported
        {
            get
            {
                return m_KMatrixFileImported;
            }
            internal set
            {
                //check ref. There are situations, esp. in loading a project,
                // where an event ChangedEvent or an delegate is raised twice.
                if (m_KMatrixFileImported != value)
                {
                    m_KMatrixFileImported = value;
                    OnKMatrixFileImportedChanged();
                }
            }
        }

        /// <summary>
        /// Write-only. The stored callback is used only when a saved K-Matrix file is missing
        /// during project load.
        /// </summary>
        public GetKMatrixFileName GetKMatrixFileName
        {
            set { this.m_GetKMatrixFileName = value; }
        }

        /// <summary>
        /// Gets an ECU Network import file name.
        /// </summary>
        public string ImportedKMatrixFilePathName
        {
            get
            {
                // Reads ECUNetworkFileName from the first top node of the K-Matrix root and
                // returns an empty string when the root has no top nodes.
                var topNodes = FlexRayConfigurationManager.GetKMatrixData().Entities.Root.TopNodes.ToList();
                var fileCfgAccessor = FlexRayConfigurationManager.GetKMatrixData().Entities.Root.Data.ECUNetworkFileName;
                if (topNodes != null && topNodes.Any())
                {
                    return fileCfgAccessor.GetValue(topNodes.First());
                }
                else
                    return string.Empty;
            }
        }

        public bool SaveRelativeKMatrixFilePath
        {
            get { return this.saveKMatrixFilePathRelative; }
            set
            {
                // Only a real change marks the component as changed; assigning the current value
                // does nothing.
                if (this.saveKMatrixFilePathRelative != value)
                {
                    this.saveKMatrixFilePathRelative = value;
                    IsChanged = true;
                }
            }
        }
        #endregion

        #region Extentions of IChangableConfigComponent interface
        public bool IsChanged
        {
            get
            {
                return this.m_IsChanged;
            }

            set
            {
                // Raises IsChangedPropertyChangedEvent only on an actual transition, so the
                // repeated true assignments during one import notify listeners once.
                if (this.m_IsChanged != value)
                {
                    this.m_IsChanged = value;
                    OnIsChangedPropertyChangedEvent(this.m_IsChanged);
                }
            }
        }
        #endregion

        /// <summary>
        /// Raises the KMatrixFileImportedChangedEvent event.
        /// </summary>
        internal void OnKMatrixFileImportedChanged()
        {
            // The event argument names the property FIBEXImported, not KMatrixFileImported, so
            // listeners that filter on the property name must compare against that string.
            var temp = KMatrixFileImportedChangedEvent;
            if (temp != null)
                temp(this, new PropertyChangedEventArgs("FIBEXImported"));
        }

        #region IDataStructure Members

        public void ClearDataStructure()
        {
            // Re-points the reader at the manager's current K-Matrix data before clearing it.
            // Switching SaveRelativeKMatrixFilePath from true to false below also sets IsChanged.
            // Setting KMatrixFileImported to false raises its event only if it was true.
            KMatrixFileImporter.SetDataStructureReference(FlexRayConfigurationManager.GetKMatrixData());
            KMatrixFileImporter.ClearDataStructure();
                       
            KMatrixFilePathWasChangedInLoading = false;
            SaveRelativeKMatrixFilePath = false;
            
            KMatrixFileImported = false;
        }

        #endregion

        #region IPersistable Members

        public object DataObject
        {
            get
            {
                IDictionary<string, object> dataObject = new Dictionary<string, object>();
                // Version 3 is what the setter checks before clearing the existing K-Matrix data
                // ahead of a re-import.
                dataObject.Add("Version", 3);
                var ProjectSettingsCfg = this.FlexRayConfigurationManager.GetBusCfgData().Entities.ProjectSettings.TopNodes.FirstOrDefault();
                // Whether the path is stored relative depends on the bus configuration's
                // SaveRelativeCommunicationClusterPath project setting, not on
                // SaveRelativeKMatrixFilePath. A null setting stores the absolute path.
                bool? IsFIBEXRelative = this.FlexRayConfigurationManager.GetBusCfgData().Entities.ProjectSettings.Data.SaveRelativeCommunicationClusterPath.GetValue(ProjectSettingsCfg);
                
                if (IsFIBEXRelative != null)
                {
                    if ((bool)IsFIBEXRelative)
                    {
                        bool RelativePathIsPossible;
                        // TransformPath with true turns the absolute imported path into one
                        // relative to the project directory; project load calls it with false to
                        // convert back.
                        string RelativeKMatrixFileFullPath = this.FlexRayConfigurationManager.GetPathHelper().TransformPath(ImportedKMatrixFilePathName, Path.GetDirectoryName(ProjectPath), true, out RelativePathIsPossible);
                        dataObject.Add("FIBEXFilePath", RelativeKMatrixFileFullPath);
                    }
                    else
                    {
                        dataObject.Add("FIBEXFilePath", ImportedKMatrixFilePathName);
                    }
                }
                else
                {
                    dataObject.Add("FIBEXFilePath", ImportedKMatrixFilePathName);
                }
                return dataObject;
            }
            set
            {
                // For a whole IKMatrixData object, the file name is read from its first top node
                // before Clear wipes it, then the file is imported again and SynchronizeIds runs
                // on that object. First throws InvalidOperationException if there are no top
                // nodes.
                if (value is IKMatrixData)
                {
                    var sourceBusData = value as IKMatrixData;
                    var topNode = sourceBusData.Entities.Root.TopNodes.First();
                    string filePath = sourceBusData.Entities.Root.Data.ECUNetworkFileName.GetValue(topNode);
                    sourceBusData.Clear();
                    ImportKMarixFileInProjectLoadProcess(filePath);
                    sourceBusData.SynchronizeIds();
                    return;
                }
                var receivedData = value as IDictionary<string, object>;
                // The path is extracted before the version check, so an object that is neither an
                // ECUNetworkFileInfo nor a dictionary with a FIBEXFilePath entry throws
                // ArgumentException here.
                var pathToImportFile = GetPathNameFromDataObject(value);
                // ToString lets both the int 3 written by the getter and a string "3" match.
                // Version 3 clears the K-Matrix data first and synchronizes ids after the import;
                // any other version imports without clearing.
                if (receivedData != null && receivedData["Version"].ToString().Equals("3"))
                {
                    var bcmData = this.FlexRayConfigurationManager.GetKMatrixData();
                    bcmData.Clear();
                    ImportKMarixFileInProjectLoadProcess(pathToImportFile);
                    bcmData.SynchronizeIds();
                }
                else
                {
                    ImportKMarixFileInProjectLoadProcess(pathToImportFile);
                }
            }
        }
        #endregion

        #region Import K-Matrix File

        /// <summary>
        /// Loads the persisted file while a project opens. A file that imports leaves IsChanged
        /// false. A missing file replaced through the callback leaves
        /// KMatrixFilePathWasChangedInLoading and IsChanged true, so the new path gets saved. A
        /// failed import or an unresolved missing file throws ArgumentException.
        /// </summary>
        public void ImportKMarixFileInProjectLoadProcess(string pathName)
        {
            if (!Path.IsPathRooted(pathName))
            {
                bool workiHasBeenPerformed;
                 ////It could be a relative path, then path name needs to be transformed into abs path.
                 ////This way is the only way because relative path is saved without name of project, so path must be completed through opnet project path
                pathName = this.FlexRayConfigurationManager.GetPathHelper().TransformPath(pathName, Path.GetDirectoryName(ProjectPath), false, out workiHasBeenPerformed);
                 ////After path has been transformed, it is necessary to save as FileRelative path again, because it is a normal case if project is moved
                SaveRelativeKMatrixFilePath = true;
            }
            else
            {
                SaveRelativeKMatrixFilePath = false;
            }

            // Rejects a null path, whether it was passed in or produced by the transformation
            // above.
            if (pathName == null)
            {
                throw new ArgumentException();
            }
            if (File.Exists(pathName))
            {
                if (!ImportKMatrixFile(pathName))
                {
                    throw new ArgumentException();
                }
                // Reset after the import because both ImportKMatrixFile and the
                // SaveRelativeKMatrixFilePath assignment above set IsChanged to true; this way a
                // project that loads its file as saved is not reported as modified.
                KMatrixFilePathWasChangedInLoading = false;
                IsChanged = false;
            }
            else
            {
                // Reports the missing file with its path before a replacement is requested.
                SendMessage(MessageIDList.Error_FileNotFound, MessagePriority.Error, this, pathName);
                                
                // The file couldn't be imported and user selected a new file.
                // The imported file isn't entered in the old location.
                // The path was changed, now it needs to be saved in the new context.
                if (KMatrixFileImporterProjectErrorHandling())
                {
                    KMatrixFilePathWasChangedInLoading = true;
                    IsChanged = true;
                }
                else
                {
                    throw new ArgumentException();
                }
            }
        }

        private bool KMatrixFileDataIsInDataManager
        {
            get
            {
                return !String.IsNullOrEmpty(this.ImportedKMatrixFilePathName);
            }
        }

        /// <summary>
        /// Reads the K-Matrix path from a persisted object: either an ECUNetworkFileInfo, read
        /// through reflection of its ECUNetworkFileName property, or a string-keyed dictionary with
        /// a FIBEXFilePath entry. A missing property gives an empty string and a non-string value
        /// gives null. Any other shape, or a missing key, throws ArgumentException, and reflection
        /// failures are rethrown as ArgumentException wrapping the original.
        /// </summary>
        private string GetPathNameFromDataObject(object dataObject)
        {
            string pathName = null;

            // Matches on the simple type name only, so any type called ECUNetworkFileInfo, in any
            // namespace, takes this branch.
            if (dataObject.GetType().Name.Equals("ECUNetworkFileInfo"))
            {
                try
                {
                    PropertyInfo ecuNetworkPropertyInfo = dataObject.GetType().GetProperty("ECUNetworkFileName");
                    if (ecuNetworkPropertyInfo != null)
                    {
                        pathName = ecuNetworkPropertyInfo.GetValue(dataObject, null) as String;
                    }
                    else
                    {
                        pathName = "";
                    }
                }
                catch (Exception Exc)
                {
                    throw (new System.ArgumentException(Exc.Message, Exc));
                }
            }
            else
            {
                IDictionary<string, object> data = dataObject as IDictionary<string, object>;
                if (data == null)
                {
                    throw (new System.ArgumentException());
                }

                object path;

                if (data.TryGetValue("FIBEXFilePath", out path))
                {
                    pathName = path as string;
                }
                else
                {
                    throw (new System.ArgumentException());
                }
            }
            return pathName;
        }

        private bool KMatrixFileImporterProjectErrorHandling()
        {
            // Runs the callback on a new single-threaded-apartment thread and blocks with Join
            // until it returns, so the callback gets an STA thread whatever the caller's apartment
            // is. Its result lands in KMatrixFileName.
            var queueThread = new Thread(() =>
            {
                if (m_GetKMatrixFileName != null)
                {
                    this.KMatrixFileName = m_GetKMatrixFileName();
                }
            });

            queueThread.SetApartmentState(ApartmentState.STA);
            queueThread.Start();

            queueThread.Join();

            if (this.KMatrixFileName == null)
            {
                return false;
            }
            else
            {
                return ImportKMatrixFile(this.KMatrixFileName);
            }
        }

        /// <summary>
        /// Import with optional hardware check. Schema validation follows the manager's
        /// SchemaValidation setting. If a hardware helper is given and finds no compatible
        /// hardware, the whole configuration is cleared, a message is sent, and false is returned
        /// without setting KMatrixFileImported. Any exception is swallowed and reported as false.
        /// </summary>
        public bool ImportKMatrixFile(string fileName, IHardwareConfigurationHelper hardwareWrapper)
        {
            try
            {
                KMatrixFileImporter.SetDataStructureReference(FlexRayConfigurationManager.GetKMatrixData());
                KMatrixFileImporter.KMatrixFileValidationEnable = this.FlexRayConfigurationManager.SchemaValidation;
                KMatrixFileImporter.ImportECUNetwork(fileName, false);

                FlexRayConfigurationManager.RefreshAfterECUNetworkRead();
                FlexRayConfigurationManager.GetdSPACENodeConfigurationSupporter().DeduceCodedMinMaxValues();

                if (hardwareWrapper != null)
                {
                    if (!hardwareWrapper.SearchAndSetFirstCompatibleHardware()) // message id: 309 is written to the message window
                    {
                        ((IProjectComponent)FlexRayConfigurationManager).ClearDataStructure();
                        SendMessage(MessageIDList.Error_K_Matrix_zu_fib_File_Validation_Error, MessagePriority.User_Information
                            , this, fileName);

                        return false;
                    }                    
                }                
                KMatrixFileImported = true;
                IsChanged = true;
                // After a successful import, validation is switched off, so the next import runs
                // without it unless SchemaValidation is set again.
                this.FlexRayConfigurationManager.SchemaValidation = false;

                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Import used during project load and for a replacement file. Validation is always off.
        /// Unlike the public overload, it neither sets KMatrixFileImported nor calls
        /// RefreshAfterECUNetworkRead; it refreshes global properties through the supporter cast to
        /// torneTecNodeConfigurationSupporter. If that cast or any import step throws, it returns
        /// false.
        /// </summary>
        private bool ImportKMatrixFile(string fileName)
        {
            try
            {
                KMatrixFileImporter.SetDataStructureReference(FlexRayConfigurationManager.GetKMatrixData());
                KMatrixFileImporter.KMatrixFileValidationEnable = false;
                KMatrixFileImporter.ImportECUNetwork(fileName, false);

                this.FlexRayConfigurationManager.GetdSPACENodeConfigurationSupporter().DeduceCodedMinMaxValues();
                ((torneTecNodeConfigurationSupporter)(this.FlexRayConfigurationManager.GetdSPACENodeConfigurationSupporter())).RefreshGlobalProperties();
                IsChanged = true;

                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Gets informations of a given K-Matrix file.
        /// </summary>
        /// <param name="fileName"> Specifies the path and name of the K-Matrix file.</param>
        /// <returns>The K-Matrix file information.</returns>
        public IKMatrixFileInformation GetFileInfo(string fileName)
        {
            // A missing file gives null. The result object is created inside the try before any
            // reading, so an exception partway through returns an object holding only the fields
            // set so far, not null.
            if (!File.Exists(fileName))
            {
                return null;
            }

            KMatrixFileInformation kMatrixFileInfo = null;

            try
            {
                kMatrixFileInfo = new KMatrixFileInformation();

                IECUNetworkFileInfo ecuNetworkFileInfo = KMatrixFileImporter.GetFileInfo(fileName);

                kMatrixFileInfo.FileFormat = ecuNetworkFileInfo.FileFormat;

                kMatrixFileInfo.FileModificationTime = ecuNetworkFileInfo.FileModificationTime;
                kMatrixFileInfo.FileName = ecuNetworkFileInfo.FileName;

                // Maps the importer's enum onto this component's enum with the same member names;
                // any other value leaves FileSupportInfo at its default.
                switch (ecuNetworkFileInfo.FileSupportInfo)
                {
                    case torneTec.FlexRayMM.KMatrixImporter.Interfaces.EKMatrixFileSupportInfo.Supported:
                        kMatrixFileInfo.FileSupportInfo = torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces.EKMatrixFileSupportInfo.Supported;
                        break;

                    case torneTec.FlexRayMM.KMatrixImporter.Interfaces.EKMatrixFileSupportInfo.Newer:
                        kMatrixFileInfo.FileSupportInfo = torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces.EKMatrixFileSupportInfo.Newer;
                        break;

                    case torneTec.FlexRayMM.KMatrixImporter.Interfaces.EKMatrixFileSupportInfo.Older:
                        kMatrixFileInfo.FileSupportInfo = torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces.EKMatrixFileSupportInfo.Older;
                        break;
                }

                kMatrixFileInfo.FileVersion = ecuNetworkFileInfo.FileVersion;

                kMatrixFileInfo.SchemaValidationSupportInfo = ecuNetworkFileInfo.SchemaValidationSupported;
            }
            catch (Exception)
            {
            }

            return kMatrixFileInfo;
        }
        #endregion

        /// <summary>
        /// Find best matching type for types from older K-Matrix configs.
        /// </summary>
        /// <param name="assemblyName">Current assembly name.</param>
        /// <param name="typeName">Current type name.</param>
        /// <returns>Best match type.</returns>
        public Type GetDeserializationType(AssemblyName assemblyName, string typeName)
        {
            Type backwardCompatibleType = null; 

            if ((string.Compare("torneTec.FlexRayMM.DataManager", assemblyName.Name) == 0) ||
                (string.Compare("torneTec.FlexRayMM.KMatrixImporter", assemblyName.Name) == 0))
            {
                switch (typeName)
                {
                    case "torneTec.FlexRayMM.DataManager.ECUNetworkReader.ECUNetworkFileInfo":
                    case "torneTec.FlexRayMM.KMatrixImporter.ECUNetworkFileInfo":
                        break;
                }
            }

            return backwardCompatibleType;
        }
    }
}
