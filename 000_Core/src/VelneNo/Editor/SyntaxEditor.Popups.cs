using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>The editor as the owner of its suggestion pop-ups (SuggestionForm).</summary>
  internal partial class SyntaxEditor
  {
    /// <summary>A message a pop-up passes on (a key it does not handle) is handled as the editor's own.</summary>
    public void a(ref Message message)
    {
      WndProc(ref message);
    }
  }
}
