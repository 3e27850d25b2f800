// Stand-in for Microsoft.VisualStudio.LanguageServices.VisualStudioWorkspace: the Roslyn workspace
// that holds the solution open in the host, exported through the host's component model.
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Host;

namespace Microsoft.VisualStudio.LanguageServices
{
  public abstract class VisualStudioWorkspace : Workspace
  {
    protected VisualStudioWorkspace(HostServices host) : base(host, WorkspaceKind.Host)
    {
    }
  }
}
