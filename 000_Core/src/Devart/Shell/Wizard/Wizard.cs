// The namespace Devart.Shell.Wizard, which 071_DevartShell/AbstractDocumentService, 071_DevartShell/OptionPages/EnvShortcutOptions, 071_DevartShell/Studio/StudioDocumentWindow, 071_DevartShell/Wizards/SettingsSelectionPage.Designer, 071_DevartShell/Wizards/SettingsSelectionPage import
// while using no type of it; no file of the tree declares it, so it is kept declared here so that
// the import resolves.
namespace Devart.Shell.Wizard
{
}
