/*
 * Passes only paging, arrow and plus/minus keys to the default diagram keyboard handling; every
 * other key press is dropped here.
 */
using System.Windows.Forms;
using Devart.Diagram;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
  public class ProfilerDiagramKeyboardHandler : DefaultKeyboardHandler
  {
    public ProfilerDiagramKeyboardHandler(ControllerService controllerService)
      : base(controllerService)
    {
    }

    public override void OnKeyDown(KeyEventArgs e)
    {
      switch (e.KeyCode)
      {
        // Keys.Prior and Keys.Next are Page Up and Page Down; Add and Subtract are the numeric
        // keypad keys.
        case Keys.Prior:
        case Keys.Next:
        case Keys.Left:
        case Keys.Up:
        case Keys.Right:
        case Keys.Down:
        case Keys.Add:
        case Keys.Subtract:
          base.OnKeyDown(e);
          break;
      }
    }
  }
}
