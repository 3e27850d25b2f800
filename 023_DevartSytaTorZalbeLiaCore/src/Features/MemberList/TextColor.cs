/*
 * Pairs a piece of text with the color it is drawn in; both fields are readonly and set once by
 * the constructor.
 */
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
    public struct TextColor
    {
        public readonly string Text;
        public readonly Color ForeColor;

        public TextColor(string text, Color foreColor)
        {
            Text = text;
            ForeColor = foreColor;
        }
    }
}
