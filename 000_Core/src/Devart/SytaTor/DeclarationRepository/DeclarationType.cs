using Devart.Shell.Common;

namespace Devart.SytaTor.DeclarationRepository
{
  /// <summary>The kinds of declarations of the completion engine, as bit masks (BitSet), one bit a kind.</summary>
  public static class DeclarationType
  {
    /// <summary>A database: the owner that unqualified names of a script resolve in.</summary>
    public static readonly BitSet Database = new BitSet(1);
  }
}
