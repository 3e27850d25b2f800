using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.UI.Snippets
{
  /// <summary>
  /// The popup window of a snippet controller (SnippetControllerBase): a borderless window near the caret
  /// that shows its text in the font the controller gives it, sized to the text. Built with 022 only,
  /// since ZalbeLiaWindow stands in 022. A click on the text is the window's click, and the commands a
  /// controller registers on it are handled while it is the active target (the rename's hint: a click
  /// or the Rename command there opens the preview), as 022's SmartTagWindow.
  /// </summary>
  internal class SnippetWindow : ZalbeLiaWindow, ICommandTarget
  {
    private readonly Label label = new Label { AutoSize = true, Padding = new Padding(2) };
    private readonly Devart.Shell.Common.CommandTargetHelper target = new Devart.Shell.Common.CommandTargetHelper();

    public SnippetWindow(IIocContainer container)
      : base(container)
    {
      FormBorderStyle = FormBorderStyle.None;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
      BackColor = SystemColors.Info;
      Controls.Add(label);
      label.Click += (sender, e) => OnClick(e);
    }

    public string ShortcutContext
    {
      get { return "TextEditor"; }
    }

    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invokeHandler, CommandHandler updateHandler)
    {
      target.RegisterCommandHandlers(commandName, commandGroup, invokeHandler, updateHandler);
    }

    public CommandStatus UpdateCommand(ICommand command, object instance)
    {
      return target.UpdateCommand(command, instance);
    }

    public CommandStatus InvokeCommand(ICommand command, object instance)
    {
      return target.InvokeCommand(command, instance);
    }

    public override string Text
    {
      get { return label.Text; }
      set { label.Text = value; }
    }

    protected override void OnFontChanged(System.EventArgs e)
    {
      base.OnFontChanged(e);
      label.Font = Font;
    }
  }
}
