using System;
using System.Linq;

namespace DirectXVersion
{
    public class DirectXVersion
    {

        public string DoWork()
        {
            // read version from registry: HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\DirectX
            string output = "";

            using (Microsoft.Win32.RegistryKey localKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\DirectX"))
            {
                // A missing key, a missing "Version" value or a non-string value yields null, so
                // callers can receive null instead of the empty string.
                output = localKey?.GetValue("Version") as string;
            }

            return output;
        }

    }
}
