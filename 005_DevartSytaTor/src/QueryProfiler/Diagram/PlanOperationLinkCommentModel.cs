/*
 * Caption model for a link, tied to its owning operation node, with a transparent background, a 50
 * by 20 maximum size and a maximized port.
 */
using Devart.Diagram;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
  public class PlanOperationLinkCommentModel : CommentModel
  {
    public PlanOperationLinkCommentModel(PlanOperationModel holderModel)
    {
      HolderModel = holderModel;
      MaxSize = new SizeD(50, 20);
      Port = new Port()
      {
        Align = PortAlignStyle.PortMaximized
      };
      Color = System.Drawing.Color.Transparent;
    }
  }
}
