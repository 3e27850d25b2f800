namespace Devart.Common
{
  /// <summary>
  /// The providers' message lookup by key (097's OracleErrorMessages holds the keys). The resource
  /// table it reads is not in the tree, so a message is made from its key alone, with the arguments
  /// that a formatted message takes after it.
  /// </summary>
  internal class ResourceLookup
  {
    public static string GetString(string key)
    {
      return key;
    }

    public static string a(string key)
    {
      return GetString(key);
    }

    public static string a(string key, params object[] args)
    {
      return args == null || args.Length == 0 ? GetString(key) : GetString(key) + " " + string.Join(" ", args);
    }
  }
}
