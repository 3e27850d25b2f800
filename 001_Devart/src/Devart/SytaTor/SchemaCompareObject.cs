/*
 * Holds one compared pair of database objects, a source and a target with a CompareState, plus
 * static helpers that turn a table comparison into script text. The table helpers run two passes
 * over a source table, constraints and then indexes, and strip from one lazy clone every entity
 * the target has under the same name. The stripped table's DDL becomes the main entry, and each
 * shared entity then gets its own alter script. DictionaryToString joins such a dictionary into
 * one script.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Utils;
using Devart.Shell;

namespace Devart.SytaTor
{
  public class SchemaCompareObject : CompareObject<IDbObject>, IDependencySortProvider
  {
    public SchemaCompareObject(IDbObject source, IDbObject target, CompareState state)
      : base(source, target)
    {
      this.State = state;
    }

    /// <summary>
    /// Joins the non-empty values in the dictionary's enumeration order, one per line, so skipped
    /// values leave no blank lines. With trimLastSemicolon only one final ';' goes: "A;", "" and
    /// "B;" give "A;", a newline, then "B".
    /// </summary>
    internal static string DictionaryToString(Dictionary<IDbObject, string> scriptDictionary, bool trimLastSemicolon)
    {
      StringBuilder sb = new StringBuilder();
      foreach (KeyValuePair<IDbObject, string> scriptItem in scriptDictionary)
      {
        if (string.IsNullOrEmpty(scriptItem.Value))
          continue;

        if (sb.Length > 0)
          sb.Append(Environment.NewLine);
        sb.Append(scriptItem.Value);
      }

      if (trimLastSemicolon && sb.Length > 0 && sb[sb.Length - 1] == ';')
        sb.Length -= 1;

      return sb.ToString();
    }

    internal static Dictionary<IDbObject, string> BuildTableDiscrepancyDictionary(DbTable source, DbTable target, IOptionGroup options, IServerInformation serverInfo)
    {
      return BuildTableDiscrepancyDictionary(true, source, target, options, serverInfo);
    }

    /// <summary>
    /// Target form: the main script is keyed by target, a target constraint or index with no
    /// same-named source entity gets an empty string, and shared entities are keyed by the target
    /// entity.
    /// </summary>
    internal static Dictionary<IDbObject, string> BuildTableToTargetDiscrepancyDictionary(DbTable source, DbTable target, IOptionGroup options, IServerInformation serverInfo)
    {
      return BuildTableDiscrepancyDictionary(false, source, target, options, serverInfo);
    }

    /// <summary>
    /// Every result holds Skip, and values are combined as flags. A null object allows Skip, Insert
    /// and Drop. InSource adds Insert and Different adds Update, so Different gives Skip|Update.
    /// The three target-side states add Drop only when Source is null, and any other state leaves
    /// Skip alone.
    /// </summary>
    internal static UpdateOperation GetAvailableUpdateOperations(SchemaCompareObject obj)
    {
      UpdateOperation allowedOperations = UpdateOperation.Skip;

      if (obj == null)
      {
        allowedOperations |= UpdateOperation.Skip;
        allowedOperations |= UpdateOperation.Insert;
        allowedOperations |= UpdateOperation.Drop;
        return allowedOperations;
      }

      switch (obj.State)
      {
        case CompareState.InTarget:
        case CompareState.Inconsistent:
        case CompareState.SupportedInTargetOnly:
          if (obj.Source == null)
            allowedOperations |= UpdateOperation.Drop;
          break;
        case CompareState.InSource:
          allowedOperations |= UpdateOperation.Insert;
          break;
        case CompareState.Different:
          allowedOperations |= UpdateOperation.Update;
          break;
      }

      return allowedOperations;
    }

    private static Dictionary<IDbObject, string> BuildTableDiscrepancyDictionary(bool FromSourceToTarget, DbTable source, DbTable target, IOptionGroup options, IServerInformation serverInfo)
    {
      Dictionary<IDbObject, string> discrepancies = new Dictionary<IDbObject, string>();
      Dictionary<IDbObject, IDbObject> constraints = null, indeces = null;
      // The index pass receives the clone made by the constraint pass, so both removals land on
      // one table, and each pass fills its own map.
      DbTable table = BuildTableDiscrepancyDictionaryPartition(FromSourceToTarget, discrepancies, source, target, true, null, ref constraints);
      table = BuildTableDiscrepancyDictionaryPartition(FromSourceToTarget, discrepancies, source, target, false, table, ref indeces);

      // When nothing was shared no clone exists, and the source table's own DDL is used.
      discrepancies[FromSourceToTarget ? source : target] =
        (table == null) ? ((DbObject)source).GetDdlText(options, serverInfo) : table.GetDdlText(options, serverInfo);

      if (table != null)
      {
        DbTable loadedObject = (DbTable)table.Clone();

        if (constraints != null)
          BuildTableDiscrepancyDictionaryPartitionCollection(discrepancies, constraints, table, loadedObject, loadedObject.Constraints, options, serverInfo);

        if (indeces != null)
          BuildTableDiscrepancyDictionaryPartitionCollection(discrepancies, indeces, table, loadedObject, loadedObject.Indexes, options, serverInfo);
      }

      return discrepancies;
    }

    /// <summary>
    /// Each shared entity is added to the clone's collection and scripted with GetAlterText against
    /// the stripped table under the map's value, then removed, so each script covers that entity
    /// alone.
    /// </summary>
    private static void BuildTableDiscrepancyDictionaryPartitionCollection(Dictionary<IDbObject, string> 
      discrepancies, Dictionary<IDbObject, IDbObject> collection, DbTable tableWithAbsentCollectionEntities, 
      DbTable tableContainingCollectionEntities, IList tableContainaingCollNonchangedEntities, IOptionGroup options, IServerInformation serverInfo)
    {
      foreach (KeyValuePair<IDbObject, IDbObject> collectionPair in collection)
      {
        tableContainaingCollNonchangedEntities.Add(collectionPair.Key);
        discrepancies[collectionPair.Value] = tableContainingCollectionEntities.GetAlterText(tableWithAbsentCollectionEntities, options, serverInfo);
        tableContainaingCollNonchangedEntities.Remove(collectionPair.Key);
      }
    }

    /// <summary>
    /// Walks the target's constraints, or its indexes when constraintOrIndexPartition is false, and
    /// removes each same-named source entity from a clone of source that is made on the first
    /// match. It returns resultTable unchanged when nothing matched.
    /// </summary>
    private static DbTable BuildTableDiscrepancyDictionaryPartition(bool FromSourceToTarget,
      Dictionary<IDbObject, string> discrepancies, DbTable source, DbTable target,
      bool constraintOrIndexPartition, DbTable resultTable, ref Dictionary<IDbObject, IDbObject> diffObjects)
    {
      DbObjectCollection sourceCollection = constraintOrIndexPartition ? source.Constraints : source.Indexes;
      DbObjectCollection targetCollection = constraintOrIndexPartition ? target.Constraints : target.Indexes;
      
      foreach (IDbObject item in targetCollection)
      {
        if (item.Location == null)
          continue;

        int idx = sourceCollection.IndexOf(item.Name);
        
        if (idx == -1)
        {
          if (!FromSourceToTarget)
            discrepancies[item] = string.Empty;
          
          continue;
        }

        IDbObject objToAdd;
        objToAdd = sourceCollection[idx];

        if (resultTable == null)
          resultTable = (DbTable)((DbObject)source).Clone();

        DbObjectCollection resColl = constraintOrIndexPartition ? resultTable.Constraints : resultTable.Indexes;
        idx = resColl.IndexOf(objToAdd.Name);

        // The source primary key goes through DeletePrimaryKey, and an index goes through
        // DeleteIndex plus a refresh of column uniqueness. Any other constraint is removed by its
        // position in the clone.
        if (constraintOrIndexPartition && source.PrimaryKey == objToAdd)
          resultTable.DeletePrimaryKey();
        else if (!constraintOrIndexPartition)
        {
          resultTable.DeleteIndex(objToAdd.Name);
          resultTable.UpdateColumnsUnique(true, true);
        }
        else
          resColl.RemoveAt(idx);

        if (diffObjects == null)
          diffObjects = new Dictionary<IDbObject, IDbObject>();

        // The key is the source entity, and the value chooses which side's entity keys the alter
        // script.
        diffObjects[objToAdd] = FromSourceToTarget ? objToAdd : item;
      }

      return resultTable;
    }

    #region IDependencySortProvider Members
    public IDbObject SortEntity
    {
      get
      {
        // Pairs without a source, or left out of the script, offer nothing to the dependency sort.
        if (this.Source == null || !this.IncludeInScript)
          return null;
        
        return this.Source;
      }
    }
    #endregion
    
    public object Clone()
    {
      DbObject source = this.Source != null ? (DbObject) (this.Source as DbObject).Clone() : null;

      DbObject target = this.Target != null ? (DbObject) (this.Target as DbObject).Clone() : null;
      SchemaCompareObject obj = new SchemaCompareObject(source, target, this.State);

      obj.IncludeInScript = this.IncludeInScript;
      obj.WarningMessage = this.WarningMessage;
      return obj;
    }
  }
}
