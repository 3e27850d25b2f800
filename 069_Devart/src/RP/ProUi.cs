/*
 * Declares delegate signatures for callbacks: a parameterless one, a settings-error handler, two
 * identically shaped output-pane action signatures and a shell-action handler.
 */
using System;
using Devart.Shell;

namespace RP
{
	internal delegate void SimpleCallback();

	/// <summary>
	/// The handler can set the ref cancel flag to pass its choice back to the caller.
	/// </summary>
	internal delegate void UserSettingsErrorHandler(SettingsErrorEntry info, IUserSettings controller, Exception ex, ref bool cancel);

	internal delegate void PaneActionHandler(OutputPaneAction action, string paneName, object[] args);

	internal delegate void PaneActionCallback(OutputPaneAction action, string paneName, object[] args);

	internal delegate void ActionHandler(ShellActionKind action, params object[] args);
}
