/*
 * Checks a rooted, existing .sql file before opening it when script execution is available. If its
 * length exceeds 50, the user picks Open, Execute or Cancel. Cancel returns false and Open returns
 * true. Execute invokes the ExecuteScript command on the file and then throws
 * ExecuteLargeScriptException.
 */
using System.IO;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.Provider.Plink;

[DocumentFileVerifier(Extension = "sql", Priority = 0)]
internal class ScriptFileVerifier : IDocumentFileVerifier
{
  public bool Verify(string fileName)
  {
    if (!ServiceManager.Features.IsAvailable("ExecuteScript"))
      return true;
    // A relative or missing path keeps the length at 0 and skips the prompt.
    int num = 0;
    if (Path.IsPathRooted(fileName) && File.Exists(fileName))
      num = FileUtils.GetFileLength(fileName);
    if (num > 50)
    {
      int message = ServiceManager.Messages.ShowMessage((IWin32Window) null, ProviderSR.FileOpenOrExecute, ServiceManager.Messages.DefaultCaption, new string[3]
      {
        GlossaryRes.OpenButton,
        GlossaryRes.ExecuteButton,
        GlossaryRes.CancelButton
      }, 0, 2, MessageIcon.Question);
      if (message == 2)
        return false;
      if (message == 1)
      {
        ICommand command = ServiceManager.Commands.FindCommand("ExecuteScript", "ScriptExecution");
        ((ICommandTarget) ServiceManager.Commands).InvokeCommand(command, (object) fileName);
        throw new ExecuteLargeScriptException();
      }
    }
    return true;
  }
}
