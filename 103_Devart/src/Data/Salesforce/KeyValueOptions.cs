/*
 * Plain holder of one key, its value and two flags, IsEnabled and IsDefault; it does no checking,
 * and each field stays null or false until code in the assembly sets it.
 */
namespace Devart.Data.Salesforce
{
  internal sealed class KeyValueOptions
  {
    private string key;
    private string value;
    private bool isEnabled;
    private bool isDefault;
    public string Key
    {
      get => this.key;
      internal set => this.key = value;
    }
    public string Value
    {
      get => this.value;
      internal set => this.value = value;
    }
    public bool IsEnabled
    {
      get => this.isEnabled;
      internal set => this.isEnabled = value;
    }
    public bool IsDefault
    {
      get => this.isDefault;
      internal set => this.isDefault = value;
    }
  }
}
