// Stand-in for the Devart.Diagram engine's clipboard commands and actions: a copy asks each copied model's controller to make its model ready to be copied, a paste hands the pasted models (and data from outside the diagram) to the controller that takes them, which adds them under its model. The copied models are kept in the process; the system clipboard holds a mark of them, so that a copy made elsewhere takes their place.
using System;
using System.Linq;
using System.Windows.Forms;

namespace Devart.Diagram
{
    /// <summary>Asks a copied model's controller to make the model ready for the clipboard.</summary>
    public class ClipboardCopyCommand : Command { }

    /// <summary>The models pasted from the clipboard, and the clipboard's own data where it holds no models.</summary>
    public class ClipboardPasteCommand : Command
    {
        public ClipboardPasteCommand(IModel[] models, object customData)
        {
            Models = models ?? new IModel[0];
            CustomData = customData;
        }

        public IModel[] Models { get; }
        public object CustomData { get; }
    }

    /// <summary>Takes part in a copy: by default a model is copied as it stands.</summary>
    public class CopyCommandHandler : ControllerCommandHandler
    {
        public CopyCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }
        public override Type CommandType => typeof(ClipboardCopyCommand);
        public override bool Execute(Command command) { return command is ClipboardCopyCommand; }
    }

    /// <summary>Adds the pasted models under the controller's model, each as an add-child command of the controller.</summary>
    public class PasteCommandHandler : ControllerCommandHandler
    {
        public PasteCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }
        public override Type CommandType => typeof(ClipboardPasteCommand);

        public override bool Execute(Command command)
        {
            var paste = command as ClipboardPasteCommand;
            if (paste == null || paste.Models.Length == 0)
                return false;
            return Array.TrueForAll(paste.Models, model => Controller.Execute(new AddChildCommand(model, true)));
        }
    }

    /// <summary>Copies the selected models whose controllers take part in a copy.</summary>
    public class CopyAction : Action
    {
        internal const string Format = "Devart.Diagram.Models";
        private static IModel[] copied = new IModel[0];
        private static object mark;

        public CopyAction(ControllerService controllerService) : base(controllerService) { }
        public override string Name => "Copy";
        public override bool Enabled => controllerService.SelectionService.Selection.Any(c => c.IsCommandTypeSupported(typeof(ClipboardCopyCommand)));

        /// <summary>The models of the last copy, while the clipboard still holds its mark.</summary>
        internal static IModel[] Copied
        {
            get
            {
                try
                {
                    return mark != null && Clipboard.GetData(Format) is string m && m == (string)mark ? copied : new IModel[0];
                }
                catch (System.Runtime.InteropServices.ExternalException)
                {
                    return new IModel[0];
                }
            }
        }

        protected override bool InternalExecute()
        {
            IModel[] models = controllerService.SelectionService.Selection.Where(c => c.Model != null && c.Execute(new ClipboardCopyCommand())).Select(c => c.Model).ToArray();
            if (models.Length == 0)
                return false;
            copied = models;
            mark = Guid.NewGuid().ToString();
            Clipboard.SetData(Format, mark);
            return true;
        }
    }

    /// <summary>Copies the selected models, then deletes them.</summary>
    public class CutAction : CopyAction
    {
        public CutAction(ControllerService controllerService) : base(controllerService) { }
        public override string Name => "Cut";
        protected override bool InternalExecute() { return base.InternalExecute() && controllerService.InteractionService.ActionService.ExecuteAction<DeleteAction>(); }
    }

    /// <summary>Pastes the copied models: the focused controller (else the root) takes them, placed at a point when one is given.</summary>
    public class PasteAction : Action
    {
        public PasteAction(ControllerService controllerService) : base(controllerService) { }
        public override string Name => "Paste";
        public override bool Enabled => CopyAction.Copied.Length > 0;
        protected override bool InternalExecute() { return Paste(PointD.Empty); }

        public bool Execute(PointD location) { return Enabled && Paste(location); }

        private bool Paste(PointD location)
        {
            IModel[] models = CopyAction.Copied.Select(m => m is ModelBase b ? b.CopyForPaste() : m).ToArray();
            if (!location.IsEmpty)
            {
                PointD first = models[0].Location;
                foreach (IModel model in models)
                    model.Location = location + (model.Location - first);
            }
            Controller target = controllerService.SelectionService.FocusedController ?? controllerService.RootController;
            return target != null && target.Execute(new ClipboardPasteCommand(models, null));
        }
    }
}
