// The namespace Devart.Shell.Interfaces.TextEditor.Highlighting, which 071_DevartShell/Shell imports
// while using no type of it; no file of the tree declares it, so it is kept declared here so that
// the import resolves.
namespace Devart.Shell.Interfaces.TextEditor.Highlighting
{
}
