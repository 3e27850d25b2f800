/*
 * Pairs a login name on the source with an optional destination name for the copy-logins step;
 * ReadCopyLogins fills one per name attribute.
 */
namespace TransferDatabaseBatch
{
  internal class LoginMapping
  {
    private string sourceName;
    public string SourceName {
      get {
        return sourceName;
      }

      set {
        sourceName = value;
      }
    }

    private string destinationName;
    public string DestinationName {
      get {
        return destinationName;
      }

      set {
        destinationName = value;
      }
    }

    private bool isSelected;
    public bool IsSelected {
      get {
        return isSelected;
      }

      set {
        isSelected = value;
      }
    }

    public LoginMapping()
    {
    }

    /// <summary>
    /// Two mappings are equal only when both names match exactly (ordinal, case-sensitive string
    /// comparison) and IsSelected is the same.
    /// </summary>
    public override bool Equals(object obj)
    {
      var other = obj as LoginMapping;
      return (other != null) && ((SourceName == other.SourceName) && ((DestinationName == other.DestinationName) && ((IsSelected == other.IsSelected))));
    }
  }
}
