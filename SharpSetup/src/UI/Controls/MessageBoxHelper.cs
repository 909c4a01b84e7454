/*
 * Shows a message box over an owner window with a chosen default button and returns the button
 * pressed.
 */
using System.Windows.Forms;

namespace SharpSetup.UI.Controls
{
	public static class MessageBoxHelper
	{
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
		}
	}
}
