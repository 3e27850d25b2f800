namespace Devart.ComponentModel.Data
{
  /// <summary>
  /// The base of the studio's data objects shown in views (a profiler history's tree nodes, a snippet's literals):
  /// a bindable model.
  /// </summary>
  public class ModelObject : BindableBase
  {
  }
}
