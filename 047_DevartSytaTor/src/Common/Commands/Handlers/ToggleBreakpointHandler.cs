/*
 * Toggles a breakpoint at the caret of the active code editor for one debug document. Invoke finds
 * the valid breakpoint span at the caret. If no breakpoint of this document matches the span, it
 * adds one over the span; otherwise it removes every match. Update only enables the command when
 * an editor exists. The container, document and editor supplier are fixed at construction and
 * exposed to subclasses.
 */
using System;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Core.Interfaces.Services.Command;
using Devart.Shell.Debugger;


namespace Devart.SytaTor.Common.Commands.Handlers
{
	public class ToggleBreakpointHandler : ICommandHandler
	{
		private readonly Func<ICodeEditor> _editorProvider;
		private readonly IDebugDocument _ownerDocument;
		private readonly IIocContainer _container;

		public ToggleBreakpointHandler(IIocContainer container, IDebugDocument ownerDocument, Func<ICodeEditor> editorProvider )
		{
			_ownerDocument = ownerDocument;
			_container = container;
			_editorProvider = editorProvider;
		}

		protected IDebugDocument Owner
		{
			get { return _ownerDocument; }
		}

		protected IIocContainer Container
		{
			get { return _container; }
		}

		public void Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			var editor = GetActiveEditor();
			if (editor == null) return;

			var span = editor.GetValidBreakpointSpan(Container, editor.CaretPosition, true);
			if (span != null)
			{
				var manager = ServiceManager.GetService<IBreakpointManager>();
				var breakpoints = manager.GetBreakpoints(
					(IBreakpoint breakpoint, ref bool breakSearch) =>
					{
						if (breakpoint.Location.DocumentMoniker != Owner.Moniker)
							return false;

						// A breakpoint matches when it has this document's moniker, its runtime
						// location is not the span's end, and span.Contains returns 0 for that
						// location.
						return breakpoint.Location.RuntimeSpan.Location != span.End && span.Contains(breakpoint.Location.RuntimeSpan.Location) == 0;

					});

				if (breakpoints.Count == 0)
				{
					manager.AddBreakpoint(new BreakpointLocation(Owner.DocumentFactoryId, Owner.Moniker, span.ToRect()));
				}
				else
				{
					manager.RemoveBreakpoints(
						(IBreakpoint breakpoint, ref bool breakSearch) =>
						{
							if (breakpoint.Location.DocumentMoniker != Owner.Moniker)
								return false;

							return breakpoint.Location.RuntimeSpan.Location != span.End &&
							       span.Contains(breakpoint.Location.RuntimeSpan.Location) == 0;

						});
				}
					
			}
		}

		public virtual void Update(ICommand command, ref CommandStatus status, object instance)
		{
			command.Enabled = GetActiveEditor() != null;
		}

		protected ICodeEditor GetActiveEditor()
		{
			// A null supplier yields null, which Invoke and Update treat as having no active
			// editor.
			return _editorProvider?.Invoke();
		}

	}
}
