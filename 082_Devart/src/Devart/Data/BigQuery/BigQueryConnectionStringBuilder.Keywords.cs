/*
 * Builds the two static lookup tables that the BigQuery connection string builder uses for its
 * eight own settings. validKeywords maps a slot index to its canonical keyword, and keywords maps
 * every accepted spelling back to that index. Both tables are filled in the static constructor and
 * assigned only after every entry is in place.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.ComponentModel.Design;

using Devart.Common;
using Devart.Data;

namespace Devart.Data.BigQuery
{
	internal partial class BigQueryConnectionStringBuilder : SqlShimConnectionStringBuilder
	{
        private String refreshToken;
        private String clientId;
        private String clientSecret;
        private String projectId;
        private String dataSetId;
        private Boolean useLegacySQL;
        private String primaryKeyColumn;
        private String defaultCloudStorageBucket;

    /// <summary>
    /// Each constant must equal the array slot and hashtable value used for the same keyword below;
    /// e.g. ProjectId is 21, so "Project Id" sits in slot 21 and both of its spellings map to 21.
    /// </summary>
    private static class Keywords
    {
        public const int RefreshToken = 18;
        public const int ClientId = 19;
        public const int ClientSecret = 20;
        public const int ProjectId = 21;
        public const int DataSetId = 22;
        public const int UseLegacySQL = 23;
        public const int PrimaryKeyColumn = 24;
        public const int DefaultCloudStorageBucket = 25;
    }

		private static readonly string[] validKeywords;
		private static readonly Hashtable keywords;

		static BigQueryConnectionStringBuilder()
		{
			// 26 slots: this constructor sets only indexes 18 to 25 and writes nothing below 18.
			string[] tmpValidKeywords = new string[26];

			Hashtable tmpKeywords = ConnectionHelper.a(true);
			AddCommonKeywords(tmpValidKeywords, tmpKeywords);
            tmpValidKeywords[18] = "Refresh Token";
            tmpValidKeywords[19] = "Client Id";
            tmpValidKeywords[20] = "Client Secret";
            tmpValidKeywords[21] = "Project Id";
            tmpValidKeywords[22] = "DataSet Id";
            tmpValidKeywords[23] = "Use Legacy SQL";
            tmpValidKeywords[24] = "Primary Key Column";
            tmpValidKeywords[25] = "Default Cloud Storage Bucket";
            // Several spellings share one index, so "ClientId" and "Client Id" both reach 19.
            // Hashtable.Add throws on a key already present, so a repeated alias makes the static
            // constructor fail and leaves the type unusable.
            tmpKeywords.Add("Refresh Token", 18);
            tmpKeywords.Add("RefreshToken", 18);
            tmpKeywords.Add("Client Id", 19);
            tmpKeywords.Add("ClientId", 19);
            tmpKeywords.Add("Client Secret", 20);
            tmpKeywords.Add("ClientSecret", 20);
            tmpKeywords.Add("Project Id", 21);
            tmpKeywords.Add("ProjectId", 21);
            tmpKeywords.Add("DataSet Id", 22);
            tmpKeywords.Add("DataSetId", 22);
            tmpKeywords.Add("Use Legacy SQL", 23);
            tmpKeywords.Add("Use LegacySQL", 23);
            tmpKeywords.Add("UseLegacySQL", 23);
            tmpKeywords.Add("Primary Key Column", 24);
            tmpKeywords.Add("PrimaryKeyColumn", 24);
            tmpKeywords.Add("Default Cloud Storage Bucket", 25);
            tmpKeywords.Add("Default CloudStorageBucket", 25);
            tmpKeywords.Add("DefaultCloudStorageBucket", 25);

			keywords = tmpKeywords;
			validKeywords = tmpValidKeywords;
		}
	}
}
