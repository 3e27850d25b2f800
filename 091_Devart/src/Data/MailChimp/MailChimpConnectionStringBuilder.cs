/*
 * Parses and builds MailChimp connection strings by extending the shared SqlShim builder with four
 * keywords: API key, merge-field detection behavior, API version, and whether merge tags serve as
 * field names. The static constructor maps each keyword's display name and aliases to a fixed
 * index. The base class routes reads, writes and resets through GetAt, SetAt and Reset by that
 * index. SetAt converts raw values before assigning the typed property, whose setter records the
 * value with SetValue and then stores it in its backing field.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;

using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data.MailChimp
{
	internal class MailChimpConnectionStringBuilder : SqlShimConnectionStringBuilder
	{
		#region Constants

		/// <summary>
		/// Equals the value that the constructor and Reset assign to apiVersion.
		/// </summary>
		internal const APIVersion DefauleAPIVersion = APIVersion.v2;

		#endregion

		#region Members

		private string apiKey;

		private MergeFieldsDetectionBehavior mergeFieldsDetectionBehavior;

		private APIVersion apiVersion;

		private bool useMergeTagAsFieldName;

		#endregion

		#region MailChimpConnectionStringBuilder Keyword Class

		/// <summary>
		/// These are both indices into validKeywords and the values stored in the keywords table,
		/// so each must stay unique and below the array length of 22 set in the static constructor.
		/// </summary>
		static class Keywords
		{
			public const int APIKey = 18;
			public const int MergeFieldsDetectionBehavior = 19;
			public const int APIVersion = 20;
			public const int UseMergeTagAsFieldName = 21;
		}

		#endregion

		#region Keywords

		private static readonly string[] validKeywords;
		private static readonly Hashtable keywords;

		static MailChimpConnectionStringBuilder()
		{
			// The array holds 18 + 4 = 22 names, and the four provider keywords take indices 18 to
			// 21, the last four slots.
			string[] tmpValidKeywords = new string[18 + 4];
			Hashtable tmpKeywords = ConnectionHelper.a(true);

			AddCommonKeywords(tmpValidKeywords, tmpKeywords);

			tmpValidKeywords[Keywords.APIKey] = "API Key";
			tmpValidKeywords[Keywords.MergeFieldsDetectionBehavior] = "Merge Fields Detection Behavior";
			tmpValidKeywords[Keywords.APIVersion] = "API Version";
			tmpValidKeywords[Keywords.UseMergeTagAsFieldName] = "Use Merge Tag As Field Name";

			// Several spellings map to the same index, so "APIKey" and "API Key" both reach the
			// APIKey property, while only the display name goes into validKeywords. Hashtable.Add
			// throws on a duplicate key, so a new alias must not repeat an existing one.
			tmpKeywords.Add("API Key", Keywords.APIKey);
			tmpKeywords.Add("APIKey", Keywords.APIKey);
			tmpKeywords.Add("MergeFieldsDetectionBehavior", Keywords.MergeFieldsDetectionBehavior);
			tmpKeywords.Add("MergeFields Detection Behavior", Keywords.MergeFieldsDetectionBehavior);
			tmpKeywords.Add("Merge Fields Detection Behavior", Keywords.MergeFieldsDetectionBehavior);
			tmpKeywords.Add("API Version", Keywords.APIVersion);
			tmpKeywords.Add("APIVersion", Keywords.APIVersion);
			tmpKeywords.Add("UseMergeTagAsFieldName", Keywords.UseMergeTagAsFieldName);
			tmpKeywords.Add("Use Merge Tag As Field Name", Keywords.UseMergeTagAsFieldName);

			keywords = tmpKeywords;
			validKeywords = tmpValidKeywords;
		}

		#endregion
 
		#region Constructors

		public MailChimpConnectionStringBuilder()
			: this(null)
		{
		}

		public MailChimpConnectionStringBuilder(string connectionString)
			: base(validKeywords, keywords)
		{
			// Defaults are set before parsing, so keywords absent from the string keep these
			// values; a null or empty string skips parsing entirely.
			this.apiKey = "";
			this.mergeFieldsDetectionBehavior = MergeFieldsDetectionBehavior.JoinCommon;
			this.apiVersion = APIVersion.v2;
			this.useMergeTagAsFieldName = false;

			if (connectionString != null && connectionString != "")
				this.ConnectionString = connectionString;
		}
		#endregion
 
		#region Properties

		[LocalizedDescription("MailChimpConnectionString_APIKey")]
		[PasswordPropertyText(true)]
		[Category("Login")]
		[DisplayName("API Key")]
		[RefreshProperties(RefreshProperties.All)]
		public string APIKey
		{
			get { return this.apiKey; }
			set
			{
				// SetValue receives the display name before the field is updated, so if SetValue
				// throws, the field keeps its old value.
				this.SetValue("API Key", value);
				this.apiKey = value;
			}
		}

		[LocalizedDescription("MailChimpConnectionString_MergeFieldsDetectionBehavior")]
		[DefaultValue(MergeFieldsDetectionBehavior.JoinCommon)]
		[Category("Behavior")]
		[DisplayName("Merge Fields Detection Behavior")]
		[RefreshProperties(RefreshProperties.All)]
		public MergeFieldsDetectionBehavior MergeFieldsDetectionBehavior
		{
			get { return this.mergeFieldsDetectionBehavior; }
			set
			{
				// The enum goes to SetValue as its integer, while the field keeps the enum value
				// that GetAt returns.
				this.SetValue("Merge Fields Detection Behavior", (int)value);
				this.mergeFieldsDetectionBehavior = value;
			}
		}

		[LocalizedDescription("MailChimpConnectionString_APIVersion")]
		[DefaultValue(APIVersion.v2)]
		[Category("Behavior")]
		[DisplayName("API Version")]
		[RefreshProperties(RefreshProperties.All)]
		public APIVersion APIVersion
		{
			get { return this.apiVersion; }
			set
			{
				this.SetValue("API Version", (int)value);
				this.apiVersion = value;
			}
		}

		[LocalizedDescription("MailChimpConnectionString_UseMergeTagAsFieldName")]
		[DefaultValue(false)]
		[Category("Behavior")]
		[DisplayName("Use Merge Tag As Field Name")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseMergeTagAsFieldName
		{
			get { return this.useMergeTagAsFieldName; }
			set
			{
				this.SetValue("Use Merge Tag As Field Name", value);
				this.useMergeTagAsFieldName = value;
			}
		}

		/// <summary>
		/// Returns false for a builder of any other type. With loginOnly, only the API keys are
		/// compared, using case-sensitive ordinal string equality; otherwise the comparison is left
		/// to the base class.
		/// </summary>
		public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
		{
			MailChimpConnectionStringBuilder ConnectionStringBuilder = connectionStringBuilder as MailChimpConnectionStringBuilder;
			if (ConnectionStringBuilder == null)
				return false;
			if (loginOnly)
				return APIKey == ConnectionStringBuilder.APIKey;
			return base.EquivalentTo((DbConnectionStringBuilder)connectionStringBuilder);
		}

		#endregion
 
		#region Software infrastructure

		protected override object GetAt(int index)
		{
			// The provider indices return the typed property values; any other index goes to the
			// base class.
			switch (index)
			{
				case Keywords.APIKey:
					return APIKey;
				case Keywords.MergeFieldsDetectionBehavior:
					return MergeFieldsDetectionBehavior;
				case Keywords.APIVersion:
					return APIVersion;
				case Keywords.UseMergeTagAsFieldName:
					return UseMergeTagAsFieldName;

				default:
					return base.GetAt(index);
			}
		}

		protected override void SetAt(int index, string keyword, object value)
		{
			switch (index)
			{
				case Keywords.APIKey:
					// Values are normalized before assignment: ToText for the key, the converters
					// below for the two enums, and ToBool for the flag. The enum converters throw
					// ArgumentException on unknown text, which leaves the property unchanged.
					this.APIKey = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
					return;

				case Keywords.MergeFieldsDetectionBehavior:
					this.MergeFieldsDetectionBehavior = ConvertToMergeFieldsDetectionBehavior(value);
					return;

				case Keywords.APIVersion:
					this.APIVersion = ConvertToAPIVersion(value);
					return;

				case Keywords.UseMergeTagAsFieldName:
					this.UseMergeTagAsFieldName = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
					return;

				default:
					base.SetAt(index, keyword, value);
					return;
			}
		}

		protected override void Reset(int index)
		{
			// Writes the backing fields directly, bypassing the property setters and SetValue, to
			// restore the same defaults the constructor assigns.
			switch (index)
			{
				case Keywords.APIKey:
					this.apiKey = "";
					return;

				case Keywords.MergeFieldsDetectionBehavior:
					mergeFieldsDetectionBehavior = MergeFieldsDetectionBehavior.JoinCommon;
					return;

				case Keywords.APIVersion:
					apiVersion = APIVersion.v2;
					return;

				case Keywords.UseMergeTagAsFieldName:
					useMergeTagAsFieldName = false;
					return;

				default:
					base.Reset(index);
					return;
			}
		}

		#endregion

		#region Custom TypeConvertors

		/// <summary>
		/// Maps the three named values to their names; any other enum value throws
		/// ArgumentException.
		/// </summary>
		internal static string MergeFieldsDetectionBehaviorToString(MergeFieldsDetectionBehavior value)
		{
			switch (value)
			{
				case MergeFieldsDetectionBehavior.None:
					return "None";
				case MergeFieldsDetectionBehavior.JoinCommon:
					return "JoinCommon";
				case MergeFieldsDetectionBehavior.JoinAll:
					return "JoinAll";
				default:
					throw new ArgumentException("Invalid MergeFieldsDetectionBehavior.");
			}
		}

		internal static MergeFieldsDetectionBehavior ConvertToMergeFieldsDetectionBehavior(object value)
		{
			// An enum value passes through unchanged; any other input is converted to text and
			// lowercased, so "JoinAll", "JOINALL" and "2" all give JoinAll. Empty text gives None,
			// which differs from the JoinCommon default, and "3" throws.
			if (value is MergeFieldsDetectionBehavior)
				return (MergeFieldsDetectionBehavior)value;

			switch (Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value).ToLowerInvariant())
			{
				case "":
				case "0":
				case "none":
					return MergeFieldsDetectionBehavior.None;

				case "1":
				case "joincommon":
					return MergeFieldsDetectionBehavior.JoinCommon;

				case "2":
				case "joinall":
					return MergeFieldsDetectionBehavior.JoinAll;

				default:
					throw new ArgumentException("Invalid MergeFieldsDetectionBehavior.");
			}
		}

		internal static string APIVersionToString(APIVersion value)
		{
			switch (value)
			{
				case APIVersion.v2:
					return "v2";
				case APIVersion.v3:
					return "v3";

				default:
					throw new ArgumentException("Invalid APIVersion.");
			}
		}

		internal static APIVersion ConvertToAPIVersion(object value)
		{
			if (value is APIVersion)
				return (APIVersion)value;

			switch (Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value).ToLowerInvariant())
			{
				case "2":
				case "2.0":
				case "v2":
				case "v2.0":
				case "ver2":
				case "ver2.0":
					return APIVersion.v2;

				case "3":
				case "3.0":
				case "v3":
				case "v3.0":
				case "ver3":
				case "ver3.0":
					return APIVersion.v3;

				default:
					throw new ArgumentException("Invalid APIVersion.");
			}
		}

		#endregion
	}
}
