// The namespace Devart.Shell.Controls.Finder.Props, which 071_DevartShell/OptionsService imports
// while using no type of it; no file of the tree declares it, so it is kept declared here so that
// the import resolves.
namespace Devart.Shell.Controls.Finder.Props
{
}
