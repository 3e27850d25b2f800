/*
 * Looks up localized strings for connection-string settings of the Redshift SSIS components from
 * the Devart.SSIS.Redshift.ResourceStrings resource in this assembly. Each property fetches its
 * string by a fixed key through one shared ResourceManager, which is created on first use, and
 * passes the culture held in resourceCulture. The keys fall into three groups: general
 * DbConnectionString settings, PostgreSQL-specific PgSqlConnectionString settings, and
 * RedshiftConnectionString settings for AWS credentials and the S3 bucket.
 */
using System.Globalization;
using System.Resources;

namespace Devart.SSIS.Redshift
{
  /// <summary>
  /// A strongly-typed resource class, for looking up localized strings, etc.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  internal class ResourceStrings
  {
    /// <summary>
    /// Created by GetResourceManager on first use and then reused for every lookup.
    /// </summary>
    private static global::System.Resources.ResourceManager resourceMan;

    /// <summary>
    /// Null until SetCulture is called, and ResourceManager.GetString treats a null culture as the
    /// current UI culture.
    /// </summary>
    private static global::System.Globalization.CultureInfo resourceCulture;

    /// <summary>
    /// Every other member is static, so lookups need no instance.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal ResourceStrings()
    {
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager GetResourceManager()
    {
      // The manager is built on the first call, and later calls return the same instance.
      if (object.ReferenceEquals(resourceMan, null))
      {
        global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Devart.SSIS.Redshift.ResourceStrings", typeof(ResourceStrings).Assembly);
        resourceMan = temp;
      }
      return resourceMan;
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo GetCulture()
    {
      // Returns the culture set through SetCulture, or null when none has been set.
      return resourceCulture;
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static void SetCulture(global::System.Globalization.CultureInfo value)
    {
      // The field is static, so this changes the culture for all later lookups through every
      // property; setting null returns to the current UI culture.
      resourceCulture = value;
    }

    /// <summary>
    /// This property and the DbConnectionString ones after it drop the Db prefix and the underscore
    /// from their keys. GetString returns null when a key has no entry for the chosen culture or
    /// any of its fallbacks.
    /// </summary>
    internal static string ConnectionStringAutoCommit
    {
      get
      {
        return GetResourceManager().GetString("DbConnectionString_AutoCommit", resourceCulture);
      }
    }

    internal static string ConnectionStringCharSet
    {
      get
      {
        return GetResourceManager().GetString("DbConnectionString_CharSet", resourceCulture);
      }
    }

    internal static string ConnectionStringConnectionString
    {
      get
      {
        return GetResourceManager().GetString("DbConnectionString_ConnectionString", resourceCulture);
      }
    }

    internal static string ConnectionStringConnectionTimeout
    {
      get
      {
        return GetResourceManager().GetString("DbConnectionString_ConnectionTimeout", resourceCulture);
      }
    }

    internal static string ConnectionStringDatabase
    {
      get
      {
        return GetResourceManager().GetString("DbConnectionString_Database", resourceCulture);
      }
    }

    internal static string ConnectionStringDefaultCommandTimeout
    {
      get
      {
        return GetResourceManager().GetString("DbConnectionString_DefaultCommandTimeout", resourceCulture);
      }
    }

    internal static string ConnectionStringHost
    {
      get
      {
        return GetResourceManager().GetString("DbConnectionString_Host", resourceCulture);
      }
    }

    internal static string ConnectionStringInitialSchema
    {
      get
      {
        return GetResourceManager().GetString("DbConnectionString_InitialSchema", resourceCulture);
      }
    }

    internal static string ConnectionStringPassword
    {
      get
      {
        return GetResourceManager().GetString("DbConnectionString_Password", resourceCulture);
      }
    }

    internal static string ConnectionStringPort
    {
      get
      {
        return GetResourceManager().GetString("DbConnectionString_Port", resourceCulture);
      }
    }

    internal static string ConnectionStringProtocol
    {
      get
      {
        return GetResourceManager().GetString("DbConnectionString_Protocol", resourceCulture);
      }
    }

    internal static string ConnectionStringServerVersion
    {
      get
      {
        return GetResourceManager().GetString("DbConnectionString_ServerVersion", resourceCulture);
      }
    }

    internal static string ConnectionStringUnicode
    {
      get
      {
        return GetResourceManager().GetString("DbConnectionString_Unicode", resourceCulture);
      }
    }

    internal static string ConnectionStringUserId
    {
      get
      {
        return GetResourceManager().GetString("DbConnectionString_UserId", resourceCulture);
      }
    }

    /// <summary>
    /// The PgSqlString properties read keys starting with PgSqlConnectionString_, covering provider
    /// options such as KeepAlive and UnpreparedExecute, with the same shared culture.
    /// </summary>
    internal static string PgSqlStringAllowDateTimeOffset
    {
      get
      {
        return GetResourceManager().GetString("PgSqlConnectionString_AllowDateTimeOffset", resourceCulture);
      }
    }

    internal static string PgSqlStringApplicationName
    {
      get
      {
        return GetResourceManager().GetString("PgSqlConnectionString_ApplicationName", resourceCulture);
      }
    }

    internal static string PgSqlStringDefaultFetchAll
    {
      get
      {
        return GetResourceManager().GetString("PgSqlConnectionString_DefaultFetchAll", resourceCulture);
      }
    }

    internal static string PgSqlStringForceIPv4
    {
      get
      {
        return GetResourceManager().GetString("PgSqlConnectionString_ForceIPv4", resourceCulture);
      }
    }

    internal static string PgSqlStringIgnoreUnnamedParameters
    {
      get
      {
        return GetResourceManager().GetString("PgSqlConnectionString_IgnoreUnnamedParameters", resourceCulture);
      }
    }

    internal static string PgSqlStringIntegratedSecurity
    {
      get
      {
        return GetResourceManager().GetString("PgSqlConnectionString_IntegratedSecurity", resourceCulture);
      }
    }

    internal static string PgSqlStringJoinStatementNotices
    {
      get
      {
        return GetResourceManager().GetString("PgSqlConnectionString_JoinStatementNotices", resourceCulture);
      }
    }

    internal static string PgSqlStringKeepAlive
    {
      get
      {
        return GetResourceManager().GetString("PgSqlConnectionString_KeepAlive", resourceCulture);
      }
    }

    internal static string PgSqlStringTransactionErrorBehavior
    {
      get
      {
        return GetResourceManager().GetString("PgSqlConnectionString_TransactionErrorBehavior", resourceCulture);
      }
    }

    internal static string PgSqlStringUnpreparedExecute
    {
      get
      {
        return GetResourceManager().GetString("PgSqlConnectionString_UnpreparedExecute", resourceCulture);
      }
    }

    /// <summary>
    /// The Redshift properties return whatever the resource holds for each key, not values read
    /// from a connection. Their names differ from their keys by more than a prefix:
    /// RedshiftStringAccessKeyId reads AWSAccessKeyID, so search by key when renaming resources.
    /// </summary>
    internal static string RedshiftStringAccessKeyId
    {
      get
      {
        return GetResourceManager().GetString("RedshiftConnectionString_AWSAccessKeyID", resourceCulture);
      }
    }

    internal static string RedshiftStringSecretKey
    {
      get
      {
        return GetResourceManager().GetString("RedshiftConnectionString_AWSSecretKey", resourceCulture);
      }
    }

    internal static string RedshiftStringSecurityToken
    {
      get
      {
        return GetResourceManager().GetString("RedshiftConnectionString_AWSSecurityToken", resourceCulture);
      }
    }

    internal static string RedshiftStringS3Bucket
    {
      get
      {
        return GetResourceManager().GetString("RedshiftConnectionString_S3Bucket", resourceCulture);
      }
    }

    internal static string RedshiftStringS3BucketRegion
    {
      get
      {
        return GetResourceManager().GetString("RedshiftConnectionString_S3BucketRegion", resourceCulture);
      }
    }
  }
}
