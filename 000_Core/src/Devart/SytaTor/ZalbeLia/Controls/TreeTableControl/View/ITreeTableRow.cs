namespace Devart.SytaTor.ZalbeLia.Controls.TreeTableControl.View
{
    /// <summary>
    /// The code completion engine's ITreeTableRow, as its callers use it.
    /// </summary>
    public interface ITreeTableRow
    {
    }
}
