namespace Nw43kaEU4kxEth0OvB
{
  /// <summary>
  /// The view model holder of the repository editors under the name some of them use; the editor dialog reaches all
  /// of them through the part's IViewModelHolder.
  /// </summary>
  internal interface IViewModelHolder : global::IViewModelHolder
  {
  }
}
