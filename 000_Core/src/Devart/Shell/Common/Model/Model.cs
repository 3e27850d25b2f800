// The namespace Devart.Shell.Common.Model, which 071_DevartShell/TextDocument (and 037's
// ProfilerSkin) imports while using no type of it; no file of the tree declares it, so it is kept
// declared here so that the import resolves.
namespace Devart.Shell.Common.Model
{
}
