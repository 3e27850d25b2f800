namespace Devart.SytaTor.ZalbeLia.Controls.TreeTableControl.View
{
    public enum CellCommand
    {
        Activate,
        Collapse,
        Expand,
        None,
        SelectNextSibling,
        ToggleCheck
    }
}
