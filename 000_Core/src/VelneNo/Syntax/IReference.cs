namespace VelneNo.Syntax
{
  /// <summary>
  /// One assembly reference of a snippet's data (ReferenceEntry implements it): the target it
  /// points at, copied from one snippet's data to another's.
  /// </summary>
  internal interface IReference
  {
    ReferenceTarget Target();

    void Target(ReferenceTarget value);
  }
}
