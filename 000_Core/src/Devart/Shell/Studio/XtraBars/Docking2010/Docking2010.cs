// The namespace Devart.Shell.Studio.XtraBars.Docking2010, which 069_Devart/RP/DockManager, 071_DevartShell/Studio/Main/C8g0.d7Nt import
// while using no type of it; no file of the tree declares it, so it is kept declared here so that
// the import resolves.
namespace Devart.Shell.Studio.XtraBars.Docking2010
{
}
