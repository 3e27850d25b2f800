using Devart.Shell.Common;

namespace Devart.SytaTor.Repository.Obsolete
{
  /// <summary>
  /// A declaration of the older repository, as an explorer node may still carry it: its name, its
  /// dotted full name and its kind (DeclarationType.ToNewDeclarationType gives the current kind).
  /// </summary>
  public interface IDeclaration
  {
    string Name { get; }

    string FullName { get; }

    BitSet Type { get; }
  }
}
