/*
 * Holds the active flag, line mode, margin color and marker segments of an EditorHost so they can
 * be applied again later. While bound to a host, each getter reads the host live, and each setter
 * both stores its value and pushes it to the host. Without a host they use the stored fields,
 * which start at the defaults. Capture copies the host's current values into the fields, and Apply
 * binds to a host and pushes all four values to it.
 */
namespace VelneNo.Editor {
  using System.Collections;
  using Syntax;

  internal class EditorStateSnapshot {
    private EditorHost host;
    private bool active;
    private LineStyle2 mode = Defaults.DefaultSyntaxFlags;
    private SyntaxSegment[] items = new SyntaxSegment[0];
    /// <summary>
    /// The color is stored as text from ColorText.ColorToText and parsed back in SetColorName.
    /// </summary>
    private string colorName = Defaults.ShadowColor.Name;

    public EditorStateSnapshot() {
    }

    public EditorStateSnapshot(EditorHost host) : this() {
      this.host = host;
    }

    /// <summary>
    /// Запоминает текущее состояние редактора
    /// </summary>
    public virtual void Capture() {
      // Without a host the stored values are left as they are.
      if (host == null) return;
      active = GetActive();
      mode = GetMode();
      colorName = GetColorName();
      items = GetItems();
    }

    /// <summary>
    /// Переносит сохранённое состояние на редактор
    /// </summary>
    public virtual void Apply(EditorHost host) {
      // Binds to the given host first, so each setter below also writes to that host.
      this.host = host;
      SetActive(active);
      SetMode(mode);
      SetColorName(colorName);
      SetItems(items);
    }

    public bool GetActive() {
      if (host == null) return active;
      return host.GetIsActive();
    }

    public void SetActive(bool value) {
      active = value;
      if (host != null) host.SetIsActive(value);
    }

    public LineStyle2 GetMode() {
      if (host == null) return mode;
      return host.GetMode();
    }

    public void SetMode(LineStyle2 value) {
      mode = value;
      if (host != null) host.SetMode(value);
    }

    public string GetColorName() {
      if (host == null) return colorName;
      return ColorText.ColorToText(host.GetMarginColor());
    }

    public void SetColorName(string value) {
      colorName = value;
      if (host != null) host.SetMarginColor(ColorText.ParseColor(value));
    }

    public SyntaxSegment[] GetItems() {
      if (host != null) {
        ArrayList list = new ArrayList();
        host.CollectItems(list);
        SyntaxSegment[] result = new SyntaxSegment[list.Count];
        for (int i = 0; i < list.Count; i++) {
          SyntaxSegment segment = (SyntaxSegment)list[i];
          // Each segment is rebuilt as a new SyntaxSegment, so the array shares no segment objects
          // with the collected list.
          result[i] = new SyntaxSegment(segment.GetStart(), segment.GetEnd(), segment.GetStyle(), segment.GetText(), segment.IsDisabled());
        }
        return result;
      }
      return items;
    }

    public void SetItems(SyntaxSegment[] value) {
      items = value;
      if (host != null) host.SetItems(value);
    }
  }
}
