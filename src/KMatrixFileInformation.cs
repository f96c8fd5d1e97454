using System;

using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// Implements the IKMatrixFileInformation interface.
    /// </summary>
    internal class KMatrixFileInformation : IKMatrixFileInformation
    {
        /// <summary>
        /// Initializes a new instance of the KMatrixFileInformation class.
        /// </summary>
        public KMatrixFileInformation()
        {
        }

        /// <summary>
        /// Gets or sets the name of the K-matrix file incl. the path.
        /// </summary>
        public string FileName { get; internal set; }

        /// <summary>
        /// Gets or sets the modification timestamp of the K-matrix file.
        /// </summary>
        public DateTime FileModificationTime { get; internal set; }

        /// <summary>
        /// Gets or sets the file type of the K-matrix file.
        /// </summary>
        public string FileFormat { get; internal set; }

        /// <summary>
        /// Gets or sets the K-Matrix file version, or <c>null</c> if not available.
        /// </summary>
        public string FileVersion { get; internal set; }

        /// <summary>
        /// Gets or sets the data compatibility status of kmatrix file version
        /// and this implementation.
        /// </summary>
        public EKMatrixFileSupportInfo FileSupportInfo { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the K-matrix file format supports XML Schema validation.
        /// </summary>
        public bool SchemaValidationSupportInfo { get; internal set; }
    }
}
