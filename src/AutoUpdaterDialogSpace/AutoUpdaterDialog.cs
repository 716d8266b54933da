/*
 * Offers an update in a modeless window. The public constructor fills in the version labels and
 * the changelog, then posts Show to the main form's thread. The update button calls StartUpdate,
 * which subscribes to an updater's change events before starting it. Those events arrive on any
 * thread and are posted back to move the progress bar or to close the dialog, and closing
 * unsubscribes. Subclasses use the protected constructor and override StartUpdate and
 * GetDownloadPercentage to follow another updater.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Norvetor.PBox.AbstractAutoUpdaterSpace;
using Norvetor.PBox.AppAutoUpdaterSpace;

namespace Norvetor.PBox.AutoUpdaterDialogSpace
{
    /// <summary>
    /// Offers a program update; shows itself, owned by the main window and on its thread, as soon
    /// as it is made.
    /// </summary>
    public partial class AutoUpdaterDialog : Form
    {
        private INotifyPropertyChanged followedUpdater;

        public AutoUpdaterDialog(string currentVersion, string latestVersion, string changelog)
            : this()
        {
            ShowVersions(currentVersion, latestVersion, changelog);
            MainForm owner = ProxyClass.GetMainForm();
            // Show runs later on the main form's thread, after the constructor returns; passing
            // the owner keeps the dialog above the main form.
            owner.BeginInvoke(new MethodInvoker(() => Show(owner)));
        }

        /// <summary>
        /// Builds only the controls: nothing is filled in or shown, so a subclass built this way
        /// does both itself.
        /// </summary>
        protected AutoUpdaterDialog()
        {
            InitializeComponent();
        }

        protected void ShowVersions(string currentVersion, string latestVersion, string changelog)
        {
            // Appends to the designer text, so "Installed version: " and "1.2" give "Installed
            // version: 1.2"; a second call would append again.
            labelCurrentVersion.Text += currentVersion;
            labelLatestVersion.Text += latestVersion;
            textBoxChangelog.Text = changelog;
        }

        protected virtual void StartUpdate()
        {
            // Subscribing before starting keeps an early change event from being missed.
            Follow(AppAutoUpdater.GetInstance());
            AppAutoUpdater.GetInstance().StartAppUpdate();
        }

        /// <summary>
        /// Shows the updater's progress until the dialog closes.
        /// </summary>
        protected void Follow(INotifyPropertyChanged updater)
        {
            followedUpdater = updater;
            updater.PropertyChanged += Updater_PropertyChanged;
        }

        protected virtual int GetDownloadPercentage()
        {
            return AppAutoUpdater.GetInstance().GetDownloadPercentage();
        }

        private void Updater_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == UpdaterChangeEventStrings.DownloadProgress)
            {
                // The bar keeps its default range of 0 to 100, so the percentage must lie within
                // it.
                BeginInvoke(new MethodInvoker(delegate { progressBarDownload.Value = GetDownloadPercentage(); }));
            }
            else if (e.PropertyName == UpdaterChangeEventStrings.InProgress)
            {
                // The download is done and the update is starting: the dialog has done its part.
                BeginInvoke(new MethodInvoker(Close));
            }
        }

        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            // Disabled so that a second click cannot subscribe and start the update again.
            buttonUpdate.Enabled = false;
            StartUpdate();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void AutoUpdaterDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Null when the update was never started.
            if (followedUpdater != null)
            {
                followedUpdater.PropertyChanged -= Updater_PropertyChanged;
            }
        }
    }
}
