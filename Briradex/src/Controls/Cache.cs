using System;
using System.Reflection;
using System.IO;
using System.Diagnostics.CodeAnalysis;

namespace Briradex.Controls
{
    /// <summary>
    /// Static class containing methods for caching of AX data in AppData
    /// </summary>
    public static class Cache
    {
        private static string _AppDataBaseFolder;

        #region LastError

        /// <summary>
        /// Gets/sets the last exception encountered by the class.
        /// </summary>
        public static Exception LastError { get; set; }

        #endregion LastError

        #region AppDataBaseFolder

        /// <summary>
        /// Gets the complete name of the folder in AppData will contain the cache files. Path will be created if it does not exist.
        /// </summary>
        public static string AppDataBaseFolder
        {
            get
            {
#if !(SILVERLIGHT)
                if (string.IsNullOrEmpty(_AppDataBaseFolder))
                {
                    string company = "Briradex";
                    string product = "Controls";
                    string version = "9.0.0.0";

                    try
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();

                        object[] _Company = assembly.GetCustomAttributes(typeof(AssemblyTrademarkAttribute), true);

                        if (_Company.Length > 0)
                            company = ((AssemblyTrademarkAttribute)_Company[0]).Trademark;

                        object[] _Product = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), true);

                        if (_Product.Length > 0)
                            product = ((AssemblyProductAttribute)_Product[0]).Product;

                        object[] _Version = assembly.GetCustomAttributes(typeof(AssemblyVersionAttribute), true);

                        if (_Version.Length > 0)
                            version = ((AssemblyVersionAttribute)_Version[0]).Version;
                    }
                    catch
                    {
                        company = "Briradex";
                        product = "Controls";
                        version = "9.0.0.0";
                    }

                    _AppDataBaseFolder = Path.Combine(
                        System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        company, product, version);
                }
#endif
                if (!Directory.Exists(_AppDataBaseFolder))
                {
                    Directory.CreateDirectory(_AppDataBaseFolder);
                }
                    
                return _AppDataBaseFolder;
            }
        }

        #endregion AppDataBaseFolder

        #region FileMethods

        /// <summary>
        /// Checks if the specified file name an be used. Creates the AppData directory if it does not exist.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Filename for AppData cache file could not be generated, so the data will not be cached. This is tested at a later stage.")]
        public static string CreateAppDataFilePath(string fileName)
        {
            try
            {
                return Path.Combine(AppDataBaseFolder, fileName);
            }
            catch (System.Exception exception)
            {
                // catch any errors.
                LastError = exception;

                return "";
            }
        }

        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool AppDataFileExists(string fileName)
        {
            return File.Exists(Path.Combine(AppDataBaseFolder, fileName));
        }

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "AppData cache file could not be deleted. This is tested at a later stage.")]
        public static bool DeleteAppDataFile(string fileName)
        {
            try
            {
                File.Delete(Path.Combine(AppDataBaseFolder, fileName));
                return true;
            }
            catch (System.Exception exception)
            {
                LastError = exception;
                return false;
            }
        }

        #endregion FileMethods
    }
}
