// The namespace Devart.Shell.Meta, which 078_Devart/Devart/Shell/VSShell imports
// while using no type of it; no file of the tree declares it, so it is kept declared here so that
// the import resolves.
namespace Devart.Shell.Meta
{
}
