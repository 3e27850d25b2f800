/*
 * Sets the state of a breakpoint command from the active editor. The command is visible whenever
 * an editor exists and enabled only when the caret yields a valid breakpoint span. Its label reads
 * insert or delete depending on whether any breakpoint of the owner document matches that span.
 * Invoke is inherited from ToggleBreakpointHandler, so the label names what invoking will do.
 */
using System;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Debugger;


namespace Devart.SytaTor.Common.Commands.Handlers
{
	public sealed class InsertBreakpointHandler : ToggleBreakpointHandler
	{
		public InsertBreakpointHandler(IIocContainer container, IDebugDocument ownerDocument, Func<ICodeEditor> editorProvider)
			: base(container, ownerDocument, editorProvider)
		{
		}

		public override void Update(ICommand command, ref CommandStatus status, object instance)
		{
			var editor = GetActiveEditor();
			// With no editor, the command's Visible, Enabled and Text keep whatever values they
			// had before.
			if (editor == null)
				return;

			command.Visible = true;
			
			var span = editor.GetValidBreakpointSpan(Container, editor.CaretPosition, true);
			if (span != null)
			{
				command.Enabled = true;
				var manager = ServiceManager.GetService<IBreakpointManager>();
				command.Text = manager.GetBreakpoints(
					(IBreakpoint breakpoint, ref bool breakSearch) =>
					{
						if (breakpoint.Location.DocumentMoniker != Owner.Moniker)
							return false;

						return breakpoint.Location.RuntimeSpan.Location != span.End &&
						       span.Contains(breakpoint.Location.RuntimeSpan.Location) == 0;

					}).Count == 0
					? DebuggerSR.InsertBreakpointCmdText
					: SR.DeleteBreakpointCmdText;
			}
			else
			{
				command.Enabled = false;
			}
			
		}
	}
}
