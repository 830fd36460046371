/*
 * Covers two collectors that do not read from seeded registry data alone. The process collector is
 * internal, so it is loaded and invoked by reflection, and the test checks that the test process
 * itself appears in the report. The regional-settings collector takes its location from the LANG
 * environment variable and its formats from HKCU, so each test sets LANG only for the length of
 * one call.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace Collectors.Tests
{
    public class LoggedUsersProcessesTests
    {
        // The collector class is internal: the host creates it by reflection.
        static string DoWork()
        {
            Type type = Assembly.Load("LoggedUsersProcesses").GetType("LoggedUsersProcesses.LoggedUsersProcesses");
            // Passing true lets CreateInstance use a non-public constructor.
            object collector = Activator.CreateInstance(type, true);
            // DoWork takes no arguments, so it is invoked with null, and the result is cast back
            // to string.
            return (string)type.GetMethod("DoWork").Invoke(collector, null);
        }

        [Fact]
        public void ListsTheCurrentUsersOwnProcess()
        {
            string report = DoWork();

            // Report lines end in "\n" rather than Environment.NewLine, and the label is padded to
            // a fixed width. The test's own executable must appear because it runs as the current
            // user.
            Assert.Contains("File:                " + Process.GetCurrentProcess().MainModule.FileName + "\n", report);
            // The report ends with an empty line.
            Assert.EndsWith("\n\n", report);
        }
    }

    public class WindowsRegionalSettingsTests
    {
        /// <summary>
        /// LANG is restored in finally even if DoWork throws. When it was unset, saved is null, and
        /// setting null removes the variable again.
        /// </summary>
        static string DoWorkWith(string lang)
        {
            string saved = Environment.GetEnvironmentVariable("LANG");
            Environment.SetEnvironmentVariable("LANG", lang);
            try
            {
                return new WindowsRegionalSettings.WindowsRegionalSettings().DoWork();
            }
            finally
            {
                Environment.SetEnvironmentVariable("LANG", saved);
            }
        }

        [Fact]
        public void ReportsLocationAndTheUsersFormats()
        {
            // These formats are expected to be echoed verbatim under the date and time section.
            using (RegistryKey key = TestRegistry.Fresh(Registry.CurrentUser, @"Control Panel\International"))
            {
                key.SetValue("sShortDate", "dd.MM.yyyy");
                key.SetValue("sLongDate", "dddd, d. MMMM yyyy");
                key.SetValue("sShortTime", "HH:mm");
                key.SetValue("sTimeFormat", "HH:mm:ss");
                key.SetValue("iFirstDayOfWeek", "0");
            }

            string report = DoWorkWith("de_DE.UTF-8");

            string nl = Environment.NewLine;
            // The location comes from the territory part of LANG, so DE gives Germany.
            Assert.Contains(nl + "Location: Germany" + nl, report);
            // The section heading keeps a trailing space before its newline, and this section ends
            // the report.
            Assert.EndsWith("Date and time formats " + nl + "Short date: dd.MM.yyyy" + nl + "Long date: dddd, d. MMMM yyyy" + nl
                + "Short time: HH:mm" + nl + "Long time: HH:mm:ss" + nl + "First day of week: 0" + nl, report);
        }

        [Fact]
        public void UnknownTerritoryHasNoLocation()
        {
            TestRegistry.Fresh(Registry.CurrentUser, @"Control Panel\International").Dispose();

            string nl = Environment.NewLine;
            // An unknown territory still prints the Location line, with nothing after the label.
            Assert.Contains(nl + "Location: " + nl, DoWorkWith("xx_ZZ.UTF-8"));
        }
    }
}
