namespace Devart.SytaTor
{
  /// <summary>
  /// Marks a control that edits one kind of repository link in the repository editor dialog; the dialog reaches its
  /// view model through IViewModelHolder, nothing calls members through this contract.
  /// </summary>
  internal interface IRepositoryEditor
  {
  }
}
