/*
 * Dialog page with no members of its own, whose attributes supply its formatting group name and
 * GUID and its COM GUID.
 */
using System;
using System.Runtime.InteropServices;
using Devart.SytaTor.SqlServer.Vs;
using Devart.Shell;

 
#pragma warning disable 0168

[FormattingGroup("PageFormattingProfile", "54D29E63-FAD2-43FB-9B31-C40D068D9F9B")]
[Guid("A5D4A74C-E37C-4D4B-9EAA-B5D15A915624")]
class FormattingPage: VsDialogPageEx
{
#pragma warning restore 0168
}
