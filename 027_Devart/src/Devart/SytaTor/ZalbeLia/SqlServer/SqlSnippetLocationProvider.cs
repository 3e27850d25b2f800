/*
 * Identifies SQL Server snippets by pairing the shared SQL provider id with the provider name
 * "SqlServer".
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using System;

    using Devart.SytaTor.ZalbeLia;

    internal sealed class SqlSnippetLocationProvider : SnippetLocationProvider
    {
        public override Guid ProviderId => Devart.Shell.Constants.SqlProviderId;

        protected override string ProviderName => "SqlServer";
    }
}
