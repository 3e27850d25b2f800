namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// What is to be loaded up for a model beside its members: a kind of content (its scripts) and which of it (the
  /// script generator's statement, as a byte).
  /// </summary>
  public class ModelLoadUpCriteria
  {
    public ModelContentType ContentType { get; set; }

    public byte Content { get; set; }
  }
}
