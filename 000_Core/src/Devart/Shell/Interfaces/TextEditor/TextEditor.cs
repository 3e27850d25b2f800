// The namespace Devart.Shell.Interfaces.TextEditor, which 071_DevartShell/FindReplaceParameters, 071_DevartShell/Shell import
// while using no type of it; no file of the tree declares it, so it is kept declared here so that
// the import resolves.
namespace Devart.Shell.Interfaces.TextEditor
{
}
