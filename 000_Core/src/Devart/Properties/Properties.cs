// The namespace Devart.Properties, which 071_DevartShell/Studio/studioshell imports
// while using no type of it; no file of the tree declares it, so it is kept declared here so that
// the import resolves.
namespace Devart.Properties
{
}
