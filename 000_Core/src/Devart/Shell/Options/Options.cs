// The namespace Devart.Shell.Options, which 15 files of the parts import (071 OptionsService.cs and
// ShellOptionGroupProvider.cs, 070 ConsoleErrorReportService.cs, 078 VsShell.cs, 002/004/022/025/
// 026/037/077). Its only type, Devart.Shell.Options.Options (070_Devart/src/Devart/Shell/Options/
// Options.cs), is another version of the option service and is left out; the namespace is kept
// declared here so that those imports still resolve.
namespace Devart.Shell.Options
{
}
