// The namespace DE.U4iA.Win, which 071_DevartShell/ErrorReport/ShellErrorHandler imports while
// using no type of it (the native and utility helpers it calls resolve in Devart.Common and
// Devart.Shell.Common.Utils); no file of the tree declares it, so it is kept declared here so that
// the import resolves.
namespace DE.U4iA.Win
{
}
