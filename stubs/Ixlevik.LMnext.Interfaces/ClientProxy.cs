// Stand-in for the licence server client (Ixlevik.LMnext.Interfaces); not the real thing.
// It stands in for a licence server that is never up: the connectivity test fails and every
// operation returns a failed OperationResult saying that the licence server is not available.
// It grants, activates or unlocks nothing.
using System.Collections.Generic;

namespace Ixlevik.LMnext.Interfaces
{
    public enum eDiagnoseOption
    {
        Connectivity,
        ProxySettings,
        UserAuth,
        CloudCentral,
        StatsServer
    }

    public class AuthSettings
    {
        public bool AuthRequired { get; set; }
    }

    public class LicenseServerSettings
    {
        /// <summary>True when the server answered.</summary>
        public bool Status { get; set; }
        public AuthSettings AuthSettings { get; set; }
    }

    public class FormattedError
    {
        public string Message { get; set; }
        public string Suggestions { get; set; }
    }

    public class OperationResult
    {
        public bool Status { get; set; }
        public string Operation { get; set; }
        public FormattedError FormattedError { get; set; }
        /// <summary>What a successful operation returns (text, or a list of LicenseInfo).</summary>
        public object Data { get; set; }
    }

    public class LoggedUserInfo
    {
        public string Name { get; set; }
        public string Email { get; set; }
    }

    public class LicenseServer
    {
        public string Host { get; set; }
        public string HostId { get; set; }
    }

    public class LicenseInfo
    {
        public string Description { get; set; }
        public string ActivationCode { get; set; }
        public int Quantity { get; set; }
        public int InUse { get; set; }
    }

    public class ClientProxy
    {
        private static readonly ClientProxy s_instance = new ClientProxy();

        public static ClientProxy Instance
        {
            get { return s_instance; }
        }

        private static OperationResult Refuse(string operation)
        {
            return new OperationResult
            {
                Status = false,
                Operation = operation,
                FormattedError = new FormattedError
                {
                    Message = "The licence server is not available.",
                    Suggestions = "Check that the licence server is installed and running, then try again."
                }
            };
        }

        /// <summary>The server never answers, so Status is false and no authentication is asked.</summary>
        public LicenseServerSettings GetUserAuthSettings(string host)
        {
            return new LicenseServerSettings { Status = false, AuthSettings = new AuthSettings { AuthRequired = false } };
        }

        public OperationResult DiagnoseServer(string host, eDiagnoseOption option)
        {
            return Refuse("Diagnose " + option);
        }

        public string GetHostId(string host)
        {
            return string.Empty;
        }

        public OperationResult SetLoggedUserInfo(string host, LoggedUserInfo user)
        {
            return Refuse("Set logged user");
        }

        public void CloseAllConnections()
        {
        }

        /// <summary>On success Data holds a List of LicenseInfo.</summary>
        public OperationResult GetLicenses(string host)
        {
            return Refuse("Load licenses");
        }

        /// <summary>On success Data holds a List of LicenseInfo.</summary>
        public OperationResult GetFloatingLicenseStatistics(string host)
        {
            return Refuse("Floating license statistics");
        }

        public OperationResult SyncLicenseServer(string host, string proxyHost, bool useProxy)
        {
            return Refuse("Synchronize licenses");
        }

        public OperationResult ActivateLicense(string host, string proxyHost, bool useProxy, string activationCode, int quantity)
        {
            return Refuse("Activate License");
        }

        /// <summary>Quantity of each LicenseInfo is the quantity to deactivate; on success Data may hold a confirmation code.</summary>
        public OperationResult DeactivateLicense(string host, string proxyHost, bool useProxy, List<LicenseInfo> licenses)
        {
            return Refuse("Deactivate License");
        }

        /// <summary>On success Data holds the request file's text.</summary>
        public OperationResult CreateOfflineRequest(string host, string hostId, string operation)
        {
            return Refuse(operation);
        }

        /// <summary>On success Data may hold a confirmation code.</summary>
        public OperationResult ImportOfflineFile(string host, string path, string operation)
        {
            return Refuse(operation);
        }

        public OperationResult MigrateOffline(string host, string migrationFile)
        {
            return Refuse("Migrate license server");
        }

        /// <summary>On success Data holds the report text.</summary>
        public OperationResult GetMigrationReport(string host)
        {
            return Refuse("Migration report");
        }
    }
}
