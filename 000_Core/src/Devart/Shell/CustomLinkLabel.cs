using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>The shell's link label (the security manager's watermark, the update form's history link).</summary>
  public class CustomLinkLabel : LinkLabel
  {
  }
}
