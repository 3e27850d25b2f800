using Devart.Shell.Common;

namespace Devart.SytaTor.Repository.Obsolete
{
  /// <summary>
  /// The kinds of the older repository's declarations. They are object type masks (DbObjectType) as the
  /// current kinds are (Devart.SytaTor.DeclarationRepository.DeclarationType), so a kind keeps its bits.
  /// </summary>
  public static class DeclarationType
  {
    public static BitSet ToNewDeclarationType(BitSet type)
    {
      return type ?? Devart.SytaTor.DeclarationRepository.DeclarationType.None;
    }
  }
}
