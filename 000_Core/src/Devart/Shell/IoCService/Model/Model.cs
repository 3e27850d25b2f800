// The namespace Devart.Shell.IoCService.Model, which 071_DevartShell/ErrorReport/ShellErrorHandler imports
// while using no type of it; no file of the tree declares it, so it is kept declared here so that
// the import resolves.
namespace Devart.Shell.IoCService.Model
{
}
