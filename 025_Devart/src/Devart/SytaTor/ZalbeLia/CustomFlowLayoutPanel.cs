/*
 * Flow layout panel that only turns on double buffering when it is constructed, to reduce flicker
 * when it repaints.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
  internal class CustomFlowLayoutPanel : FlowLayoutPanel
  {
    public CustomFlowLayoutPanel()
    {
      DoubleBuffered = true;
    }
  }
}
