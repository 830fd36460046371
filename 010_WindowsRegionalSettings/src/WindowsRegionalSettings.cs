/*
 * Builds a multi-line text report of the current user's regional settings: date and time-zone
 * details, location, cultures, default input language, and date and time formats read from the
 * registry. DoWork appends each section to one StringBuilder in a fixed order. For the location
 * line it calls GetMachineCurrentLocation, which chains three kernel32 calls: the user's geo ID,
 * then the default locale ID, then the geo text for that ID. No state is kept between calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Globalization;
using System.Windows.Forms;
using System.Resources;
using Microsoft.Win32;

namespace WindowsRegionalSettings
{
    /// <summary>
    /// Collects the current user's regional settings as text.
    /// </summary>
    public class WindowsRegionalSettings
    {
        /// <summary>
        /// The member values are passed unchanged to GetUserGeoID.
        /// </summary>
        private enum GeoClass
        {
            Nation = 16,
            Region = 14
        };

        //kernel32.dll 
        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true, 
     CallingConvention=CallingConvention.StdCall)]
        private static extern Int32 GetUserGeoID(GeoClass geoClass);

        //kernel32.dll 
        [DllImport("kernel32.dll")]
        private static extern Int32 GetUserDefaultLCID();

        //kernel32.dll 
        [DllImport("kernel32.dll")]
        private static extern Int32 GetGeoInfo(Int32 geoid, Int32 geoType,
            StringBuilder lpGeoData, Int32 cchData, Int32 langid);

        /// <summary>
        /// Method to get active location (GeoID)
        /// </summary>
        public static string GetMachineCurrentLocation()
        {
            //Retrieve GeoID
            int geoId = GetUserGeoID(GeoClass.Nation);

            //Get LCID
            int lcid = GetUserDefaultLCID();

            //Get location
            StringBuilder sb = new StringBuilder(100);
            // The buffer's capacity of 100 characters is passed as the size limit, so the call
            // can't write past it.
            GetGeoInfo(geoId, 0x0008, sb, sb.Capacity, lcid);

            return sb.ToString().Trim();
        }
    
        public string DoWork()
        {
            StringBuilder sb = new StringBuilder();
            // The time zone and the current time are read once, so every time line below describes
            // the same instant.
            TimeZone z = TimeZone.CurrentTimeZone;
            DateTime dt = DateTime.Now;
            sb.AppendLine("Current date :" + dt.ToString());
            sb.AppendLine("Standard time name: " + z.StandardName);
            sb.AppendLine("Daylight saving time name: " + z.DaylightName);
            sb.AppendLine("Universal time: " + z.ToUniversalTime(dt));
            sb.AppendLine("UtcOffset: " + z.GetUtcOffset(dt));

            sb.AppendLine("Location: " + GetMachineCurrentLocation());
            sb.AppendLine("CurrentCulture: " + CultureInfo.CurrentCulture.Name); 
            sb.AppendLine("CurrentUICulture: " + CultureInfo.CurrentUICulture.Name);
            // The extra "\n" plus AppendLine's own newline leaves a blank line before the formats
            // section.
            sb.AppendLine(string.Format(
                "Language: {0}",
                System.Windows.Forms.InputLanguage.DefaultInputLanguage.Culture.EnglishName + "\n"
                )); 

            sb.AppendLine("Date and time formats ");
            // OpenSubKey opens the key read-only, and the using block disposes it after the five
            // reads.
            using (RegistryKey localeKey = 
                Registry.CurrentUser.OpenSubKey(@"Control Panel\International"))
            {
                // A missing value comes back as null, which string.Format prints as empty text.
                sb.AppendLine(string.Format("Short date: {0}", localeKey.GetValue("sShortDate")));
                sb.AppendLine(string.Format("Long date: {0}", localeKey.GetValue("sLongDate")));
                sb.AppendLine(string.Format("Short time: {0}", localeKey.GetValue("sShortTime")));
                sb.AppendLine(string.Format("Long time: {0}", localeKey.GetValue("sTimeFormat")));
                // The stored value is printed raw, not turned into a day name.
                sb.AppendLine(string.Format("First day of week: {0}", localeKey.GetValue("iFirstDayOfWeek")));
            }


            return sb.ToString();
        }
    }
}
