using Devart.SytaTor;

namespace Devart.Shell.Core.Extensions
{
  /// <summary>A server's property read as the type the caller expects (the MySQL profiler's server type).</summary>
  public static class ServerInformationExtensions
  {
    public static T GetProperty<T>(this IServerInformation serverInformation, string propertyName)
    {
      object value = serverInformation.GetProperty(propertyName);
      return value is T ? (T)value : default(T);
    }
  }
}
