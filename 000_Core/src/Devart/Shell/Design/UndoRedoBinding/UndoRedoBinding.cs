// The namespace Devart.Shell.Design.UndoRedoBinding, which 072_DevartShell/Studio/StudioUserSettingsController, 072_DevartShell/UserSettingsService import
// while using no type of it; no file of the tree declares it, so it is kept declared here so that
// the import resolves.
namespace Devart.Shell.Design.UndoRedoBinding
{
}
