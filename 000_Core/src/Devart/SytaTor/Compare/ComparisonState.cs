namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// The state of a compared pair of database objects, as the schema compare (SchemaComparison) gives it and the
  /// source control part reads it (020's ComparisonObject: an object on one side only, changed or the same).
  /// A two-way compare gives Equal, NotEqual, NotImplemented (only in the source) or DropDestination (only in the
  /// target); the other names are the same four. The source control's three-way compare and its view add the rest.
  /// </summary>
  public enum ComparisonState
  {
    Identical,
    Different,
    SourceOnly,
    TargetOnly,
    Equal = Identical,
    NotEqual = Different,
    NotImplemented = SourceOnly,
    DropDestination = TargetOnly,
    Modified = 4,
    Updated,
    IdenticalSchemaOnly,
    IdenticalDataOnly,
    Source,
    Target,
    SourceTarget,
    BothChangedSource,
    BothChangedDifferent,
    SourceChangedTargetDropped,
    TargetChangedSourceDropped
  }
}
