// The namespace Devart.Shell.Interfaces.Compare, which 065_Devart/Shell/Compare/CodeCompareCloseEventArgs,
// 065_Devart/Shell/Compare/ConflictBlock and 075_Devart's TextCompare files import; 065's files use
// no type of it and no file of the tree declares it, so it is kept declared here so that the
// import resolves.
namespace Devart.Shell.Interfaces.Compare
{
}
