using System;
using System.Collections.Generic;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor
{
  /// <summary>
  /// A named thing of the completion engine (a database, table, column, variable, alias...): its kind as a mask,
  /// its owner, where it is declared, and its properties.
  /// </summary>
  public interface IDeclaration : ICloneable
  {
    string Name { get; }

    BitSet Type { get; }

    IDeclaration Parent { get; }

    ILocation Location { get; }

    string Description { get; }

    Devart.Windows.Forms.Drawing.ImageResource Image { get; }

    Devart.Windows.Forms.Drawing.ImageResource Overlay { get; }

    string Details { get; }

    /// <summary>A member list's order among equal matches: the higher first.</summary>
    int Priority { get; }

    bool ApplicableForCompletion { get; }

    /// <summary>The name to insert in place of Name, or null.</summary>
    string CompletionAlias { get; }

    IDeclarationProperties Properties { get; }

    T GetProperty<T>(string name);

    bool CheckPropertyStatus(string name, PropertyStatus status);

    /// <summary>The names from the outermost owner down to this declaration; owners that the map holds as defaults are left out.</summary>
    List<string> GetFullName(IDefaultNameMap map);

    void CopyMembers(IDeclaration source);

    DeclarationUpdateInfo GetUpdateInfo(DeclarationUpdateReason reason, BitSet mask);
  }
}
