// The namespace Devart.Shell.IdeServices, which 070 RestoreDocumentsOptionsPage.cs imports. Its only
// type, ShortcutListViewItem (070_Devart/src/Devart/Shell/IdeServices/ShortcutListViewItem.cs), is
// left out; the namespace is kept declared here so that the import still resolves.
namespace Devart.Shell.IdeServices
{
}
