// Stand-in for DevExpress.Utils.Frames' NotePanel: a panel that shows a note's text.
using System.Windows.Forms;

namespace DevExpress.Utils.Frames
{
  public class NotePanel : Label
  {
  }
}
