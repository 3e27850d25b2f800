using Devart.SytaTor;
using Devart.Shell;

namespace QueryBuilderSupport
{
	/// <summary>
	/// Registers a visual style for each table source kind and one for links, then applies the
	/// current colors.
	/// </summary>
	internal sealed class DiagramVisualStyles : nrc
	{
		public static readonly string LinkStyleName = "Link";

		public DiagramVisualStyles(IVisualStyleService visualStyleService)
			: base(visualStyleService)
		{
			// Style keys are the enum names, so renaming an enum member changes its key.
			jrl(TableSourceType.Table.ToString(), new L8F());
			jrl(TableSourceType.Join.ToString(), new N8a());
			jrl(TableSourceType.Pivot.ToString(), new G8x());
			jrl(TableSourceType.Unpivot.ToString(), new zy3());
			jrl(LinkStyleName, new LinkVisualStyle());
			Update(visualStyleService);
		}
	}
}
