using System;
using Devart.SytaTor;
using Xunit;

namespace Tests
{
  public class ConnectionCreationTests
  {
    // The schema export wizard reads a template's connection string with CheckConnectionStringCapability and shows an
    // ArgumentException as "invalid template file": a string that no builder reads, or none, must fail before any
    // connection is looked up or made.
    [Theory]
    [InlineData("Data Source=srv;Initial Catalog")]
    [InlineData("")]
    public void CreateConnection_RejectsAnUnreadableConnectionString(string connectionString)
    {
      Assert.ThrowsAny<ArgumentException>(() => SytaTorUtils.CreateConnection(Guid.NewGuid(), Guid.Empty, "backup.xml", null,
        connectionString, "name", ConnectionCreationOptions.CheckConnectionStringCapability | ConnectionCreationOptions.StorePassword, false));
    }
  }
}
