// Stand-in for the sign-in service (LoginGui); not the real thing. It signs nobody in:
// Login only reports offline mode, CurrentUserDetails stays null and ChangePassword does nothing.
using System;
using LoginGui.DataStructures;

namespace LoginGui
{
    public class GuiUserInfo
    {
        public string Name { get; set; }
        public string Email { get; set; }
    }

    public class GuiLoginManager
    {
        private static readonly GuiLoginManager s_instance = new GuiLoginManager();

        public static GuiLoginManager Instance
        {
            get { return s_instance; }
        }

        // Never raised: this stand-in signs nobody in.
#pragma warning disable 67
        public event Action LoggedIn;
#pragma warning restore 67
        public event Action LoggedOut;
        public event Action OnlineModeEnabled;
        public event Action OfflineModeEnabled;

        /// <summary>Always null: nobody is signed in.</summary>
        public GuiUserInfo CurrentUserDetails
        {
            get { return null; }
        }

        /// <summary>No sign-in service is reachable, so the caller is told to work offline.</summary>
        public void Login(ApplicationInfo application)
        {
            OfflineModeEnabled?.Invoke();
        }

        public void Logout()
        {
            LoggedOut?.Invoke();
        }

        public void ChangePassword()
        {
        }

        public void GoOnline()
        {
            OnlineModeEnabled?.Invoke();
        }
    }
}

namespace LoginGui.DataStructures
{
    public class ApplicationInfo
    {
        public ApplicationInfo(string name, Version version)
        {
            Name = name;
            Version = version;
        }

        public string Name { get; private set; }
        public Version Version { get; private set; }
    }
}
