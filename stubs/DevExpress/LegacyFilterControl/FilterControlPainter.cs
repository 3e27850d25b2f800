// Stand-in for the legacy filter control's painter: lays a node's caption out, draws it, and draws the lines from a
// group to its nodes.
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.XtraEditors.Drawing;

namespace DevExpress.LegacyFiltering
{
  public class FilterControlPainter
  {
    /// <summary>Places the node's caption texts where they are not placed yet.</summary>
    public virtual void PreparePainter(Node node, ControlGraphicsInfoArgs info)
    {
      FilterControlLabelInfo label = node.LabelInfo;
      if (label != null && label.ViewInfo.Count == 0)
        label.ViewInfo.Calculate(info.Graphics, node.OwnerControl.FilterViewInfo.PaintAppearance.Font, node.OwnerControl.FilterViewInfo.PaintAppearance.GetStringFormat());
    }

    public virtual void DrawNode(Node node, ControlGraphicsInfoArgs info)
    {
      if (node.LabelInfo != null)
        node.LabelInfo.Draw(info);
    }

    /// <summary>Draws a dotted line down from the group and across to each of its nodes.</summary>
    public virtual void DrawTreeLines(GroupNode node, ControlGraphicsInfoArgs info)
    {
      if (node.SubNodes.Count == 0)
        return;
      int x = node.ViewInfo.Left + node.OwnerControl.FilterViewInfo.LevelIndent / 2;
      int top = node.ViewInfo.TextBounds.Bottom, bottom = top;
      using (var pen = new Pen(Color.Gray) { DashStyle = DashStyle.Dot })
      {
        foreach (Node subNode in node.SubNodes)
        {
          int y = subNode.ViewInfo.TextBounds.Top + subNode.ViewInfo.TextBounds.Height / 2;
          info.Graphics.DrawLine(pen, x, y, subNode.ViewInfo.Left, y);
          bottom = y;
        }
        info.Graphics.DrawLine(pen, x, top, x, bottom);
      }
    }
  }
}
