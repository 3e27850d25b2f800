namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// A model whose members are to be loaded up (described) on demand.
  /// </summary>
  public class ModelLoadUpInfo
  {
    public ModelLoadUpInfo(IDbObjectModel model)
    {
      Model = model;
    }

    public IDbObjectModel Model { get; private set; }

    /// <summary>The contents to load up beside the model's members (its scripts).</summary>
    public System.Collections.Generic.List<ModelLoadUpCriteria> Criteria { get; } = new System.Collections.Generic.List<ModelLoadUpCriteria>();

    public void Add(ModelLoadUpCriteria criteria) => Criteria.Add(criteria);
  }
}
