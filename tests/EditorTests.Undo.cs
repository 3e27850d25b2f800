using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // The editor's undo history (080 SourceEditor: undo steps, the redo list) through its keys: Ctrl+Z undoes,
  // Ctrl+Shift+Z redoes (ShortcutRegistry).
  public partial class EditorTests
  {
    // Typed characters undo as one step (the editor groups undo), a line break is a step of its own;
    // Redo brings back what Undo took, until a new edit clears the redo list.
    [Fact]
    public void TypingUndoesAsOneStepARedoRestoresItAndANewEditClearsTheRedo()
    {
      var edit = (Control)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("VelneNo.Editor.SyntaxEdit", true), true);
      Action<Keys> key = keys => Call(edit, "OnKeyDown", new KeyEventArgs(keys));
      Action<string> type = text => { foreach (char ch in text) Call(edit, "OnKeyPress", new KeyPressEventArgs(ch)); };
      using (var form = new Form { Size = new Size(400, 200) })
      {
        edit.Dock = DockStyle.Fill;
        form.Controls.Add(edit);
        form.Show();
        edit.Text = "select 1";
        key(Keys.End);
        type(" as");
        key(Keys.Return);
        type("x");
        Assert.Equal("select 1 as\r\nx", edit.Text);

        key(Keys.Control | Keys.Z);
        Assert.Equal("select 1 as\r\n", edit.Text);
        key(Keys.Control | Keys.Z);
        Assert.Equal("select 1 as", edit.Text);
        key(Keys.Control | Keys.Z);
        Assert.Equal("select 1", edit.Text);

        key(Keys.Control | Keys.Shift | Keys.Z);
        Assert.Equal("select 1 as", edit.Text);
        type("c");
        key(Keys.Control | Keys.Shift | Keys.Z);
        Assert.Equal("select 1 asc", edit.Text);
      }
    }
  }
}
