// The namespace Devart.Shell.IocService, which 071_DevartShell/Wizards/MainSettingsPage, 071_DevartShell/Wizards/SaveSettingsPage import
// while using no type of it; no file of the tree declares it, so it is kept declared here so that
// the import resolves.
namespace Devart.Shell.IocService
{
}
