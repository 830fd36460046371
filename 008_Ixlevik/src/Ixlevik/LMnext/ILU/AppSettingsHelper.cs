/*
 * Reads and writes keys in the executable's appSettings section and swallows every exception. A
 * failed read yields null, and WriteAppSetting returns 1 on failure and 0 on success.
 */
using System.Configuration;

namespace Ixlevik.LMnext.ILU
{
    public class AppSettingsHelper
    {
        public static void ReadAppSetting(string key, out string value)
        {
            value = null;
            try
            {
                value = ConfigurationManager.AppSettings[key];                
            }
            catch
            {
                value = null;
            }
        }

        public static int WriteAppSetting(string key, string value)
        {
            int retVal = 0;
            try
            {
                //http://msdn.microsoft.com/en-us/library/system.configuration.configurationmanager.appsettings.aspx

                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                KeyValueConfigurationCollection settings = config.AppSettings.Settings;

                // A missing key is added and an existing key is overwritten, so writing the same
                // key twice leaves one entry holding the last value.
                if (null == settings[key])
                {
                    settings.Add(key, value);
                }
                else
                {
                    settings[key].Value = value;
                }
                config.Save(ConfigurationSaveMode.Modified);
                // Refreshing the section makes later ReadAppSetting calls see the saved value
                // rather than the previously loaded one.
                ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
            }
            catch
            {
                retVal = 1;
            }

            return retVal;
        }
    }
}
