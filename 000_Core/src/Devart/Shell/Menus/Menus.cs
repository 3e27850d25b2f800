// The namespace Devart.Shell.Menus, which 069_Devart/Devart/Shell/CommandBarControlTypeEx, 069_Devart/Devart/Shell/MenuViewsHandler import
// while using no type of it; no file of the tree declares it, so it is kept declared here so that
// the import resolves.
namespace Devart.Shell.Menus
{
}
