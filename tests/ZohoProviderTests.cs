using System;
using System.Data.Common;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // The Zoho provider's connection string (107's ZohoConnectionStringBuilder), as a connection reads it.
  public class ZohoProviderTests
  {
    static DbConnectionStringBuilder Builder(string connectionString)
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.Zoho.ZohoConnectionStringBuilder", true);
      return (DbConnectionStringBuilder)Activator.CreateInstance(type, connectionString);
    }

    static object Version(DbConnectionStringBuilder builder)
    {
      return builder.GetType().GetProperty("APIVersion").GetValue(builder).ToString();
    }

    [Fact]
    public void ApiVersionSetOnABuilderIsReadBackFromItsConnectionString()
    {
      DbConnectionStringBuilder builder = Builder("Domain=127.0.0.1:8080;Client Id=c");
      Assert.Equal("v1", Version(builder));
      builder.GetType().GetProperty("APIVersion").SetValue(builder, Enum.Parse(builder.GetType().GetProperty("APIVersion").PropertyType, "v2"));
      DbConnectionStringBuilder copy = Builder(builder.ConnectionString);
      Assert.Equal("v2", Version(copy));
      Assert.Equal("127.0.0.1:8080", copy.GetType().GetProperty("Domain").GetValue(copy));
      Assert.Equal("v2", Version(Builder("API Version=ver2.0")));
      Assert.ThrowsAny<Exception>(() => Builder("API Version=3"));
    }
  }
}
