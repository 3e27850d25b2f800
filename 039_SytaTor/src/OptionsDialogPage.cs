/*
 * Dialog page with no members, whose attribute makes SqlServerOptionsControl its content.
 */
using System;
using Devart.Shell;
using System.Runtime.InteropServices;
using Devart.SytaTor.SqlServer.Vs;

[OptionsPageControl(typeof(SqlServerOptionsControl))]
[Guid("2F8204F7-0E0C-42C4-8DEF-238B0E3BBBD0")]
class OptionsDialogPage: VsDialogPage
{
}
