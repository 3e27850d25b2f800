namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// A trigger: the object it fires on is its "TargetObject" reference (a table or view; for a DDL
  /// trigger its parent, the database or server).
  /// </summary>
  public class TriggerModel : DbObjectModel
  {
    public TriggerModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.Trigger, name, parent, location)
    {
    }

    public IDbObjectReference Target
    {
      get { return GetReference("TargetObject"); }
      set { SetReference("TargetObject", value); }
    }

    /// <summary>When the trigger fires (FOR, AFTER, INSTEAD OF).</summary>
    public string ExecutionTime { get; set; }

    public bool Enabled { get; set; } = true;

    /// <summary>The events it fires on (INSERT, UPDATE, DELETE; a DDL trigger's events).</summary>
    public TriggerEvent ExecutionEvents { get; set; }
  }
}
