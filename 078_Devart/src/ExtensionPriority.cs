/// <summary>
/// Represents a name with its index.
/// </summary>
internal sealed class ExtensionPriority
{
  /// <summary>
  /// Both values are set only through the constructor, so an alias added to a FactoryRegistration
  /// cannot change afterwards.
  /// </summary>
  private string name;
  private int index;

  /// <summary>
  /// Initializes a new instance of the <c>ExtensionPriority</c> class.
  /// </summary>
  /// <param name="name">The name.</param>
  /// <param name="index">The index.</param>
  public ExtensionPriority(string name, int index)
  {
    this.SetName(name);
    this.SetIndex(index);
  }

  /// <summary>
  /// Gets the name.
  /// </summary>
  /// <value>The name.</value>
  public string GetName()
  {
    return this.name;
  }

  /// <summary>
  /// Sets the name.
  /// </summary>
  /// <value>The name.</value>
  private void SetName(string value)
  {
    this.name = value;
  }

  /// <summary>
  /// Gets the index.
  /// </summary>
  /// <value>The index.</value>
  public int GetIndex()
  {
    return this.index;
  }

  /// <summary>
  /// Sets the index.
  /// </summary>
  /// <value>The index.</value>
  private void SetIndex(int value)
  {
    this.index = value;
  }
}
