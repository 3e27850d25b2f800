// The namespace Devart.Shell.TextEditor.Interfaces, which 072 UserSettingsService.cs and
// Studio/StudioUserSettingsController.cs (and files of 001, 004, 022, 026, 078) import while the
// shell's files use no type of it; no file of the tree holds a type there. The namespace is
// declared here so that those imports resolve (and with it Devart.Shell.TextEditor).
namespace Devart.Shell.TextEditor.Interfaces
{
}
