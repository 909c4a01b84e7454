using System;
using System.Windows.Forms;

namespace SharpSetup.Base
{
    public enum MessageType
    {
        YesNoCancel = MessageBoxButtons.YesNoCancel
    }

    public enum MessageIcon
    {
        Question = MessageBoxIcon.Question
    }

    public enum MessageResult
    {
        Yes = DialogResult.Yes,
        No = DialogResult.No,
        Cancel = DialogResult.Cancel
    }

    /// <summary>
    /// What the running setup offers its parts: cancelling, asking for a restart and asking the
    /// user.
    /// </summary>
    public static class Installer
    {
        public static event EventHandler<EventArgs> Cancel;

        /// <summary>
        /// Set once a part asked for a restart; the host reads it when it finishes.
        /// </summary>
        public static bool RebootRequired
        {
            get;
            set;
        }

        /// <summary>
        /// Asks every running part to stop, as the host's cancel button does.
        /// </summary>
        public static void CancelInstallation(object sender)
        {
            EventHandler<EventArgs> handler = Cancel;
            if (handler != null)
                handler(sender, EventArgs.Empty);
        }

        public static void Reboot(object sender)
        {
            RebootRequired = true;
        }

        public static MessageResult ShowMessage(object sender, string text, string caption, MessageType type, MessageIcon icon)
        {
            return (MessageResult)MessageBox.Show(text, caption, (MessageBoxButtons)type, (MessageBoxIcon)icon);
        }
    }
}
