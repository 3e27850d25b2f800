namespace Devart.Shell
{
  /// <summary>
  /// The skins the shell can be shown in. A skin that the Tools menu offers names the string
  /// resource of its command's tooltip.
  /// </summary>
  public enum VisualStyle
  {
    Default,
    Aero,
    Black,
    Blue,
    Dark2012,
    DarkAqua,
    DarkBlue,
    DarkGray,
    DarkRed,
    [StringResource(typeof(ShellSR), "VisualStyle_DarkSide")]
    DarkSide,
    Default2008,
    Default2010,
    DevExpress_Black,
    DevExpress_Blue,
    Light2012,
    LightBlue,
    LightGray,
    LightRed,
    Lilac,
    Metropolis,
    MetropolisDark,
    MetropolisLight,
    Office2007,
    Office2007Black,
    Office2007Blue,
    [StringResource(typeof(ShellSR), "VisualStyle_Office2010Black")]
    Office2010Black,
    [StringResource(typeof(ShellSR), "VisualStyle_Office2010Blue")]
    Office2010Blue,
    [StringResource(typeof(ShellSR), "VisualStyle_Office2010Silver")]
    Office2010Silver,
    [StringResource(typeof(ShellSR), "VisualStyle_Office2013")]
    Office2013,
    [StringResource(typeof(ShellSR), "VisualStyle_Office2013DarkGray")]
    Office2013DarkGray,
    [StringResource(typeof(ShellSR), "VisualStyle_Office2013LightGray")]
    Office2013LightGray,
    [StringResource(typeof(ShellSR), "VisualStyle_Office2013White")]
    Office2013White,
    OldStyle,
    Orange,
    Seven,
    SilverWhite,
    SmartBlue,
    SmartDark,
    SmartWhite,
    [StringResource(typeof(ShellSR), "VisualStyle_VS2005")]
    VS2005,
    [StringResource(typeof(ShellSR), "VisualStyle_VS2008")]
    VS2008,
    VS2010,
    VS2013Blue,
    VS2013Dark,
    VS2013Light,
    VSNET2005,
    VeryLightBlue,
    VisualStudio2010,
    VisualStudio2013Blue,
    [StringResource(typeof(ShellSR), "VisualStyle_VisualStudio2013Dark")]
    VisualStudio2013Dark,
    [StringResource(typeof(ShellSR), "VisualStyle_VisualStudio2013Light")]
    VisualStudio2013Light,
    [StringResource(typeof(ShellSR), "VisualStyle_WhiteSmoke")]
    WhiteSmoke,
    WindowsXP,
    _2012, ColorfulSchema,
    /// <summary>The older skins that the test results window still names (its footer text is inset less in them).</summary>
    Color,
    ICQ,
    MSN,
    Native,
    Office2003,
    Office2010,
    Toad,
    VisualStudio2005
  }
}
