using System.Collections.Generic;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// A command registered in the shell's command service, known by its name and group, and shown
  /// by the command bar controls that present it. Its behaviour flags fix the starting state and
  /// which of its visuals may change later.
  /// </summary>
  public interface ICommand
  {
    string Name { get; }

    string Group { get; }

    string Category { get; }

    string Text { get; set; }

    string ToolTip { get; set; }

    bool Enabled { get; set; }

    bool Checked { get; set; }

    bool Visible { get; set; }

    /// <summary>
    /// The id of the command's image in the shell's image collection, or -1 for none.
    /// </summary>
    int ImageId { get; set; }

    Image Image { get; }

    CommandBehaviour Behaviour { get; }

    /// <summary>
    /// The command bar controls that present the command.
    /// </summary>
    IList<ICommandBarControl> Controls { get; }
  }
}
