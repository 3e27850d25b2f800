/*
 * Exports through MEF a view tagger provider for text content that yields TextMarkerTag values. It
 * also exports the marker format, matched to DiffTag by name, that gives those spans a fixed RGB
 * background.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Utilities;

namespace Devart.SytaTor.Vs
{
    [Export(typeof(IViewTaggerProvider))]
    [ContentType("text")]
    [TagType(typeof(TextMarkerTag))]
    public class DiffTaggerProvider: IViewTaggerProvider
    {
        public ITagger<T> CreateTagger<T>(ITextView textView, ITextBuffer buffer) where T : ITag
        {
            // A tagger is given only for the view's own text buffer; any other buffer passed in
            // gets null.
            if (textView.TextBuffer != buffer)
                return null;

            // The as cast yields null when T is not a tag type that DiffTagger's interface
            // matches.
            return new DiffTagger(textView, buffer) as ITagger<T>;
        }
    }
    
    [Export(typeof(EditorFormatDefinition))]
    [Name(DiffTag.TagName)]
    [UserVisible(true)]
    public class DiffTagFormatDefinition : MarkerFormatDefinition
    {
        public DiffTagFormatDefinition()
        {
            BackgroundColor = System.Windows.Media.Color.FromRgb(0xBF, 0xEA, 0xFF);
            // Transparent foreground leaves the text's own colour showing over the background.
            ForegroundColor = System.Windows.Media.Colors.Transparent; // color of the connected text

            DisplayName = "Code Compare Symbol Difference";
            // ZOrder orders this marker against other markers drawn over the same text.
            ZOrder = 5;
        }
    }
}
