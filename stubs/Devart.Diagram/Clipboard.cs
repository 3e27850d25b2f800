// Stand-in for the Devart.Diagram engine's clipboard commands: a copy asks each copied model's controller to make its model ready to be copied, a paste hands the pasted models (and data from outside the diagram) to the controller that takes them, which adds them under its model.
using System;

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
}
