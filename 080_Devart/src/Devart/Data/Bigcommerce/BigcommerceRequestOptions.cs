/*
 * Holds the settings for a request as mutable properties: a store hash, an access token and client
 * secret, a resource path, several flags, and string values keyed by ResourceKind. The values are
 * only stored and returned; nothing here validates or combines them.
 */
using System;
using System.Collections.Generic;

namespace Devart.Data.Bigcommerce
{
	internal sealed class BigcommerceRequestOptions : ColumnDefinition
	{
		/// <summary>
		/// Created once in the constructor and never replaced, so callers change entries through
		/// Parameters rather than by assigning a new dictionary.
		/// </summary>
		private readonly Dictionary<ResourceKind, string> parameters;
		private string storeHash;
		private string accessToken;
		private string clientSecret;
		private bool skipValidation;
		private bool includeDeleted;
		private bool forceRefresh;
		private string resourcePath;
		private bool useSandbox;
		private bool traceRequests;

		internal BigcommerceRequestOptions()
		{
			parameters = new Dictionary<ResourceKind, string>();
		}
		internal string StoreHash
		{
			get { return storeHash; }
			set { storeHash = value; }
		}
		/// <summary>
		/// Null and empty tokens both count as absent; HasClientSecret applies the same rule to the
		/// client secret.
		/// </summary>
		internal bool HasAccessToken
		{
			get { return !String.IsNullOrEmpty(AccessToken); }
		}
		internal string AccessToken
		{
			get { return accessToken; }
			set { accessToken = value; }
		}
		internal Dictionary<ResourceKind, string> Parameters
		{
			get { return parameters; }
		}
		internal bool HasClientSecret
		{
			get { return !String.IsNullOrEmpty(ClientSecret); }
		}
		internal string ClientSecret
		{
			get { return clientSecret; }
			set { clientSecret = value; }
		}
		internal bool SkipValidation
		{
			get { return skipValidation; }
			set { skipValidation = value; }
		}
		internal bool IncludeDeleted
		{
			get { return includeDeleted; }
			set { includeDeleted = value; }
		}
		internal bool ForceRefresh
		{
			get { return forceRefresh; }
			set { forceRefresh = value; }
		}
		public string ResourcePath
		{
			get { return resourcePath; }
			set { resourcePath = value; }
		}
		public bool UseSandbox
		{
			get { return useSandbox; }
			set { useSandbox = value; }
		}
		public bool TraceRequests
		{
			get { return traceRequests; }
			set { traceRequests = value; }
		}
	}
}
