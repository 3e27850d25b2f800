/*
 * Output-pane action kinds, plus a callback taking an action, a pane name and arguments.
 */
namespace Devart.Shell {
	public enum OutputAction {
		Clear, OutputError, OutputText,
		SetActivePane, StartGroup, EndGroup
	}

	public delegate void OutputActionDelegate(OutputAction action, string paneName, object[] args);
}
