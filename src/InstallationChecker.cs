using System;
using System.IO;
using System.Security;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// This class provides methods, that check, if the Blockset is installed on the system
    /// </summary>
    class InstallationChecker
    {
        /// <summary>
        /// Check, if the required smarthil mfr blockset is installed.
        /// This is checked via the dsfr_config.m file
        /// </summary>
        /// <returns>true, if installed, false, if not</returns>
        public static bool IsFlexRaySmartHilBlocksetInstalled()
        {
            // Every failure below yields false, so this method never throws and a failed check
            // reads the same as a missing blockset.
            try
            {
                //check, if the TORNETEC_ROOT path is already set, as the search depends on it. If it is not, it can not be tested
                string torneTecBinPath = Environment.GetEnvironmentVariable("TORNETEC_ROOT");
                if (torneTecBinPath != null)
                {
                    // Only the existence of this marker file under the root folder is tested, not
                    // its contents.
                    string fileString = Path.Combine(torneTecBinPath, @"MATLAB\Local\dsfr_config.m");
                    if (File.Exists(fileString))
                    {
                        //file exists.  SmartHIL blockset installed.
                        return true;
                    }
                    else
                    {
                        //file does not exist.   MFR-SmartHIL blockset not installed.
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (SecurityException)
            {
                // Raised when the process may not read the environment variable.
                return false;
            }
            catch (ArgumentException)
            {
                // Raised by Path.Combine when the variable holds characters that are invalid in a
                // path.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
