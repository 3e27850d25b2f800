// The namespace Devart.Shell.Interfaces, which 066_Devart/Devart/Shell/Wizards/WizardForm, 069_Devart/Devart/Shell/Studio/VisualStyleService, 071_DevartShell/OptionTreeNode, 071_DevartShell/Shell, 071_DevartShell/Studio/studioshell, 071_DevartShell/WpfVisualStyleService import
// while using no type of it; no file of the tree declares it, so it is kept declared here so that
// the import resolves.
namespace Devart.Shell.Interfaces
{
}
