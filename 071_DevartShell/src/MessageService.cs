/*
 * Shows the shell's information, warning and error messages, yes/no questions and custom
 * multi-button messages, all through one private routine. The public overloads format text with
 * the current culture and supply the application-name caption. For the standard kinds they show
 * nothing when the IDE type is VSEmbedded, and questions then answer false. ShowMessageBox turns a
 * standard MessageBoxButtons set into localized button captions plus default and cancel indices,
 * shows them through CustomMessageForm, and maps the chosen index back to a DialogResult.
 * ShowMessageInternal wraps every dialog: it word-wraps the text, finds an owner window and
 * restores keyboard focus afterwards.
 */
using System;
using System.Globalization;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using System.Windows.Forms;
using Devart.Common;

namespace Devart.Shell
{
	public partial class MessageService : IMessageService
	{
		public MessageService()
		{
			// The caption is read once here, so ServiceManager.Shell must already be available
			// when the service is constructed, and later changes to the application name are not
			// picked up.
			defaultCaption = ServiceManager.Shell.ApplicationName;
		}

		#region IMessageService Members
		private string defaultCaption;

		public string DefaultCaption
		{
			get { return defaultCaption; }
		}
		
		public bool AskQuestion(IWin32Window owner, string question )
		{
			return AskQuestion( owner, question, defaultCaption );
		}

		public bool AskQuestion(IWin32Window owner, string question, string caption )
		{
			// In VSEmbedded mode no dialog appears and the question counts as declined, so callers
			// take their "no" path.
			if (ServiceManager.Shell.IdeType == IdeType.VSEmbedded)
				return false;
			else
				return ShowMessageBox(owner, question, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}

		/// <summary>
		/// Note the argument order: caption comes before format here, while the non-params overload
		/// takes question and then caption. A call with exactly two strings binds to that overload,
		/// not this one.
		/// </summary>
		public bool AskQuestion(IWin32Window owner, string caption, string format, params object[] args )
		{
			return AskQuestion(owner, string.Format(CultureInfo.CurrentCulture, format, args), caption );
		}

		public bool AskQuestionFormatted(IWin32Window owner, string format, params object[] args )
		{
			return AskQuestion(owner, defaultCaption, format, args );
		}

		public int ShowCustomMessage(IWin32Window owner, string message, string caption, string[] buttonTexts, int defaultButton, int cancelButton, MessageBoxIcon icon)
		{
			return ShowCustomMessage( owner, message, caption , string.Empty, buttonTexts, defaultButton, cancelButton, icon );
		}
		
		/// <summary>
		/// With no check box text, the checked flag is a throwaway local. The result is the
		/// zero-based index into buttonTexts as returned by CustomMessageForm.
		/// </summary>
		public int ShowCustomMessage(IWin32Window owner, string message, string caption, string helpKeyword, string[] buttonTexts, int defaultButton, int cancelButton, MessageBoxIcon icon)
		{
			bool checkBoxChecked = false;
			return ShowMessageInternal(owner, message, caption, defaultButton, cancelButton, icon, buttonTexts, helpKeyword, null, ref checkBoxChecked);
		}
		
		public int ShowCustomMessage(IWin32Window owner, string message, string caption, string helpKeyword, string[] buttonTexts, int defaultButton, int cancelButton, MessageBoxIcon icon, string checkBoxText, ref bool checkBoxChecked)
		{
			return ShowMessageInternal(owner, message, caption, defaultButton, cancelButton, icon, buttonTexts, helpKeyword, checkBoxText, ref checkBoxChecked);
		}

		public void ShowError(IWin32Window owner, Exception ex)
		{
			// Only the exception's own type is checked, so a cancellation wrapped as an inner
			// exception is still shown. Its Message is displayed under the default caption.
			if (!(ex is OperationCanceledException))
				ShowError(owner, ex.Message);
		}

		public void ShowError(IWin32Window owner, string message )
		{
			if (ServiceManager.Shell.IdeType != IdeType.VSEmbedded)
				ShowMessageBox(owner, message, defaultCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public void ShowError(IWin32Window owner, string format, params object[] args )
		{
			ShowError(owner, string.Format(CultureInfo.CurrentCulture, format, args ) );
		}

		public void ShowMessage(IWin32Window owner, string message )
		{
			ShowMessage(owner, message, defaultCaption );
		}

		public void ShowMessage(IWin32Window owner, string message, string caption )
		{
			if (ServiceManager.Shell.IdeType != IdeType.VSEmbedded)
				ShowMessageBox(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public void ShowMessage(IWin32Window owner, string caption, string format, params object[] args )
		{
			ShowMessage(owner, string.Format(CultureInfo.CurrentCulture, format, args ), caption );
		}

		public void ShowMessageFormatted(IWin32Window owner, string format, params object[] args )
		{
			ShowMessage(owner, defaultCaption, format, args );
		}

		public void ShowWarning(IWin32Window owner, string message )
		{
			if (ServiceManager.Shell.IdeType != IdeType.VSEmbedded)
				ShowMessageBox(owner, message, defaultCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public void ShowWarning(IWin32Window owner, string format, params object[] args )
		{
			ShowWarning(owner, string.Format( CultureInfo.CurrentCulture, format, args ) );
		}

		/// <summary>
		/// These caption arrays are static and are built once from GlossaryRes when the type is
		/// initialized, so every instance shares them.
		/// </summary>
		private static string[] messageBoxButtonsAbortRetryIgnore = new string[] { GlossaryRes.AbortButton, GlossaryRes.RetryButton, GlossaryRes.IgnoreButton };
		private static string[] messageBoxButtonsOK = new string[] { GlossaryRes.OkButton };
		private static string[] messageBoxButtonsOKCancel = new string[] { GlossaryRes.OkButton, GlossaryRes.CancelButton };
		private static string[] messageBoxButtonsRetryCancel = new string[] { GlossaryRes.RetryButton, GlossaryRes.CancelButton };
		private static string[] messageBoxButtonsYesNo = new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton };
		private static string[] messageBoxButtonsYesNoCancel = new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton };
		/// <summary>
		/// A non-null buttonTexts array is always passed on, so standard button sets are drawn by
		/// CustomMessageForm and never by MessageBox.Show.
		/// </summary>
		private DialogResult ShowMessageBox(IWin32Window owner, string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			string[] buttonTexts = MessageService.messageBoxButtonsOK;
			// -1 means no default or cancel button. AbortRetryIgnore keeps both at -1, and
			// YesNoCancel sets only the cancel index, so neither of these dialogs has a default
			// button.
			int defaultIndex = -1, cancelIndex = -1;

			switch (buttons)
			{
				case MessageBoxButtons.AbortRetryIgnore:
					buttonTexts = MessageService.messageBoxButtonsAbortRetryIgnore;
					break;

				case MessageBoxButtons.OK:
					buttonTexts = MessageService.messageBoxButtonsOK;
					defaultIndex = 0;
					cancelIndex = 0;
					break;

				case MessageBoxButtons.OKCancel:
					buttonTexts = MessageService.messageBoxButtonsOKCancel;
					defaultIndex = 0;
					cancelIndex = 1;
					break;

				case MessageBoxButtons.RetryCancel:
					buttonTexts = MessageService.messageBoxButtonsRetryCancel;
					defaultIndex = 0;
					cancelIndex = 1;
					break;

				case MessageBoxButtons.YesNo:
					buttonTexts = MessageService.messageBoxButtonsYesNo;
					defaultIndex = 0;
					cancelIndex = 1;
					break;

				case MessageBoxButtons.YesNoCancel:
					buttonTexts = MessageService.messageBoxButtonsYesNoCancel;
					cancelIndex = 2;
					break;

				default:
					// Only the six listed button sets are supported; any other value throws before
					// anything is shown.
					throw new NotSupportedException(buttons.ToString());
			}

			bool checkBoxChecked = false;
			int result = ShowMessageInternal(owner, message, caption, defaultIndex, cancelIndex, icon, buttonTexts, string.Empty, null, ref checkBoxChecked);

			// Maps the clicked index back by its position in the same array. For example, YesNo
			// with index 1 yields DialogResult.No, which AskQuestion turns into false.
			switch (buttons)
			{
				case MessageBoxButtons.AbortRetryIgnore:
					if (result == 0) return DialogResult.Abort;
					if (result == 1) return DialogResult.Retry;
					if (result == 2) return DialogResult.Ignore;
					break;

				case MessageBoxButtons.OK:
					// A single-button dialog reports OK whatever index comes back.
					return DialogResult.OK;

				case MessageBoxButtons.OKCancel:
					if (result == 0) return DialogResult.OK;
					if (result == 1) return DialogResult.Cancel;
					break;

				case MessageBoxButtons.RetryCancel:
					if (result == 0) return DialogResult.Retry;
					if (result == 1) return DialogResult.Cancel;
					break;

				case MessageBoxButtons.YesNo:
					if (result == 0) return DialogResult.Yes;
					if (result == 1) return DialogResult.No;
					break;

				case MessageBoxButtons.YesNoCancel:
					if (result == 0) return DialogResult.Yes;
					if (result == 1) return DialogResult.No;
					if (result == 2) return DialogResult.Cancel;
					break;
			}

			// Any index that matches no button in its set falls through to OK.
			return DialogResult.OK;
		}

		private int ShowMessageInternal(IWin32Window owner, string message, string caption, int buttons, int cancelButton, MessageBoxIcon icon, string[] buttonTexts, string helpKeyword, string checkBoxText, ref bool checkBoxChecked)
		{
			// Converts the pixel limit into characters using the average width of five capitals.
			// For example, a 400-pixel limit with "ABCDE" measuring 40 pixels gives 8 pixels per
			// character and a wrap width of 50. Both divisions are integer divisions and truncate.
			int maxWidth = CustomMessageForm.MaxMessageWidth / (CustomMessageForm.GetStringSize("ABCDE").Width / 5);
			message = MiscUtils.RebuildMessage(message, maxWidth);

			int result;
			IntPtr focusHandle;
			// The window service is optional. Without it, an ownerless dialog keeps no owner, and
			// focus goes back only to whatever window had it before.
			IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
			// With no usable owner, the focused window is recorded first. The service's dialog
			// owner is then borrowed, and its handle is used for focus restoration if nothing had
			// focus.
			if (owner == null || owner.Handle == IntPtr.Zero)
			{
				focusHandle = UnsafeNativeMethods.GetFocus();
				if (windowService != null)
				{
					owner = windowService.DialogOwner;
					if (focusHandle == IntPtr.Zero && owner != null)
						focusHandle = owner.Handle;
				}
			}
			else
				focusHandle = owner.Handle;

			bool ideModalModeEntered = false;
			// The IDE enters modal mode only on the plain MessageBox path (null buttonTexts). The
			// flag records this so the finally block leaves modal mode exactly once.
			if (windowService != null && buttonTexts == null)
			{
				windowService.EnterModalMode(IntPtr.Zero);
				ideModalModeEntered = true;
			}
			try
			{
				// Null or empty captions fall back to the application name.
				if (string.IsNullOrEmpty(caption))
					caption = defaultCaption;

				// On this path the buttons argument is read as a MessageBoxButtons value instead
				// of a default-button index, and the DialogResult is returned cast to int.
				if (buttonTexts == null)
					result = (int)MessageBox.Show(owner, message, caption, (MessageBoxButtons)buttons, icon);
				else
					result = CustomMessageForm.Show(owner, message, caption, helpKeyword, buttonTexts, buttons, cancelButton, icon, checkBoxText, ref checkBoxChecked);
			}
			finally
			{
				// This runs even if showing the dialog throws, so modal mode is always left and
				// focus returns to the handle recorded above.
				if (ideModalModeEntered)
					windowService.LeaveModalMode();				
				UnsafeNativeMethods.SetFocus(focusHandle);
			}
			return result;
		}
		#endregion
	}
}
