/*
 * Diagram item whose bounds rectangle can be read and replaced.
 */
using System.Drawing;

namespace Devart.SytaTor.SqlServer.Profiler
{
  internal interface IToolTipDiagramItem
  {
    Rectangle Bounds { get; set; }
  }
}
