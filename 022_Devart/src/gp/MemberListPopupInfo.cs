/*
 * Holds placement data for one member-list popup: its location, the model item and table it shows,
 * its item width and line auto-size value. The constructor sets every value, and the class exposes
 * them only through getters, so nothing in it changes them afterwards.
 */
namespace gp;

using System.Drawing;

internal class MemberListPopupInfo
{
    private Point _location;
    private readonly ModelItem _item;
    private readonly anN _table;
    private readonly int _popupItemWidth;
    private readonly int _popupItemLineAutoSize;

    public MemberListPopupInfo(Point value, ModelItem item, anN table, int popupItemWidth,
        int popupItemLineAutoSize)
    {
        _location = value;
        _item = item;
        _table = table;
        _popupItemWidth = popupItemWidth;
        _popupItemLineAutoSize = popupItemLineAutoSize;
    }

    public Point Location => _location;

    public ModelItem Item => _item;

    public anN Table => _table;

    public int PopupItemWidth => _popupItemWidth;

    public int PopupItemLineAutoSize => _popupItemLineAutoSize;
}
