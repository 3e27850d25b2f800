// Stand-in for the Devart.Diagram engine's in-place editing: the edit action opens a text box over a controller's shape (its inline editor's, where it names one); Enter gives the text to the controller as a set-text command, Escape or leaving the box drops it; the editors service closes an open editor.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Diagram
{
    /// <summary>The text typed in place; a handler that refuses it sets Denied (the editor stays open).</summary>
    public class SetTextCommand : Command
    {
        public SetTextCommand(string text) { Text = text; }
        public string Text { get; }
        public bool Denied { get; set; }
    }

    /// <summary>Gives the typed text to the controller's text model (a caption, a comment).</summary>
    public class SetTextCommandHandler : ControllerCommandHandler
    {
        public SetTextCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }
        public override Type CommandType => typeof(SetTextCommand);

        public override bool Execute(Command command)
        {
            var model = Controller.Model as ITextModel;
            if (model == null)
                return false;
            model.Text = ((SetTextCommand)command).Text;
            return true;
        }
    }

    /// <summary>The text editor open on the diagram, if any.</summary>
    public class EditorsService
    {
        private TextBox editor;
        private Controller target;

        public bool IsEditing => editor != null;

        internal void Open(Controller controller, Rectangle bounds, string text, Font font)
        {
            CancelEditors();
            target = controller;
            var control = controller.ControllerService.ViewService.DrawService.DiagramControl;
            editor = new TextBox { Bounds = bounds, Text = text ?? string.Empty, BorderStyle = BorderStyle.FixedSingle };
            if (font != null)
                editor.Font = font;
            editor.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    e.Handled = e.SuppressKeyPress = true;
                    CommitEditors();
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    e.Handled = e.SuppressKeyPress = true;
                    CancelEditors();
                }
            };
            editor.LostFocus += (s, e) => CancelEditors();
            control.Controls.Add(editor);
            editor.Focus();
            editor.SelectionStart = editor.Text.Length;
        }

        /// <summary>Gives the typed text to the edited controller; the editor closes unless a handler denies the text.</summary>
        public bool CommitEditors()
        {
            if (editor == null)
                return false;
            var command = new SetTextCommand(editor.Text);
            bool done = target.Execute(command);
            if (!command.Denied)
                CancelEditors();
            return done;
        }

        /// <summary>Closes the open editor without giving its text.</summary>
        public void CancelEditors()
        {
            TextBox open = editor;
            if (open == null)
                return;
            editor = null;
            open.Parent?.Controls.Remove(open);
            open.Dispose();
            target?.ControllerService.ViewService.DrawService.DiagramControl.Focus();
        }
    }

    /// <summary>Edits a controller's text in place (F2, or a typed key as the start of the text).</summary>
    public class EditAction : Action
    {
        public EditAction(ControllerService controllerService) : base(controllerService) { }
        public override string Name => "Edit";
        public override bool Enabled => controllerService.SelectionService.FocusedController?.IsCommandTypeSupported(typeof(SetTextCommand)) ?? false;
        protected override bool InternalExecute() { return Execute(controllerService.SelectionService.FocusedController, null); }
        public override bool Execute(Controller controller) { return Execute(controller, null); }

        /// <summary>Opens the editor over the controller's inline editor (else its own shape), with the text given or the one shown.</summary>
        public bool Execute(Controller controller, string text)
        {
            if (controller == null || !controller.IsCommandTypeSupported(typeof(SetTextCommand)))
                return false;
            var editor = (controller as IInlineEditableController)?.GetInlineEditorController();
            var place = editor as Controller ?? controller;
            var shape = place.Shape;
            if (shape == null)
                return false;
            var label = shape as TextShape;
            var viewPort = controllerService.InteractionService.ViewPortService;
            var world = new RectangleD(shape.GetWorldLocation(), shape.Size);
            var bounds = new Rectangle((int)((world.Left - viewPort.Location.XValue) * viewPort.Scale), (int)((world.Top - viewPort.Location.YValue) * viewPort.Scale),
                Math.Max(40, (int)(world.Width * viewPort.Scale)), Math.Max(16, (int)(world.Height * viewPort.Scale)));
            controllerService.InteractionService.EditorsService.Open(controller, bounds, text ?? editor?.EditText ?? label?.Text, label?.Font);
            return true;
        }
    }
}
