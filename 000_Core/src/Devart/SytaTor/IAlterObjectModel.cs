using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// A model that alters other objects (an ALTER statement, a grant): it is added to each of its
  /// targets, and its action tells whether the target is to be bound again.
  /// </summary>
  public interface IAlterObjectModel : IDbObjectModel
  {
    IEnumerable<IDbObjectReference> Targets { get; }

    Func<IDbObjectModel, AlterActionType> AlterAction { get; set; }
  }
}
