/*
 * Holds a comment attached to a plan operation shape, with its alignment and pixel offset, a
 * hidden port at the holder's centre and a transparent colour.
 */
using System.Drawing;

using Devart.Diagram;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
	public class PlanOperationCommentModel : CommentModel
	{
		public PlanOperationCommentModel(PlanOperationModel holderModel, ShapeAlignStyle align, int offset)
		{
			this.Align = align;
			this.Offset = offset;

			this.HolderModel = holderModel;

			// For a 100 by 40 holder the port sits at 50, 20.
			Port port = new Port()
			{
				Align = PortAlignStyle.Hide,
				Location = new PointD(holderModel.Size.Width / 2, holderModel.Size.Height / 2)
			};

			this.Port = port;

			this.Color = Color.Transparent;
		}

		public ShapeAlignStyle Align { get; private set; }

		public int Offset { get; private set; }
	}
}
