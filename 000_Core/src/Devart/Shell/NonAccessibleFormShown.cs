namespace Devart.Shell
{
  /// <summary>
  /// Published by a popup form that takes no focus when it is shown; the sender is its
  /// accessible object. Built with 022 only.
  /// </summary>
  public class NonAccessibleFormShown : CompositePresentationEvent<NonAccessibleFormVisibilityChangedEventArgs>
  {
    public void Publish(object sender, NonAccessibleFormVisibilityChangedEventArgs e)
    {
      Publish(e);
    }
  }
}
