/*
 * Declares internal types for Salesforce connection setup. They are an options struct, a
 * login-response struct, a flags enum with one bit per member, a metadata-provider interface, and
 * enums for auth and proxy modes.
 */
using System;
using System.Data.Common;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using Newtonsoft.Json;
using Devart.Data.Internal.PartnerService;
using Devart.Data.Salesforce.Bulk;
using Devart.Data.Salesforce.Bulk.Api;
using Devart.Data;
using Devart.Data.Expressions;

namespace Devart.Data.Salesforce
{
	/// <summary>
	/// As a struct, this is copied on assignment and when passed by value, so edits to a copy don't
	/// reach the original. Its default has null strings, false bools, a zero Timeout and the zero
	/// member of each enum.
	/// </summary>
	internal struct ConnectionOptions
	{
		public string Endpoint;

		public bool UseSandbox;

		public int Timeout;

		public AuthMode AuthType;

		public bool SaveSession;

		/// <summary>
		/// Obsolete makes every use of LegacyToken outside an obsolete context raise a build
		/// warning.
		/// </summary>
		[Obsolete]
		public string LegacyToken;

		public ProxyKind ProxyMode;
	}

	internal struct LoginResponse
	{
		public string Token;

		public bool IsValid;

		public string Message;
	}

	/// <summary>
	/// Each member after Value0 is a single distinct bit, so members combine with bitwise OR. For
	/// example, Value1 | Value4 is 5, and HasFlag(Value4) on 5 is true.
	/// </summary>
	[Flags]
	internal enum FeatureFlags
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value4 = 4,
		Value8 = 8,
		Value16 = 0x10,
		Value32 = 0x20,
		Value64 = 0x40,
		Value128 = 0x80,
		Value256 = 0x100,
		Value512 = 0x200,
		Value1024 = 0x400,
		Value2048 = 0x800,
		Value4096 = 0x1000,
		Value8192 = 0x2000,
		Value16384 = 0x4000,
		Value32768 = 0x8000,
		Value65536 = 0x10000,
		Value131072 = 0x20000,
		Value262144 = 0x40000,
		Value524288 = 0x80000,
		Value1048576 = 0x100000,
		Value2097152 = 0x200000,
		Value4194304 = 0x400000,
		Value8388608 = 0x800000,
		Value16777216 = 0x1000000
	}

	internal interface IMetadataProvider
	{
		EnumFieldInfo[] GetMetadataTypes(string objectName);
	}

	internal enum AuthMode
	{
		Value0,
		Value1,
		Value2
	}

	internal enum ProxyKind
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2
	}
}
