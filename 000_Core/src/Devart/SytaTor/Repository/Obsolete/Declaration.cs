using Devart.Shell.Common;

namespace Devart.SytaTor.Repository.Obsolete
{
  /// <summary>
  /// A declaration of the older repository (as the query builder's function lists hold it): a name
  /// of a kind, with the dotted full name of its owner and itself.
  /// </summary>
  public class Declaration : IDeclaration
  {
    public Declaration(string name, string fullName, BitSet type)
    {
      Name = name;
      FullName = fullName ?? name;
      Type = type;
    }

    public string Name { get; private set; }

    public string FullName { get; private set; }

    public BitSet Type { get; private set; }

    public override string ToString()
    {
      return Name;
    }
  }
}
