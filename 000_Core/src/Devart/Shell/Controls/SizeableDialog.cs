using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Shell.Common.Utils;
using Microsoft.Win32;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// Base of the shell's resizable dialogs: a dialog that sets useRegistrySaving remembers its
  /// size (and maximized state) per dialog type under the program's registry root and can keep
  /// more values beside them; every dialog shows the help topic of its HelpKeyword on F1 or the
  /// help button.
  /// </summary>
  public partial class SizeableDialog : XtraForm
  {
    private const string DialogsKey = "Dialogs";

    /// <summary>Set by a subclass (in its constructor) to keep its size in the registry.</summary>
    protected bool useRegistrySaving;

    /// <summary>
    /// While set, a dialog shown modally puts the shell's window service in modal mode until it
    /// closes; a subclass shown as a free window clears it before its handle is created.
    /// </summary>
    protected bool registerAsModal = true;

    /// <summary>
    /// While set, the dialog has a dialog frame (no icon in its caption); a subclass shown as a
    /// free window clears it before its handle is created.
    /// </summary>
    protected bool dialogBorder = true;

    private LayoutInfo layoutInfo;
    private string helpKeyword;
    private bool registryLoaded;
    private bool modalModeEntered;

    public SizeableDialog()
    {
      FormBorderStyle = FormBorderStyle.Sizable;
      MaximizeBox = false;
      MinimizeBox = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      SizeGripStyle = SizeGripStyle.Show;
    }

    /// <summary>
    /// Whether the dialog centers itself on its owner (or on the screen when it has none) when it
    /// is first shown, also when it is shown modeless.
    /// </summary>
    public bool NeedCenterOnStart { get; set; }

    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams cp = base.CreateParams;
        if (dialogBorder)
          cp.ExStyle |= WS_EX_DLGMODALFRAME;
        else
          cp.ExStyle &= ~WS_EX_DLGMODALFRAME;
        return cp;
      }
    }

    private const int WS_EX_DLGMODALFRAME = 0x00000001;

    /// <summary>
    /// How the dialog lays itself out, set by a subclass in its constructor. Wider widens it to
    /// the single-line text of its controls (labels excepted with Multiline), WiderWithCaption to
    /// its caption, and ScalableMinSize scales MinimumSize with the dialog's font/DPI scaling.
    /// </summary>
    public LayoutInfo LayoutInfo
    {
      get { return layoutInfo; }
      set { layoutInfo = value; }
    }

    /// <summary>The help topic of the dialog; empty when it has none.</summary>
    protected virtual string HelpKeyword
    {
      get { return helpKeyword ?? string.Empty; }
      set { helpKeyword = value; }
    }

    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
      if ((layoutInfo & LayoutInfo.ScalableMinSize) != 0 && !MinimumSize.IsEmpty && !SuppressCustomScaleProcessing)
        MinimumSize = new Size((int)Math.Round(MinimumSize.Width * factor.Width), (int)Math.Round(MinimumSize.Height * factor.Height));
      base.ScaleControl(factor, specified);
    }

    private void ApplyWidth()
    {
      int width = ClientSize.Width;
      if ((layoutInfo & LayoutInfo.Wider) != 0)
      {
        foreach (Control control in Controls)
        {
          if (control is Label && (layoutInfo & LayoutInfo.Multiline) != 0)
            continue;
          // The control keeps its left margin on its right as well.
          width = Math.Max(width, control.Left * 2 + control.GetPreferredSize(Size.Empty).Width);
        }
      }
      if ((layoutInfo & LayoutInfo.WiderWithCaption) != 0)
      {
        int caption = TextRenderer.MeasureText(Text ?? string.Empty, SystemFonts.CaptionFont).Width +
          SystemInformation.CaptionButtonSize.Width * 2 + SystemInformation.SmallIconSize.Width + 16;
        width = Math.Max(width, caption - (Width - ClientSize.Width));
      }
      int max = Screen.FromControl(this).WorkingArea.Width - (Width - ClientSize.Width);
      width = Math.Min(width, max);
      if (width > ClientSize.Width)
        ClientSize = new Size(width, ClientSize.Height);
    }

    /// <summary>The registry subkey (below the program's dialogs key) the dialog's state is kept in.</summary>
    protected virtual string RegistryBranch
    {
      get { return GetType().Name; }
    }

    /// <summary>Reads the subclass's own values from the dialog's key, after the size.</summary>
    protected virtual void LoadRegistryAdditionalInfo(RegistryKey key)
    {
    }

    /// <summary>Writes the subclass's own values to the dialog's key, beside the size.</summary>
    protected virtual void SaveRegistryAdditionalInfo(RegistryKey key)
    {
    }

    /// <summary>Shows the help topic of HelpKeyword, when there is one and a help service.</summary>
    protected void ShowHelp()
    {
      string keyword = HelpKeyword;
      if (string.IsNullOrEmpty(keyword))
        return;
      IHelpService help = ServiceManager.Help;
      if (help != null)
        help.ShowHelpFromF1Keyword(keyword);
    }

    protected override void OnHelpRequested(HelpEventArgs hevent)
    {
      base.OnHelpRequested(hevent);
      if (hevent.Handled)
        return;
      ShowHelp();
      hevent.Handled = true;
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      if (!DesignMode && (layoutInfo & (LayoutInfo.Wider | LayoutInfo.WiderWithCaption)) != 0)
        ApplyWidth();
      if (!DesignMode)
        AdjustControls();
      if (!DesignMode && useRegistrySaving)
        LoadRegistryInfo();
      if (!DesignMode && NeedCenterOnStart && WindowState == FormWindowState.Normal)
      {
        if (Owner != null && Owner.Visible)
          CenterToParent();
        else
          CenterToScreen();
      }
      if (!DesignMode && registerAsModal && Modal && ServiceManager.Windows != null)
      {
        ServiceManager.Windows.EnterModalMode(Owner != null ? Owner.Handle : IntPtr.Zero);
        modalModeEntered = true;
      }
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      if (!DesignMode && registryLoaded)
        SaveRegistryInfo();
      if (modalModeEntered)
      {
        modalModeEntered = false;
        if (ServiceManager.Windows != null)
          ServiceManager.Windows.LeaveModalMode();
      }
      base.OnFormClosed(e);
    }

    private string GetKeyPath()
    {
      IShell shell = ServiceManager.Shell;
      if (shell == null || string.IsNullOrEmpty(shell.GetRegistryRoot()))
        return null;
      string root = shell.GetRegistryRoot();
      if (!root.EndsWith("\\", StringComparison.Ordinal))
        root += "\\";
      return root + DialogsKey + "\\" + RegistryBranch;
    }

    private void LoadRegistryInfo()
    {
      string path = GetKeyPath();
      if (path == null)
        return;
      registryLoaded = true;
      try
      {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path, false))
        {
          if (key == null)
            return;
          object width = key.GetValue("Width");
          object height = key.GetValue("Height");
          if (width is int && height is int && FormBorderStyle == FormBorderStyle.Sizable)
          {
            // A stored size smaller than the minimum or larger than the screen is clamped.
            Rectangle area = Screen.FromControl(this).WorkingArea;
            int w = Math.Max(MinimumSize.Width, Math.Min((int)width, area.Width));
            int h = Math.Max(MinimumSize.Height, Math.Min((int)height, area.Height));
            Size = new Size(w, h);
            if (StartPosition == FormStartPosition.CenterParent && Owner != null)
              CenterToParent();
            else if (StartPosition == FormStartPosition.CenterScreen)
              CenterToScreen();
          }
          if (MaximizeBox && key.GetValue("Maximized") is int && (int)key.GetValue("Maximized") != 0)
            WindowState = FormWindowState.Maximized;
          LoadRegistryAdditionalInfo(key);
        }
      }
      catch (System.Security.SecurityException)
      {
      }
      catch (UnauthorizedAccessException)
      {
      }
    }

    private void SaveRegistryInfo()
    {
      string path = GetKeyPath();
      if (path == null)
        return;
      try
      {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
        {
          if (key == null)
            return;
          Rectangle bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
          key.SetValue("Width", bounds.Width, RegistryValueKind.DWord);
          key.SetValue("Height", bounds.Height, RegistryValueKind.DWord);
          key.SetValue("Maximized", WindowState == FormWindowState.Maximized ? 1 : 0, RegistryValueKind.DWord);
          SaveRegistryAdditionalInfo(key);
        }
      }
      catch (System.Security.SecurityException)
      {
      }
      catch (UnauthorizedAccessException)
      {
      }
    }
  }
}
