using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

// The tests share one registry, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Collectors.Tests
{
    /// <summary>
    /// Points Mono's registry at a temporary folder before any test reads it, so each test seeds
    /// the values it needs and the machine's own registry is left alone.
    /// </summary>
    static class TestRegistry
    {
        static TestRegistry()
        {
            string root = Path.Combine(Path.GetTempPath(), "collectors-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "machine"));
            // HKCU lives under ~/.mono/registry, which Mono fixes at its first use.
            typeof(Registry).Assembly.GetType("Microsoft.Win32.KeyHandler")
                .GetField("user_store", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, Path.Combine(root, "user"));
        }

        /// <summary>Creates the key anew, empty, and returns it open for writing.</summary>
        public static RegistryKey Fresh(RegistryKey hive, string path)
        {
            hive.DeleteSubKeyTree(path, false);
            return hive.CreateSubKey(path);
        }

        public static void Delete(RegistryKey hive, string path)
        {
            hive.DeleteSubKeyTree(path, false);
        }
    }
}
