// Stand-in for the types that the merge tool's COM interfaces (042's interop declarations) name:
// comparison modes, layouts, file roles and the result records of a file or folder comparison.
namespace App.Comparison
{
  public enum ComparisonMode { Text, Binary, Image }

  public enum ViewLayout { Horizontal, Vertical }

  public enum FileSpec { Path, Url }

  public struct PairInfo
  {
    public int Changes;
    public bool Same;
  }

  public struct FolderResult
  {
    public string Name;
    public int State;
  }
}

namespace Araxis.Merge65
{
  public enum MergeState { Text, Binary, Image }

  public enum PrintTarget { Printer, File }

  public enum FileRole { Left, Right, Ancestor }

  public struct FolderSummary
  {
    public string Name;
    public int State;
  }

  public struct TextSummary
  {
    public int Changes;
    public bool Same;
  }
}

namespace ComparisonModes
{
  public enum ComparisonMode { Text, Binary, Image }
}

namespace FolderResults
{
  public struct FolderResult
  {
    public string Name;
    public int State;
  }
}

namespace PairInfos
{
  public struct PairInfo
  {
    public int Changes;
    public bool Same;
  }
}
