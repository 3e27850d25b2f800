using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.DeclarationRepository
{
  /// <summary>The filters that the declaration search strategies put their results through (FilterResults).</summary>
  public static class DeclarationFilter
  {
    /// <summary>
    /// Drops a built-in system variable (from the built-in location) where the results also hold another declaration
    /// of that name, so that a name found both ways is listed once, as the other declaration.
    /// </summary>
    public static IList<IDeclaration> FilterBuiltInVariables(IList<IDeclaration> declarations)
    {
      if (declarations == null || declarations.Count < 2)
        return declarations;
      var otherNames = new HashSet<string>(declarations.Where(d => !IsBuiltInVariable(d) && d.Name != null).Select(d => d.Name), StringComparer.OrdinalIgnoreCase);
      if (!declarations.Any(d => IsBuiltInVariable(d) && d.Name != null && otherNames.Contains(d.Name)))
        return declarations;
      return declarations.Where(d => !(IsBuiltInVariable(d) && d.Name != null && otherNames.Contains(d.Name))).ToList();
    }

    private static bool IsBuiltInVariable(IDeclaration declaration)
    {
      return declaration.Location != null && declaration.Location.Type == LocationType.BuiltIn
        && declaration.Type != null && declaration.Type.Contains(DeclarationType.SystemVariable);
    }
  }
}
