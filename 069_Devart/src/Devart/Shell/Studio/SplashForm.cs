/*
 * Shows a startup splash image with version, edition, build type, usage and trial text drawn onto
 * it, and closes it again through Hide. Show loads the bitmap from an assembly resource, fills
 * static strings and positions, paints them into the bitmap through updateImage, and hands one of
 * two nested form types to the DevExpress splash manager. In modal mode the caller then blocks in
 * EnterModalLoop on a shared event that the splash's key or click handlers set. All state is
 * static, and text positions are computed only once per process.
 */
using System;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Globalization;
using Devart.Common;
using Devart.Shell.Utils;
using DevExpress.XtraSplashScreen;

namespace Devart.Shell.Studio {
  using System.Windows.Forms;

  public static class SplashForm {
    /// <summary>
    /// Modal variant: any key press or mouse click on it signals waitModal, which releases a caller
    /// blocked in EnterModalLoop.
    /// </summary>
    private class ModalSplashScreen : SplashScreen {
      public ModalSplashScreen() {
        ShowMode = ShowMode.Image;
        SplashImage = SplashForm.image;
        splashForm = this;
      }

      protected override void OnKeyDown(KeyEventArgs e) {
        waitModal.Set();
        base.OnKeyDown(e);
      }

      protected override void OnMouseClick(System.Windows.Forms.MouseEventArgs e) {
        waitModal.Set();
        base.OnMouseClick(e);
      }
    }

    /// <summary>
    /// Non-modal layered variant kept out of the topmost z-order, so other windows can cover it.
    /// </summary>
    private class SplashLayer : SplashScreenLayer {
      public SplashLayer(Image image, bool topMost)
        : base (SplashForm.image, false) {
        splashForm = this;
        TopMost = false;
      }

      protected override void OnShown(EventArgs e) {
        base.OnShown(e);
        // Re-applies the not-topmost z-order to the layer window after it appears, keeping its
        // position and size unchanged.
        UnsafeNativeMethods.SetWindowPos(this.Layer.Handle, NativeMethods.HWND_NOTOPMOST, 0, 0, 0, 0,
            (uint)(WindowPosFlags.SWP_NOMOVE | WindowPosFlags.SWP_NOSIZE));
      }
    }

    public static void Show(StudioInitParameters initParameters, bool modal) {
      // Nothing is shown when the resource assembly, the resource name or the resource stream is
      // missing.
      if (initParameters.SplashSettings.ImageResourceAssembly == null)
        return;
      if (string.IsNullOrEmpty(initParameters.SplashSettings.ImageResourceName))
        return;
      Stream stream = initParameters.SplashSettings.ImageResourceAssembly.GetManifestResourceStream(initParameters.SplashSettings.ImageResourceName);
      if (stream == null)
        return;
      image = new Bitmap(stream);
      if (image == null)
        return;

      // Configured positions; any left empty get defaults in updateInitPos.
      versionPos = initParameters.SplashSettings.VersionTextPosition;
      trialExpiresPos = initParameters.SplashSettings.ProductUsageRestrictionPosition;
      localizationPos = initParameters.SplashSettings.LocalizationTextPosition;
      buildTypePos = initParameters.SplashSettings.BuildTypeTextPosition;
      miscPos = initParameters.SplashSettings.MiscTextPosition;
      closeOnInputEventPos = initParameters.SplashSettings.CloseOnInputEventTextPosition;

      WinUtils.FixFPU();

      fontNormal = WinUtils.FontTahoma;
      fontSmall = new Font(fontNormal.FontFamily, 8, FontStyle.Bold);
      fontMiddle = new Font(fontNormal.FontFamily, 9, FontStyle.Bold);

      Version version = initParameters.ProductInfo.Version;
      version_string = string.Format(CultureInfo.CurrentCulture,
        "{0} {1}.{2}.{3}", ShellSR.Version, version.Major, version.Minor, version.Build);
      if (version.Revision != 0)
        version_string += "." + version.Revision;

      if (!string.IsNullOrEmpty(initParameters.ProductUsageRestriction))
        trialExpiresStr = initParameters.ProductUsageRestriction;

      versionStr = initParameters.SplashSettings.FormText;
      if (string.IsNullOrEmpty(versionStr)) {
        versionStr = initParameters.ProductInfo.GetString(ProductInfoString.SKU);
        // When no form text is configured, the SKU string gets " Edition" appended unless the UI
        // language is Russian.
        if (!string.IsNullOrEmpty(versionStr) && (!ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName.Equals("ru", StringComparison.InvariantCultureIgnoreCase)))
          versionStr += " Edition";
      }

      if (initParameters.ProductInfo.BuildType == BuildType.Alpha)
        buildType = GlossaryRes.Alpha;
      else if (initParameters.ProductInfo.BuildType == BuildType.Beta)
        buildType = GlossaryRes.Beta;

      int trialDaysLeft = 0;
      ILaysenseInfo info = initParameters.ProductInfo as ILaysenseInfo;
      if (info != null)
        trialDaysLeft = info.LaysenseStatus;

      // The status packs two values: the low 16 bits fill format argument 0 and the high 16 bits
      // fill argument 1, so 0x0003001E gives 30 and 3.
      if (trialDaysLeft != 0) {
        string trialDaysFormat = new StringResourceAttribute(typeof(ShellSR), MiscUtils.FromBase64("VHJpYWxEYXlz")).GetValue();
        productBuildType = string.Format(CultureInfo.CurrentCulture, trialDaysFormat, trialDaysLeft & 0xFFFF, (trialDaysLeft >> 0x10) & 0xFFFF);
      }

      hintStr = "<press any key to continue>";

      // Text is painted into the bitmap itself before the form is created; the key hint is painted
      // only in modal mode.
      updateImage(image, modal);

      if (modal) {
        SplashScreenManager.ShowForm(typeof(ModalSplashScreen), true, false);
        EnterModalLoop();
      } else
        SplashScreenManager.ShowForm(typeof(SplashLayer), true, false);
    }

    /// <summary>
    /// Closes the splash with the main window as parent, then raises and activates the main window
    /// and releases the splash bitmap.
    /// </summary>
    public static void Hide() {
      Form form = ServiceManager.MainWindow as Form;
      SplashScreenManager.CloseForm(false, 0, form, true);
      UnsafeNativeMethods.SetWindowPos(form.Handle, NativeMethods.HWND_TOP, 0, 0, 0, 0,
          (uint)(WindowPosFlags.SWP_NOMOVE | WindowPosFlags.SWP_NOSIZE));
      form.Activate();
      if (image == null)
        return;
      image.Dispose();
    }

    public static void EnterModalLoop() {
      // Does nothing if neither splash class has been constructed yet.
      if (splashForm != null) {
        splashForm.Cursor = Cursors.Arrow;
        // The event starts signaled and stays signaled after a previous release, so without this
        // Reset WaitOne would return at once.
        waitModal.Reset();
        // Blocks the calling thread until a key press or mouse click on the modal splash sets the
        // event.
        waitModal.WaitOne();
        splashForm.Cursor = Cursors.WaitCursor;
      }
    }

    static private void updateImage(Bitmap image, bool drawKeyHint) {
      Graphics graphics = Graphics.FromImage(image);
      // Fills in default positions first, because they depend on the measured text width and the
      // image size.
      updateInitPos(graphics);

      if (!string.IsNullOrEmpty(version_string))
        graphics.DrawString(version_string, fontNormal, Brushes.Black, versionPos.X, versionPos.Y);
      if (!string.IsNullOrEmpty(trialExpiresStr))
        graphics.DrawString(trialExpiresStr, fontNormal, Brushes.Red, trialExpiresPos.X, trialExpiresPos.Y);

      if (!string.IsNullOrEmpty(versionStr))
        graphics.DrawString(versionStr, fontMiddle, Brushes.RoyalBlue, localizationPos.X, localizationPos.Y);

      if (!string.IsNullOrEmpty(buildType))
        graphics.DrawString(buildType, fontSmall, Brushes.Red, buildTypePos.X, buildTypePos.Y);
      if (!string.IsNullOrEmpty(productBuildType))
        graphics.DrawString(productBuildType, fontSmall, Brushes.Red, miscPos.X, miscPos.Y);

      if (drawKeyHint && !string.IsNullOrEmpty(hintStr))
        graphics.DrawString(hintStr, fontSmall, Brushes.Brown, closeOnInputEventPos.X, closeOnInputEventPos.Y);
      graphics.Dispose();
    }

    /// <summary>
    /// Defaults right-align text with a 20 px margin: on a 500 px wide image, text measuring 120 px
    /// starts at x = 360, with fixed rows at y = 100, 120, 140 and 200.
    /// </summary>
    static private void updateInitPos(Graphics g) {
      if (initPos)
        return;
      SizeF sizeF;
      if (!string.IsNullOrEmpty(versionStr)) {
        sizeF = g.MeasureString(versionStr, fontMiddle);
        if (localizationPos.IsEmpty)
          localizationPos = new PointF(image.Width - sizeF.Width - 20, 100);
      }
      if (!string.IsNullOrEmpty(version_string)) {
        sizeF = g.MeasureString(version_string, fontNormal);
        if (versionPos.IsEmpty)
          versionPos = new PointF(image.Width - sizeF.Width - 20, 120);
      }
      if (!string.IsNullOrEmpty(trialExpiresStr)) {
        sizeF = g.MeasureString(trialExpiresStr, fontNormal);
        if (trialExpiresPos.IsEmpty)
          trialExpiresPos = new PointF(image.Width - sizeF.Width - 20, 200);
      }
      // The build type label defaults to the top-left corner whether or not it has text.
      if (buildTypePos.IsEmpty)
        buildTypePos = new PointF(8, 8);
      if (!string.IsNullOrEmpty(productBuildType)) {
        sizeF = g.MeasureString(productBuildType, fontSmall);
        if (miscPos.IsEmpty)
          miscPos = new PointF(image.Width - sizeF.Width - 20, 140);
      }
      if (!string.IsNullOrEmpty(hintStr)) {
        sizeF = g.MeasureString(hintStr, fontSmall);
        if (closeOnInputEventPos.IsEmpty)
          closeOnInputEventPos = new PointF((image.Width - sizeF.Width) * 0.5f, image.Height - 28);
      }
      initPos = true;
    }

    /// <summary>
    /// Created signaled; EnterModalLoop resets it and the modal splash sets it.
    /// </summary>
    static private ManualResetEvent waitModal = new ManualResetEvent(true);

    static PointF trialExpiresPos;
    static PointF versionPos;
    static PointF localizationPos;
    static PointF buildTypePos;
    static PointF miscPos;
    static PointF closeOnInputEventPos;

    static Font fontSmall, fontMiddle, fontNormal;
    static Bitmap image;

    static string version_string;
    static string trialExpiresStr;
    static string versionStr;
    static string buildType;
    static string productBuildType;
    static string hintStr;

    /// <summary>
    /// Once true, positions are not recomputed on a later Show, even if the strings or the image
    /// size change.
    /// </summary>
    static bool initPos;

    /// <summary>
    /// Set by whichever splash class was constructed last; used only to switch cursors around the
    /// modal wait.
    /// </summary>
    static System.Windows.Forms.Form splashForm;
  }

}
