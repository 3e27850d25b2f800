using Devart.Shell;

/// <summary>
/// Represents shell filter usages.
/// </summary>
internal sealed class FileDialogFilter
{
  /// <summary>
  /// Set only through the constructor. FactoryRegistration.AddFilter keeps its list sorted by
  /// priority at insertion time, which relies on the priority never changing.
  /// </summary>
  private string name;
  private int priority;
  /// <summary>
  /// Usages holds flags, and combinations are stored as given.
  /// </summary>
  private FilterUsages usages;

  /// <summary>
  /// Initializes a new instance of the <c>FileDialogFilter</c> class.
  /// </summary>
  /// <param name="name">Filter name.</param>
  /// <param name="priority">Filter priority.</param>
  /// <param name="usages"><c>FilterUsages</c> flags.</param>
  public FileDialogFilter(string name, int priority, FilterUsages usages)
  {
    this.SetName(name);
    this.SetPriority(priority);
    this.SetUsages(usages);
  }

  /// <summary>
  /// Gets filter name.
  /// </summary>
  /// <value>The filter name.</value>
  public string GetName()
  {
    return this.name;
  }

  /// <summary>
  /// Sets filter name.
  /// </summary>
  /// <value>Filter name.</value>
  private void SetName(string value)
  {
    this.name = value;
  }

  /// <summary>
  /// Gets filter priority.
  /// </summary>
  /// <value>Filter priority.</value>
  public int GetPriority()
  {
    return this.priority;
  }

  /// <summary>
  /// Sets filter priority.
  /// </summary>
  /// <value>Filter priority.</value>
  private void SetPriority(int value)
  {
    this.priority = value;
  }

  /// <summary>
  /// Gets filter flags.
  /// </summary>
  /// <value>Filter flags.</value>
  public FilterUsages GetUsages()
  {
    return this.usages;
  }

  /// <summary>
  /// Sets filter flags.
  /// </summary>
  /// <value>Filter flags.</value>
  private void SetUsages(FilterUsages value)
  {
    this.usages = value;
  }
}
