using System;
using System.Collections.Generic;
using Devart.Shell.Common;

namespace Devart.SytaTor
{
  /// <summary>A region that declarations are made in (a script, a statement, a database).</summary>
  public interface IScope
  {
    ILocation Location { get; }

    /// <summary>The declarations of this scope whose kind shares a bit with the mask.</summary>
    IList<IDeclaration> GetDeclarations(BitSet type);

    IList<IDeclaration> GetAllDeclarations();
  }
}
