namespace Devart.Shell.TextCompare
{
  #region Using Directives

  using System;
  using System.IO;
  using System.Reflection;
  using System.Runtime.CompilerServices;

  #endregion

  /// <summary>
  /// Defines the renderer utility methods.
  /// </summary>
  public static class EditorRendererUtils
  {
    #region Static Fields

    /// <summary>
    /// The merge button width.
    /// </summary>
    public const Int32 MergeButtonWidth = 14;

    /// <summary>
    /// The merge button height.
    /// </summary>
    public const Int32 MergeButtonHeight = 11;

    #endregion

    #region Static Methods

    /// <summary>
    /// Gets the merge button bitmaps <see cref="Stream"/>.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Stream GetMergeBitmapsStream()
    {
      // The manifest resource name must match the embedded image exactly; for an unknown name the
      // stream is null.
      return Assembly.GetExecutingAssembly().GetManifestResourceStream("Images.TextCompareMerge.png");
    }

    /// <summary>
    /// Converts the bitmaps index based on state and <paramref name="syncMode"/>.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Int32 GetMergeBitmapIndex(SyncMode syncMode, MergeButtonState buttonState, Boolean isSource)
    {
      // MergeFocus is masked off so focus does not change which image is picked.
      syncMode &= ~SyncMode.MergeFocus;
      // Each sync mode owns six images: three button states for the source side, then three for
      // the other side. For example, mode 1, state 2, not source gives 1*6+2+3 = 11. This assumes
      // the button states are 0 to 2.
      int result = (int)syncMode * 6 + (int)buttonState;

      if (!isSource)
        result += 3;

      return result;
    }

    #endregion
  }
}
