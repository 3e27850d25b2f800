/*
 * Declares one lookup that turns a caret point into highlight view data.
 */
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
    public interface IInsertMarkersDataProvider
    {
        HighlightViewModel GetInsertMarkersData(Point caretPosition);
    }
}
