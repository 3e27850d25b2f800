using System;
using System.Drawing;
using System.Reflection;

namespace Devart.Shell.Studio
{
  /// <summary>
  /// Provides properties that specify settings for splash screen.
  /// </summary>
  public class SplashSettings
  {
    #region Fields

    /// <summary>
    /// BuildTypeTextPosition
    /// </summary>
    private PointF buildTypeTextPosition;

    /// <summary>
    /// CloseOnInputEventTextPosition
    /// </summary>
    private PointF closeOnInputEventTextPosition;

    /// <summary>
    /// FormText
    /// </summary>
    private string formText;
    /// <summary>
    /// ImageResourceAssembly
    /// </summary>
    private Assembly imageResourceAssembly;

    /// <summary>
    /// ImageResourceName
    /// </summary>
    private string imageResourceName;

    /// <summary>
    /// LocalizationTextPosition
    /// </summary>
    private PointF localizationTextPosition;

    /// <summary>
    /// MiscTextPosition
    /// </summary>
    private PointF miscTextPosition;

    /// <summary>
    /// ProductUsageRestrictionPosition
    /// </summary>
    private PointF productUsageRestrictionPosition;
    /// <summary>
    /// ShowSplash
    /// </summary>
    private bool showSplash;
    /// <summary>
    /// SplashForm
    /// </summary>
    private Type splashForm;

    /// <summary>
    /// VersionTextPosition
    /// </summary>
    private PointF versionTextPosition;

    #endregion Fields

    #region Properties (11)

    /// <summary>
    /// Gets or sets a value that specifies the position of the build type string.
    /// </summary>
    public PointF BuildTypeTextPosition
    {
      get
      {
        // Where the localization string is drawn.
        return this.buildTypeTextPosition;
      }

      set
      {
        this.buildTypeTextPosition = value;
      }
    }

    /// <summary>
    /// Gets or sets a value that specifies the position of the close on input event string.
    /// </summary>
    public PointF CloseOnInputEventTextPosition
    {
      get
      {
        return this.closeOnInputEventTextPosition;
      }

      set
      {
        this.closeOnInputEventTextPosition = value;
      }
    }

    /// <summary>
    /// Gets or sets a value that represents the splash form's caption.
    /// </summary>
    public string FormText
    {
      // Where the version string is drawn.
      get
      {
        return this.formText;
      }

      set
      {
        this.formText = value;
      }
    }

    /// <summary>
    /// Gets or sets the assembly that contains the resource image.
    /// </summary>
    public Assembly ImageResourceAssembly
    {
      get
      {
        return this.imageResourceAssembly;
      }

      set
      {
        this.imageResourceAssembly = value;
      }
    }

    /// <summary>
    /// Gets or sets the name of the resource image to display on the splash form.
    /// </summary>
    public string ImageResourceName
    {
      get
      {
        return this.imageResourceName;
      }

      set
      {
        this.imageResourceName = value;
      }
    }

    /// <summary>
    /// Gets or sets a value that specifies the position of the localization string.
    /// </summary>
    public PointF LocalizationTextPosition
    {
      get
      {
        return this.localizationTextPosition;
      }

      set
      {
        this.localizationTextPosition = value;
      }
    }

    /// <summary>
    /// Gets or sets a value that specifies the position of the misc string.
    /// </summary>
    public PointF MiscTextPosition
    {
      get
      {
        return this.miscTextPosition;
      }

      set
      {
        this.miscTextPosition = value;
      }
    }

    /// <summary>
    /// Gets or sets a value that specifies the position of the product usage restriction string.
    /// </summary>
    public PointF ProductUsageRestrictionPosition
    {
      get
      {
        return this.productUsageRestrictionPosition;
      }

      set
      {
        this.productUsageRestrictionPosition = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the splash form is visible.
    /// </summary>
    public bool ShowSplash
    {
      get
      {
        return this.showSplash;
      }

      set
      {
        this.showSplash = value;
      }
    }

    /// <summary>
    /// Gets or sets the type of the splash screen.
    /// </summary>
    public Type SplashForm
    {
      get
      {
        return this.splashForm;
      }

      set
      {
        this.splashForm = value;
      }
    }

    /// <summary>
    /// Gets or sets a value that specifies the position of the version string.
    /// </summary>
    public PointF VersionTextPosition
    {
      get
      {
        return this.versionTextPosition;
      }

      set
      {
        this.versionTextPosition = value;
      }
    }
    #endregion Properties
  }

}
