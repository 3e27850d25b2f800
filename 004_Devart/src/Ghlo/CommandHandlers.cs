/*
 * Command handlers for table and field controllers in a query-builder diagram. Each handler
 * declares the command or action types it answers, then does one of three things: executes the
 * command directly, builds an Operation for it, or shows and erases a visual response. The table
 * handlers act through SimpleTableController to expand, resize, follow the focusing shape, and
 * turn keystrokes into expand, collapse, focus and edit actions. The field handlers narrow child
 * additions to field models, mark the pre-selected and pre-focused states, and turn a
 * SelectFieldCommand into an operation built from the controller's model and the chosen field.
 */
using Devart.Diagram;
using Devart.SytaTor;
using Devart.SytaTor.QueryBuilder;

namespace Ghlo
{
    internal class FieldAddChildCommandHandler : AddChildCommandHandler
    {
        public FieldAddChildCommandHandler(Controller controller, ControllerService controllerService)
            : base(controller, controllerService)
        {
        }

        public override bool IsCommandSupported(Command command)
        {
            // The cast sits after &&, so it runs only for commands the base handler already
            // accepts; a child that is not an IFieldModel leaves the command unsupported here.
            return base.IsCommandSupported(command) && ((AddChildCommand)command).Child is IFieldModel;
        }
    }

    internal class BestFitCommandHandler : CommandHandler
    {
        public BestFitCommandHandler(Controller controller, ControllerService controllerService)
            : base(controller, controllerService)
        {
        }

        public override System.Type[] SupportedCommands()
        {
            return new System.Type[]
			{
				typeof (BestFitCommand)
			};
        }

        public override System.Type[] SupportedActions()
        {
            return new System.Type[]
			{
				typeof (BestFitAction)
			};
        }

        public override bool Execute(Command command)
        {
            // When the controller is not a SimpleTableController, nothing is executed and the
            // method returns false.
            SimpleTableController tableController = base.Controller as SimpleTableController;
            bool result = false;
            if (tableController != null)
            {
                // The |= operator does not short-circuit, so both steps run, and the result is
                // true when either one reports true. GetAdjustedSize is evaluated only after
                // CollapseCommand(false) has been executed.
                result |= base.Controller.Execute(new CollapseCommand(false));
                result |= tableController.Execute(new ResizeCommand(tableController, tableController.GetAdjustedSize(false)));
            }
            return result;
        }
    }

    internal class FieldSelectCommandHandler : CommandHandler
    {
        public FieldSelectCommandHandler(Controller controller, ControllerService controllerService)
            : base(controller, controllerService)
        {
        }

        public override void DisplayResponse(Command command)
        {
            // PreSelected is set for every select command, and PreFocused is added only for the
            // primary selection; Refresh then redraws the controller with those states.
            base.Controller.SetState(ControllerState.PreSelected, true);
            if (((SelectCommand)command).Primary)
            {
                base.Controller.SetState(ControllerState.PreFocused, true);
            }
            base.Controller.Refresh(true);
        }

        /// <summary>
        /// Clears the pre-selected and pre-focus states that DisplayResponse set.
        /// </summary>
        public override void EraseResponse(Command command)
        {
            base.Controller.SetState(ControllerState.PreSelected, false);
            base.Controller.SetState(ControllerState.PreFocused, false);
            base.Controller.Refresh(true);
        }

        public override System.Type[] SupportedCommands()
        {
            return new System.Type[]
			{
				typeof (SelectCommand)
			};
        }
    }

    internal class TableFocusCommandHandler : FocusCommandHandler
    {
        public TableFocusCommandHandler(Controller controller, ControllerService controllerService)
            : base(controller, controllerService)
        {
        }

        protected override IShape CreateDefaultResponse()
        {
            return base.CreateDefaultResponse();
        }

        protected override void ValidateResponse(Command command)
        {
            // The controller is cast without a check, so this handler must be attached to a
            // SimpleTableController. With no focusing shape, the response keeps its previous
            // location and size; otherwise it copies the shape's world location and its size.
            IShape focusingShape = ((SimpleTableController)base.Controller).GetFocusingShape();
            if (focusingShape != null)
            {
                base.ResponseShape.Location = focusingShape.GetWorldLocation();
                base.ResponseShape.Size = focusingShape.Size;
            }
        }
    }

    internal class TableKeyboardCommandHandler : CommandHandler
    {
        public TableKeyboardCommandHandler(Controller controller, ControllerService controllerService)
            : base(controller, controllerService)
        {
        }

        public override bool Execute(Command command)
        {
            // Both key command types return true once forwarded, whether or not the inner handler
            // marked the key as handled; any other command returns false.
            KeyDownCommand keyDownCommand = command as KeyDownCommand;
            if (keyDownCommand != null)
            {
                DownKeyEventHandler(keyDownCommand.EventArgs);
                return true;
            }
            KeyPressCommand keyPressCommand = command as KeyPressCommand;
            if (keyPressCommand != null)
            {
                KeyPressEventHandler(keyPressCommand.EventArgs);
                return true;
            }
            return false;
        }

        public override System.Type[] SupportedCommands()
        {
            return new System.Type[]
			{
				typeof (KeyDownCommand),
				typeof (KeyPressCommand)
			};
        }

        private void DownKeyEventHandler(System.Windows.Forms.KeyEventArgs args)
        {
            // Keys are processed only when this controller is not focused, or for Alt+Left,
            // Alt+Right, Return or F2. A focused table therefore reacts to F2, and to Left or
            // Right only with Alt, while Tab, Down, Up, End and Shift+Period act only while it is
            // unfocused.
            if (!base.Controller.IsFocused || (args.Alt && (args.KeyCode == System.Windows.Forms.Keys.Left || args.KeyCode == System.Windows.Forms.Keys.Right)) || args.KeyCode == System.Windows.Forms.Keys.Return || args.KeyCode == System.Windows.Forms.Keys.F2)
            {
                switch (args.KeyCode)
                {
                    // Tab makes this table the focused controller and forwards the same key args
                    // to that controller's keyboard handler, between BeginUpdate and EndUpdate on
                    // the selection service.
                    case System.Windows.Forms.Keys.Tab:
                        SelectionService selectionService = ControllerService.SelectionService;
                        selectionService.BeginUpdate();
                        selectionService.FocusedController = Controller;
                        ControllerHelper.GetKeyboardHandler(selectionService.FocusedController, ControllerService).OnKeyDown(args);
                        args.Handled = true;
                        selectionService.EndUpdate();
                        break;
                    case System.Windows.Forms.Keys.F2:
                        {
                            base.ControllerService.InteractionService.ActionService.ExecuteAction<EditAction>(base.Controller);
                            args.Handled = true;
                            break;
                        }
                    case System.Windows.Forms.Keys.Right:
                    case System.Windows.Forms.Keys.Down:
                    case System.Windows.Forms.Keys.OemPeriod:
                        // Right and Down expand a collapsed table, and the period key counts only
                        // with Shift: Shift+'.' expands, while a plain '.' does nothing. Only
                        // Right is marked handled, so Handled stays unset for Down and Shift+'.'.
                        if ((args.KeyCode != System.Windows.Forms.Keys.OemPeriod || args.Shift) && ((ICollapsableModel)base.Controller.Model).IsCollapsed)
                        {
                            base.ControllerService.InteractionService.ActionService.ExecuteAction<ExpandAction>(base.Controller);
                            if (args.KeyCode == System.Windows.Forms.Keys.Right)
                            {
                                args.Handled = true;
                            }
                        }
                        break;
                    case System.Windows.Forms.Keys.End:
                    case System.Windows.Forms.Keys.Up:
                        // On a collapsed table, End and Up are marked handled without any action
                        // being run.
                        if (((ICollapsableModel)base.Controller.Model).IsCollapsed)
                        {
                            args.Handled = true;
                        }
                        break;
                    case System.Windows.Forms.Keys.Left:
                        // Left collapses an expanded table and marks the key handled; on a table
                        // that is already collapsed, the key stays unhandled.
                        if (!((ICollapsableModel)base.Controller.Model).IsCollapsed)
                        {
                            base.ControllerService.InteractionService.ActionService.ExecuteAction<CollapseAction>(base.Controller);
                            args.Handled = true;
                        }
                        break;
                }
            }
        }

        private void KeyPressEventHandler(System.Windows.Forms.KeyPressEventArgs args)
        {
            if (!args.Handled)
            {
                char keyChar = args.KeyChar;
                // A printable character that is not in IgnoredChars is passed as a string to
                // EditAction.Execute. For example, 'a' or '7' runs the edit action with "a" or
                // "7", while '+', ',' or a space does nothing here, and control characters fail
                // every category test.
                if (System.Array.IndexOf(IgnoredChars, keyChar) < 0 && (char.IsLetterOrDigit(keyChar) || char.IsNumber(keyChar) || char.IsPunctuation(keyChar) || char.IsSeparator(keyChar) || char.IsSymbol(keyChar)))
                {
                    base.ControllerService.InteractionService.ActionService.GetAction<EditAction>().Execute(base.Controller, keyChar.ToString());
                    args.Handled = true;
                }
            }
        }

        /// <summary>
        /// Characters that never start an edit from a key press, although most of them pass the
        /// punctuation, symbol or separator tests in KeyPressEventHandler.
        /// </summary>
        private static char[] IgnoredChars = new char[]
		{
			'<',
			'>',
			',',
			'.',
			'-',
			'+',
			'\r',
			' '
		};
    }

    internal class SelectFieldCommandHandler : CommandHandler
    {
        public SelectFieldCommandHandler(Controller controller, ControllerService controllerService)
            : base(controller, controllerService)
        {
        }

        public override System.Type[] SupportedCommands()
        {
            return new System.Type[]
			{
				typeof (SelectFieldCommand)
			};
        }

        protected override Operation CreateOperation(Command command)
        {
            SelectFieldCommand selectCommand = command as SelectFieldCommand;
            // The operation pairs the controller's model with the field model carried by the
            // SelectFieldCommand.
            return new dBPE(base.Controller.Model, selectCommand.GetFieldModel());
        }
    }
}
