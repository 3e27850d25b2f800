using System;
using System.Windows.Forms;

namespace Devart.Windows.Forms
{
  /// <summary>The spacings the studio's dialogs are laid out with.</summary>
  public static class Paddings
  {
    /// <summary>The space between a dialog's border and its content.</summary>
    public static readonly Padding DefaultPadding = new Padding(8);
  }
}
