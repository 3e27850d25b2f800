/*
 * Scroll-bar annotation for syntax errors: it reports the SyntaxError category and marker type,
 * and takes its color from the "SyntaxError" key.
 */
using Devart.Shell;

namespace CodeEditorUi
{
	internal class SyntaxErrorAnnotation : ErrorScrollBarBase
	{
		private readonly AnnotationCategory _markerKind = AnnotationCategory.SyntaxError;

		public override AnnotationCategory GetMarkerKind()
		{
			return _markerKind;
		}

		public override TextMarkerType MarkerType 
		{ 
			get { 
				return TextMarkerType.SyntaxError; 
			}
		}

		protected override string GetColorKey()
		{
			return "SyntaxError";
		}
	}
}
