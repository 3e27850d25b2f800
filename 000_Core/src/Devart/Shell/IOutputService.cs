using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// Writes text to the panes of the Output window.
  /// </summary>
  [Guid("FCF048FD-E874-47E9-8551-FA1D36F04C49")]
  public interface IOutputService
  {
    /// <summary>The name of the pane shown now.</summary>
    string ActivePane { get; set; }

    /// <summary>The Output tool window.</summary>
    IWindow Window { get; }

    void OutputString(string paneName, string text, bool activatePane);

    /// <summary>Writes a line that refers to an error, so that it can be navigated to.</summary>
    void OutputErrorString(string paneName, string text, IError error);

    void Clear(string paneName);

    /// <summary>Turns following the last written line on or off.</summary>
    void SetScroll(string paneName, bool enabled);

    /// <summary>Begins a group of lines with a header.</summary>
    void StartGroup(string paneName, string startText, bool activatePane);

    /// <summary>Ends the group begun last with a footer.</summary>
    void EndGroup(string paneName, string endText, bool activatePane);
  }
}
