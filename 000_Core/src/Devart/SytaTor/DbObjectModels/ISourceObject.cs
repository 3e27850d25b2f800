namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// A model that has a source text of its own (a routine, a view, a trigger), whose text the script
  /// object builder takes from the script once the object's location is known.
  /// </summary>
  public interface ISourceObject
  {
  }
}
