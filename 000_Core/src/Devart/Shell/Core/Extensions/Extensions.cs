// The namespace Devart.Shell.Core.Extensions, which 069_Devart/RP/DesignerBinding, 071_DevartShell/TargetTracker import
// while using no type of it; no file of the tree declares it, so it is kept declared here so that
// the import resolves.
namespace Devart.Shell.Core.Extensions
{
}
