// The namespace Devart.Shell.Common.Text.Interfaces, which 071 FindResultsControl.2.cs imports. The
// text editor types it uses from there (ITextEditorEx, IStringListEx, CaretPositionChangedEventArgs)
// stand in Devart.Shell, where the other parts' uses of them look; the namespace is kept declared
// here so that the import still resolves.
namespace Devart.Shell.Common.Text.Interfaces
{
}
