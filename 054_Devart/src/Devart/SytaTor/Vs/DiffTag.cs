/*
 * Marker tag typed by TagName, the name DiffTagFormatDefinition is exported under to supply its
 * colours.
 */
using Microsoft.VisualStudio.Text.Tagging;

namespace Devart.SytaTor.Vs
{
    public class DiffTag: TextMarkerTag
    {
        public const string TagName = "MarkerFormatDefinition/SytaTorDiff";

        public DiffTag()
            : base(TagName)
        {
        }
    }
}
