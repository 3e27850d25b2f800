namespace Devart.Data.Salesforce {
    using System.Globalization;
    using System.Reflection;
    using System.Resources;

    internal class SalesforceLoaderMessages {
        internal const string SalesforceLoader_MarkColumnAsExternalId = "SalesforceLoader_MarkColumnAsExternalId";

        internal const string ColumnNotExternalId = "SalesforceLoader_ColumnNotExternalId";

        internal const string ColumnNotFKColumn = "SalesforceLoader_ColumnNotFKColumn";

        internal const string ColumnNotLookupId = "SalesforceLoader_ColumnNotLookupId";

        internal const string OpenFailed = "SalesforceLoader_OpenFailed";

        internal const string CloseFailed = "SalesforceLoader_CloseFailed";

        internal const string GetResultsInvalidState = "SalesforceLoader_GetResultsInvalidState";

        internal const string CallingMethod = "SalesforceLoader_CallingMethod";

        internal const string GetResultsInvalidBatch = "SalesforceLoader_GetResultsInvalidBatch";

        internal const string GetResultsFailed = "SalesforceLoader_GetResultsFailed";

        internal const string GetIDsInvalidState = "SalesforceLoader_GetIDsInvalidState";

        internal const string GetIDsFailed = "SalesforceLoader_GetIDsFailed";

        internal const string NextRowFailed = "SalesforceLoader_NextRowFailed";

        internal const string ChangingProperty = "SalesforceLoader_ChangingProperty";

        internal const string BulkLoadFailed = "SalesforceLoader_BulkLoadFailed";

        private static ResourceManager resourceMan;

        static SalesforceLoaderMessages() {
            Assembly assembly = Assembly.GetExecutingAssembly();
            if (resourceMan == null)
                resourceMan = new ResourceManager("Devart.Data.Salesforce.Strings", assembly);
        }

        internal static string GetMessage(string name) {
            string message = "";
            if (resourceMan != null)
                message = resourceMan.GetString(name, CultureInfo.InvariantCulture);
            return message;
        }

        internal static string GetFormattedMessage(string name, object arg) {
            return string.Format(GetMessage(name), arg);
        }
    }
}
