/*
 * Keeps two PrintOptions values and two FontSettingsBinder snapshots, either in its own fields or,
 * once an EditorPrintManager is attached, by reading from and writing to that manager. The
 * secondary snapshot maps to the manager's header band and the primary snapshot to its footer
 * band, both cast to PageBand. Attach pushes the locally held values into the manager, while
 * Refresh pulls the manager's current values back into the fields.
 */
namespace VelneNo.Editor
{
  internal class ErrorSettings
  {
    private EditorPrintManager manager;
    private PrintOptions leftStyle;
    private PrintOptions rightStyle;
    private FontSettingsBinder primarySnapshot;
    private FontSettingsBinder secondarySnapshot;

    public ErrorSettings()
    {
      // Both styles start from the same default flags, so a detached instance reports those until
      // they are set.
      this.leftStyle = Defaults.DefaultViewFlags;
      this.rightStyle = Defaults.DefaultViewFlags;
    }

    public ErrorSettings(EditorPrintManager manager)
      : this()
    {
      this.manager = manager;
    }

    public virtual void Refresh()
    {
      if (this.manager == null)
        return;
      // While a manager is attached each getter reads from it, so these assignments copy live
      // manager state into the fields.
      this.leftStyle = this.LeftStyle;
      this.rightStyle = this.RightStyle;
      this.secondarySnapshot = this.SecondarySnapshot;
      this.primarySnapshot = this.PrimarySnapshot;
      if (this.secondarySnapshot != null)
        this.secondarySnapshot.Refresh();
      if (this.primarySnapshot == null)
        return;
      this.primarySnapshot.Refresh();
    }

    public virtual void Attach(EditorPrintManager manager)
    {
      this.manager = manager;
      // Each setter stores the field before forwarding, so with a null manager Attach only keeps
      // the values it already had; a null snapshot is stored but not applied to the band.
      this.LeftStyle = this.leftStyle;
      this.RightStyle = this.rightStyle;
      this.SecondarySnapshot = this.secondarySnapshot;
      this.PrimarySnapshot = this.primarySnapshot;
    }

    public FontSettingsBinder PrimarySnapshot
    {
      get
      {
        // When attached, each read builds a fresh snapshot through the footer band's
        // CreateSnapshot instead of returning the stored field.
        if (this.manager == null)
          return this.primarySnapshot;
        else
          return (FontSettingsBinder) ((PageBand) this.manager.GetFooterInfo()).CreateSnapshot();
      }
      set
      {
        this.primarySnapshot = value;
        if (this.manager == null || value == null)
          return;
        ((PageBand) this.manager.GetFooterInfo()).ApplySnapshot((object) value);
      }
    }

    public FontSettingsBinder SecondarySnapshot
    {
      get
      {
        if (this.manager == null)
          return this.secondarySnapshot;
        else
          return (FontSettingsBinder) ((PageBand) this.manager.GetHeaderInfo()).CreateSnapshot();
      }
      set
      {
        this.secondarySnapshot = value;
        if (this.manager == null || value == null)
          return;
        ((PageBand) this.manager.GetHeaderInfo()).ApplySnapshot((object) value);
      }
    }

    public PrintOptions LeftStyle
    {
      get
      {
        if (this.manager == null)
          return this.leftStyle;
        else
          return this.manager.GetFlags();
      }
      set
      {
        this.leftStyle = value;
        if (this.manager == null)
          return;
        this.manager.SetFlags(value);
      }
    }

    public PrintOptions RightStyle
    {
      get
      {
        if (this.manager == null)
          return this.rightStyle;
        else
          return this.manager.GetSecondaryFlags();
      }
      set
      {
        this.rightStyle = value;
        if (this.manager == null)
          return;
        this.manager.SetSecondaryFlags(value);
      }
    }
  }
}
