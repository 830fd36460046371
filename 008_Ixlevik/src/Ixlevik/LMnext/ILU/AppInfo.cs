/*
 * Exposes the fixed application name and the executing assembly's version string, which is read on
 * first access and cached in _appVersion.
 */
using System;
using System.Reflection;

namespace Ixlevik.LMnext.ILU
{
    public static class AppInfo
    {
        #region Private Variables
        private static string _appVersion = null;
        #endregion

        #region Constants
        private const string APP_NAME = "ILU";
        #endregion

        #region Properties
        public static string AppVersion
        {
            get 
            {
                 
                if (_appVersion == null)
                {
                    _appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }

                return _appVersion; 
            }
        }
        public static string AppName { get { return APP_NAME; } }

        #endregion


    }
}
