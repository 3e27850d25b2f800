using System;
using System.Windows.Forms;
using System.Drawing;
using Devart.Shell;
using Crownwood.DotNetMagic.Controls;
using Devart.SytaTor;

namespace TreeNodeRendering
{
	internal sealed class RefactorNodeRenderer : DefaultNodeVC
	{
		static RefactorNodeRenderer()
		{
			textFormat = new StringFormat();
            textFormat.Alignment = StringAlignment.Near;
            textFormat.LineAlignment = StringAlignment.Center;
		}

		public RefactorNodeRenderer()
		{
			var visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
			if (visualStyleService != null)
				highlightColor = visualStyleService.GetColor(SkinColors.WorkspaceCurrentLineColore);
			else
				highlightColor = SystemColors.ControlLight;
		}

		public override Size GetCheckSize(TreeControl c, Node d) 
		{
			if (d.Tag == null && d.Nodes.Count == 0)
				return Size.Empty;

			return base.GetCheckSize(c, d);
		}

		public override Size GetTextSize(TreeControl c, Node d, Graphics e) 
		{
			textFormat.SetTabStops(0, new float[] { (int)(e.MeasureString("        .", d.NodeFont).Width - e.MeasureString(".", d.NodeFont).Width) });
			SizeF size = e.MeasureString(d.Text, d.NodeFont, int.MaxValue, textFormat);
			return new Size((int)size.Width + 1, (int)(d.NodeFont.Height * 1.25));
		}

		public override void DrawText(TreeControl c, Node d, Graphics e, Rectangle g, int i) 
		{
			IRefactorItem refactoringResultItem = d.Tag as IRefactorItem;
            if (refactoringResultItem == null || IsRootNode(c, d))
            {
                base.DrawText(c, d, e, g, i);
                return;
            }

            string text = TruncateFirstLine(refactoringResultItem.MatchTextLine);
            int tabs = 0;
            while (tabs < text.Length && (text[tabs] == ' ' || text[tabs] == '\t'))
                tabs++;
            text = text.Trim();
            int index = refactoringResultItem.Address.TextSpan.Left - tabs;
            int length = refactoringResultItem.Address.TextSpan.Size.Width;
            Color foreColor = d.ForeColor;
            SolidBrush highlightBrush = new SolidBrush(highlightColor);
            if (d.IsSelected)
            {
                e.FillRectangle(highlightBrush, g);
                highlightBrush.Color = c.BackColor;                
            }
            textFormat.SetTabStops(0, new float[] { (int)(e.MeasureString("        .", d.NodeFont).Width - e.MeasureString(".", d.NodeFont).Width) });
            if (index + length <= text.Length)
            {
                textFormat.SetMeasurableCharacterRanges(new[] { new CharacterRange(index, length) });
                Region[] regions = e.MeasureCharacterRanges(text, d.NodeFont, g, textFormat);
                RectangleF bounds = regions[0].GetBounds(e);
                e.FillRectangle(highlightBrush, bounds);
                foreach (Region region in regions)
                    region.Dispose();
            }
            Brush brush = new SolidBrush(foreColor);
            try
            {
                e.DrawString(text, d.NodeFont, brush, g, textFormat);
            }
            finally
            {
                if (brush != null)
                    brush.Dispose();
            }
            highlightBrush.Dispose();
		}

		internal static string TruncateFirstLine(string line)
		{
			string[] result = line.Split(new[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
			if (result != null && result.Length > 0)
				line = result[0];
			if (line.Length > 200)
				line = line.Substring(0, 196) + " ...";
			return line;
		}

        private static StringFormat textFormat;

		private Color highlightColor;
	}
}
