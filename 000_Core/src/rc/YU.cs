using Devart.Shell;
using DevExpress.XtraBars;

namespace rc
{
  /// <summary>
  /// The bar-internal side of a command bar control: its native item, link and state refresh,
  /// used by the owning bar (PopupCommandBarBase). Implemented by CommandBarControl.
  /// </summary>
  internal interface YU : a8
  {
    PopupCommandBarBase GetParent();

    BarItem GetItem();

    BarItemLink GetLink();

    void SetLink(BarItemLink link);

    LinkPersistInfo GetLinkInfo();

    void SetLinkInfo(LinkPersistInfo linkInfo);

    bool IsLinked();

    void SetBeginGroup(bool beginGroup);

    IShortcutTableEntry Shortcut { get; set; }

    void UpdateState(bool full);

    void Detach();
  }
}
