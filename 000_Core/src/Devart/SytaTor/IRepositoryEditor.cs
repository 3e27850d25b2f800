namespace Devart.SytaTor
{
  /// <summary>
  /// Marks a control that edits one kind of repository link in the repository editor dialog; the dialog reaches its
  /// view model through IViewModelHolder, which this contract extends.
  /// </summary>
  internal interface IRepositoryEditor : global::IViewModelHolder
  {
  }
}
