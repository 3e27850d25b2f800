/// <summary>
/// Gives read-only access to the connection view model held by the implementing type.
/// </summary>
internal interface IViewModelHolder
{
  ConnectionTesting.ConnectionViewModelBase ViewModel { get; }
}
