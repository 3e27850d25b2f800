using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>A provider's help for saving an edited object: rebuilds, refactoring of dependent objects, script headers.</summary>
  public interface IDbObjectEditHelper
  {
    /// <summary>Whether the provider saves source objects by its own script rather than the comparison's.</summary>
    bool CustomSaveSourceObjects { get; }

    /// <summary>Whether the change from oldObject to newObject can only be made by re-creating the object.</summary>
    bool CheckNeedRebuild(IDbObject oldObject, IDbObject newObject, ISchemaComparisonOptions options);

    /// <summary>Asks the user to agree to the rebuild; throws OperationCanceledException when refused.</summary>
    void AskCheckNeedRebuild();

    /// <summary>Whether the objects that depend on the changed one are to be changed with it (asks where needed).</summary>
    bool AskRefactorDependentObjects(IDbObject oldObject, IDbObject newObject);

    string GenerateScriptHeader(IDataConnectionSupport connectionSupport, ScriptHeaderExtensions extensions);

    /// <summary>
    /// The script of the change with the changes of the dependent objects; possibleDiffs give the
    /// script of each changed object when it is needed.
    /// </summary>
    string GetRefactorScript(IDbObject oldObject, IDbObject newObject, IList<IDbObject> dependentObjects, bool option1, bool option2, bool option3, IDictionary<IDbObject, GetScriptAction> possibleDiffs);

    /// <summary>A name for a new object (037's profiler names a missing index by it).</summary>
    string GenerateName(IDbObject dbObject);
  }
}
