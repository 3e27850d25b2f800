using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;

namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// A provider's data types: the categories each type name belongs to, and the reference to a data
  /// type written in a script (its qualified name and its size arguments).
  /// </summary>
  public class DataTypeHelper : IDataTypeHelper
  {
    private readonly Dictionary<string, string[]> categories = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

    /// <summary>Puts a type name in the named categories.</summary>
    public void AddType(string typeName, params string[] typeCategories)
    {
      categories[typeName] = typeCategories;
    }

    public bool IsInCategory(string typeName, params string[] typeCategories)
    {
      string[] own;
      return typeName != null && categories.TryGetValue(typeName, out own) && own.Any(c => typeCategories.Contains(c, StringComparer.OrdinalIgnoreCase));
    }

    public IDbObjectReference CreateTypeReference(string name, IList<string> parameters, Func<IList<string>, TextSpan, DbObjectType, string, IDbObjectReference> createReference)
    {
      return CreateTypeReference(new List<string> { name }, parameters, createReference);
    }

    /// <summary>
    /// The reference to the type of that (qualified) name, made by <paramref name="createReference"/>
    /// where given; its size arguments ("max" for the largest) are read as numbers, so one too large
    /// throws an OverflowException.
    /// </summary>
    public IDbObjectReference CreateTypeReference(IList<string> names, IList<string> parameters, Func<IList<string>, TextSpan, DbObjectType, string, IDbObjectReference> createReference)
    {
      var reference = new DataTypeReference(names.Last(), parameters == null ? new int[0] : parameters.Select(ParseSize).ToArray());
      if (createReference != null)
        reference.Parent = createReference(names, null, DbObjectType.DataType, "DataType");
      return reference;
    }

    private static int ParseSize(string size)
    {
      return string.Equals(size.Trim(), "max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(size.Trim());
    }
  }
}
