namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>A named job that is an action of its own, run by the executor through Execute.</summary>
  public interface INamedAction : INamedJob
  {
    void Execute();
  }
}
