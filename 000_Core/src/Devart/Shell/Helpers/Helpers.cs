// The namespace Devart.Shell.Helpers, which 071 FindReplaceProgressForm.cs, 072 UserSettingsService.cs
// and Studio/StudioUserSettingsController.cs (and 004 CriteriaEditorControlViewInfo.cs) import
// while using no type of it; no file of the tree holds a type there. The namespace is declared
// here so that those imports resolve.
namespace Devart.Shell.Helpers
{
}
