namespace Devart.Shell
{
  /// <summary>
  /// A control that takes part in the shell's Cut, Copy and Paste commands.
  /// </summary>
  public interface IClipboardUser
  {
    bool CanCopy { get; }

    bool CanCut { get; }

    bool CanPaste { get; }

    void Copy();

    void Cut();

    void Paste();
  }
}
