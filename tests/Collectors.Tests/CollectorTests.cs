/*
 * Runs each registry-backed collector against keys seeded through TestRegistry and compares the
 * report string that DoWork returns. Every test first rewrites or deletes the key it needs with
 * Fresh or Delete, so values left by an earlier test cannot leak in. Because all tests share one
 * redirected registry, they rely on the assembly-wide setting that runs them one at a time.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace Collectors.Tests
{
    public class DirectXVersionTests
    {
        /// <summary>
        /// HKLM path for this collector; both tests reset it before seeding values.
        /// </summary>
        const string Key = @"SOFTWARE\Microsoft\DirectX";

        [Fact]
        public void ReportsTheInstalledVersion()
        {
            using (RegistryKey key = TestRegistry.Fresh(Registry.LocalMachine, Key))
                key.SetValue("Version", "4.09.00.0904");

            // The string value is expected back unchanged, with no parsing or reformatting.
            Assert.Equal("4.09.00.0904", new DirectXVersion.DirectXVersion().DoWork());
        }

        [Fact]
        public void MissingKeyOrVersionOrNonStringVersionGivesNull()
        {
            // Three cases, checked in order, should each give null: the key is absent, the key
            // exists without a Version value, and Version is stored as a DWORD instead of a
            // string.
            TestRegistry.Delete(Registry.LocalMachine, Key);
            Assert.Null(new DirectXVersion.DirectXVersion().DoWork());

            // Fresh returns the key open, so disposing it at once leaves an empty key behind.
            TestRegistry.Fresh(Registry.LocalMachine, Key).Dispose();
            Assert.Null(new DirectXVersion.DirectXVersion().DoWork());

            // The key is opened with writable set to true because a key opened read-only would
            // make SetValue throw.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Key, true))
                key.SetValue("Version", 9, RegistryValueKind.DWord);
            Assert.Null(new DirectXVersion.DirectXVersion().DoWork());
        }
    }

    public class RebootRequiredTests
    {
        const string Key = @"SYSTEM\CurrentControlSet\Control\Session Manager";

        [Fact]
        public void ListsEachQueuedRenameOnItsOwnLine()
        {
            using (RegistryKey key = TestRegistry.Fresh(Registry.LocalMachine, Key))
                key.SetValue("PendingFileRenameOperations", new[] { @"\??\C:\a.tmp", @"\??\C:\a.dll" }, RegistryValueKind.MultiString);

            string nl = Environment.NewLine;
            // The expected format is a header line, a "Pending file rename:" line, then each
            // multi-string entry on its own line, with the last line also ending in a newline.
            Assert.Equal("Reboot required: yes" + nl + "Pending file rename:" + nl + @"\??\C:\a.tmp" + nl + @"\??\C:\a.dll" + nl,
                new RebootRequired.RebootRequired().DoWork());
        }

        [Fact]
        public void NothingQueuedAnswersNo()
        {
            TestRegistry.Fresh(Registry.LocalMachine, Key).Dispose();

            // With nothing queued, the answer is a single line with no trailing newline, unlike
            // the "yes" report.
            Assert.Equal("Reboot required: no", new RebootRequired.RebootRequired().DoWork());
        }
    }

    public class HwAccelerationTests
    {
        /// <summary>
        /// This collector reads from HKCU, not HKLM.
        /// </summary>
        const string Key = @"SOFTWARE\Microsoft\Avalon.Graphics";

        [Fact]
        public void DisabledWhenTheValueIsSet()
        {
            using (RegistryKey key = TestRegistry.Fresh(Registry.CurrentUser, Key))
                key.SetValue("DisableHWAcceleration", 1, RegistryValueKind.DWord);

            // DWORD 1 reports False, so the report shows the inverse of the disable flag.
            Assert.Equal("Hardware acceleration: False", new HwAccelerationCSharp.HwAcceleration().DoWork());
        }

        [Fact]
        public void EnabledWhenNeverTurnedOff()
        {
            // A missing key, a missing value and a value of 0 must all report True.
            TestRegistry.Delete(Registry.CurrentUser, Key);
            Assert.Equal("Hardware acceleration: True", new HwAccelerationCSharp.HwAcceleration().DoWork());

            TestRegistry.Fresh(Registry.CurrentUser, Key).Dispose();
            Assert.Equal("Hardware acceleration: True", new HwAccelerationCSharp.HwAcceleration().DoWork());

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Key, true))
                key.SetValue("DisableHWAcceleration", 0, RegistryValueKind.DWord);
            Assert.Equal("Hardware acceleration: True", new HwAccelerationCSharp.HwAcceleration().DoWork());
        }
    }

    public class EmptyDiskSpaceTests
    {
        /// <summary>
        /// On a 64-bit OS the test writes straight into the Wow6432Node path, which is the physical
        /// location the collector is expected to read.
        /// </summary>
        static readonly string Key = Environment.Is64BitOperatingSystem ? @"SOFTWARE\Wow6432Node\Ixlevik Communications" : @"SOFTWARE\Ixlevik Communications";

        /// <summary>
        /// Seeds the layout product\version\InstallInfo with a HomeDir string.
        /// </summary>
        static void Install(string product, string version, string homeDir)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Key + "\\" + product + "\\" + version + "\\InstallInfo"))
                key.SetValue("HomeDir", homeDir);
        }

        [Fact]
        public void ReportsEachDriveHoldingAnInstallOnce()
        {
            TestRegistry.Fresh(Registry.LocalMachine, Key).Dispose();
            // Both home directories are placed under the root of the temp path, so the two
            // installs share one drive and exactly one report line is expected.
            string root = Path.GetPathRoot(Path.GetTempPath());
            Install("IxNetwork", "9.10", Path.Combine(root, "ixnetwork"));
            Install("IxLoad", "9.10", Path.Combine(root, "ixload"));

            string report = new EmptyDiskSpace.EmptyDiskSpace().DoWork();

            // Splitting on both the platform newline and "\n" keeps the count right whichever
            // ending the collector uses, and RemoveEmptyEntries drops the trailing empty piece.
            string[] lines = report.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Single(lines);
            // The root is escaped because it contains path separators, and [.,] accepts either
            // decimal separator, since the figure is culture-formatted with one decimal digit.
            Assert.Matches(@"^Free space on " + System.Text.RegularExpressions.Regex.Escape(root) + @" \d+[.,]\d GB$", lines[0]);
        }

        [Fact]
        public void SkipsOtherProductsAndInstallsWithoutHomeDir()
        {
            TestRegistry.Fresh(Registry.LocalMachine, Key).Dispose();
            // An unrelated product and an expected install that lacks HomeDir are both skipped,
            // and the result is an empty string, not null.
            Install("Other", "1.0", Path.GetTempPath());
            Registry.LocalMachine.CreateSubKey(Key + @"\IxNetwork\9.10\InstallInfo").Dispose();

            Assert.Equal("", new EmptyDiskSpace.EmptyDiskSpace().DoWork());
        }
    }
}
