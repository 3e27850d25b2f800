/*
 * Registers an options page under a fixed COM GUID that hosts the general text-editor formatting
 * options control.
 */
using System.Runtime.InteropServices;
using Devart.SytaTor;
using Devart.Shell;

[Guid("BAD82352-5459-4749-B26C-C3891534948A")]
[OptionsPageControl(typeof(TextEditorFormattingGeneralOptions))]
internal class SummaryOptionsPage : VsDialogPage
{
}
