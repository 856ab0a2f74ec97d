// Stand-in for wyDay's AutomaticUpdater (not served here), with only the members
// AutoUpdateWindowsService uses. The update server is a host that can't be had: a check raises
// CheckingFailed saying no update server is set up here; nothing is ever downloaded or installed,
// and the service is never asked to close.
using System;

namespace wyDay.Controls
{
    public enum UpdateType { Automatic }

    public enum UpdateStepOn { Nothing, UpdateReadyToInstall }

    public class FailArgs : EventArgs
    {
        public string ErrorTitle { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class SuccessArgs : EventArgs
    {
        public string Version { get; set; }
    }

    public delegate void FailHandler(object sender, FailArgs e);
    public delegate void SuccessHandler(object sender, SuccessArgs e);

    public class AutomaticUpdaterBackend
    {
        public UpdateType UpdateType { get; set; }
        public string ServiceName { get; set; }
        public string GUID { get; set; }
        public UpdateStepOn UpdateStepOn { get; private set; }
        public bool ClosingForInstall { get { return false; } }

        public event EventHandler ReadyToBeInstalled;
        public event SuccessHandler UpdateSuccessful;
        public event FailHandler CheckingFailed;
        public event FailHandler DownloadingFailed;
        public event FailHandler ExtractingFailed;
        public event EventHandler UpdateAvailable;
        public event SuccessHandler UpToDate;
        public event FailHandler UpdateFailed;
        public event EventHandler CloseAppNow;
        public event EventHandler ClosingAborted;
        public event EventHandler Cancelled;

        public void Initialize() { UpdateStepOn = UpdateStepOn.Nothing; }

        public bool ForceCheckForUpdate()
        {
            CheckingFailed?.Invoke(this, new FailArgs { ErrorTitle = "Sem servidor de atualizações", ErrorMessage = "No update server is set up on this machine." });
            return false;
        }

        public void InstallNow() { }

        public void AppLoaded() { }
    }
}
