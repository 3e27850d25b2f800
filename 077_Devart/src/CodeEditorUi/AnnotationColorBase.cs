/*
 * Colors a derived annotation kind on the scroll bar using the background color stored under that
 * kind's key in the Text group's "FontColorsOptions" dictionary. ApplyVisualStyle re-reads the
 * Text group from ServiceManager.Options and goes through ApplyTextOptions, so a style change
 * recolors the annotations too.
 */
using Devart.Shell;
using DevExpress.XtraEditors.Annotations;

namespace CodeEditorUi
{
	internal abstract class AnnotationColorBase : ScrollAnnotationVisual
	{
		private System.Drawing.Color BackColor { get; set; }

		protected abstract string GetColorKey();

		public override void ApplyTextOptions(ScrollAnnotationData ScrollAnnotationData, IOptionGroup optionGroup)
		{
			base.ApplyTextOptions(ScrollAnnotationData, optionGroup);

			var fontColorsOptions = optionGroup.GetValue<System.Collections.Generic.IDictionary<string, Devart.Shell.Common.ColoredElement>>("FontColorsOptions");

			// A key missing from the dictionary gives Transparent, and every visible annotation of
			// this kind is then painted with it.
			BackColor = fontColorsOptions.TryGetValue(GetColorKey(), out var colorOptions) ? colorOptions.BackColor : System.Drawing.Color.Transparent;

			foreach (var annotation in GetVisibleAnnotations(ScrollAnnotationData))
			{
				ApplyColor(annotation);
			}
		}

		public override void ApplyVisualStyle(ScrollAnnotationData ScrollAnnotationData, IVisualStyleService visualStyleService)
		{
			base.ApplyVisualStyle(ScrollAnnotationData, visualStyleService);
			ApplyTextOptions(ScrollAnnotationData, ServiceManager.Options.GetOptionGroup("Text"));
		}

		protected void ApplyColor(ScrollAnnotation annotation)
		{
			annotation.Color = BackColor;
		}
	}
}
