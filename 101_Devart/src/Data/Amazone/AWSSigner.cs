/*
 * Provides the building blocks for AWS Signature Version 4 style request signing for subclasses.
 * BuildSignedHeaders and BuildCanonicalHeaders turn one header dictionary into the header-name
 * list and the header block. BuildCanonicalRequest joins both with the method, the encoded path,
 * the query string and a body hash. DeriveSigningKey separately chains four HMACs into the signing
 * key. ToHexString and UrlEncode format hashes and paths. The only shared state is a per-thread
 * SHA-256 hasher and the four settable request properties.
 */
using Devart.Data.PostgreSql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Web;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace Devart.Data.Amazone
{
  internal abstract class AwsSigner
  {
    #region Code
    // Default algorithm used for signature computation.
    public const string SigningAlgorithmName = "HMAC-SHA256";
    // Request terminator used for computation of request signature.
    public const string CredentialScopeTerminator = "aws4_request";
    // Signing identifier 
    public const string SigningPrefix = "AWS4";

    /// <summary>
    /// Because of ThreadStatic, each thread gets its own hasher. HashAlgorithm instances keep
    /// internal state, so one instance is not shared between concurrent callers.
    /// </summary>
    [ThreadStatic]
    private static HashAlgorithm staticSha256 = null;
    public static HashAlgorithm GetSha256Hasher()
    {
      if (staticSha256 == null)
      {
        try
        {
          // Lookup by name can throw on some platforms. In that case the catch falls back to the
          // CryptoServiceProvider implementation.
          staticSha256 = HashAlgorithm.Create("SHA-256");
        }
        catch
        {
          staticSha256 = new SHA256CryptoServiceProvider();
        }
      }
      return staticSha256;
    }

    private Uri requestUri;

    public Uri RequestUri
    {
      get { return requestUri; }
      set { requestUri = value; }
    }
    private string serviceName;

    public string ServiceName
    {
      get { return serviceName; }
      set { serviceName = value; }
    }
    private string regionName;

    public string RegionName
    {
      get { return regionName; }
      set { regionName = value; }
    }
    private string scope;

    public string Scope
    {
      get { return scope; }
      set { scope = value; }
    }

    protected string BuildSignedHeaders(IDictionary<string, string> headers)
    {
      List<string> sortedHeaderKeys = new List<string>(headers.Keys);
      // Keys are sorted ignoring case and then lowercased, and names are joined with ';'. For
      // example, {"X-Amz-Date", "Host"} gives "host;x-amz-date".
      sortedHeaderKeys.Sort(StringComparer.OrdinalIgnoreCase);

      StringBuilder buffer = new StringBuilder();
      foreach (string h in sortedHeaderKeys)
      {
        if (buffer.Length > 0) buffer.Append(";");
        buffer.Append(h.ToLowerInvariant());
      }

      return buffer.ToString();
    }

    /// <summary>
    /// Computes the canonical headers with values for the request. For
    /// signature, we may not include all the request headers.
    /// </summary>
    protected static readonly Regex WhitespaceRegex = new Regex("\\s+");
    protected virtual string BuildCanonicalHeaders(IDictionary<string, string> headers)
    {
      if (headers == null || headers.Count == 0)
      {
        return string.Empty;
      }

      // Keys are lowercased before insertion. Two keys that differ only in case collide here, and
      // Add throws ArgumentException.
      SortedDictionary<string, string> sortedHeaders = new SortedDictionary<string, string>();
      foreach (var key in headers.Keys)
      {
        sortedHeaders.Add(key.ToLowerInvariant(), headers[key]);
      }

      StringBuilder buffer = new StringBuilder();

      foreach (string header in sortedHeaders.Keys)
      {
        string key = header;
        // Runs of whitespace inside a value collapse to one space, then the ends are trimmed. For
        // example, "a   b " becomes "a b", and {Host: " example.com"} yields the line
        // "host:example.com\n".
        string val = WhitespaceRegex.Replace(sortedHeaders[header], " ");
        buffer.AppendFormat("{0}:{1}\n", key, val.Trim());
      }

      return buffer.ToString();
    }

    protected string BuildCanonicalRequest(Uri endpoint, string httpMethod,
      string queryParameters, string canonicalizedHeaderNames,
      string canonicalizedHeaders, string bodyHash)
    {
      // The parts must appear in this fixed order: method, path, query, headers, header names,
      // body hash. Each part except the hash is followed by "\n".
      StringBuilder canonicalRequest = new StringBuilder();
      canonicalRequest.AppendFormat("{0}\n", httpMethod);
      canonicalRequest.AppendFormat("{0}\n", BuildCanonicalUri(endpoint));
      canonicalRequest.AppendFormat("{0}\n", queryParameters);
      canonicalRequest.AppendFormat("{0}\n", canonicalizedHeaders);
      canonicalRequest.AppendFormat("{0}\n", canonicalizedHeaderNames);

      // A null or empty body hash is left out entirely, so the request then ends with the
      // header-names line and its newline.
      if (!string.IsNullOrEmpty(bodyHash))
        canonicalRequest.Append(bodyHash);

      return canonicalRequest.ToString();
    }

    protected string BuildCanonicalUri(Uri endpoint)
    {
      if (string.IsNullOrEmpty(endpoint.AbsolutePath))
      {
        return "/";
      }

      // encode the path
      return UrlEncode(HttpUtility.UrlDecode(endpoint.AbsolutePath), true);
    }

    /// <summary>
    /// Computes the new signing key using the specified secret key. All other
    /// fields of this instance remain the same.
    /// </summary>
    protected byte[] DeriveSigningKey(string algorithm, string awsSecretKey, string region, string dateStamp, string service)
    {
      char[] ksecret = null;

      // Each HMAC output keys the next step: "AWS4"+secret signs the date, that result signs the
      // region, then the service, then "aws4_request". Changing the order gives a different key.
      ksecret = (SigningPrefix + awsSecretKey).ToCharArray();

      byte[] hashDate = ComputeHmac(algorithm,
              Encoding.UTF8.GetBytes(ksecret),
              Encoding.UTF8.GetBytes(dateStamp));

      byte[] hashRegion = ComputeHmac(algorithm,
              hashDate,
              Encoding.UTF8.GetBytes(region));

      byte[] hashService = ComputeHmac(algorithm,
              hashRegion,
              Encoding.UTF8.GetBytes(service));

      return ComputeHmac(algorithm,
              hashService,
              Encoding.UTF8.GetBytes(CredentialScopeTerminator));
    }

    protected byte[] ComputeHmac(string algorithm, byte[] key, byte[] data)
    {
      // A new keyed hash object is created on every call from the algorithm name, and the given
      // key is set before hashing.
      KeyedHashAlgorithm kha = KeyedHashAlgorithm.Create(algorithm);
      kha.Key = key;
      return kha.ComputeHash(data);
    }

    public static string ToHexString(byte[] hash, bool lower)
    {
      StringBuilder buffer = new StringBuilder();
      for (int i = 0; i < hash.Length; i++)
      {
        // Each byte becomes exactly two hex digits. For example, {0x0A, 0xFF} gives "0aff" when
        // lower is true and "0AFF" otherwise.
        buffer.Append(hash[i].ToString(lower ? "x2" : "X2", System.Globalization.CultureInfo.InvariantCulture));
      }
      return buffer.ToString();
    }

    public static string UrlEncode(string path, bool includeSeparator = false)
    {
      StringBuilder encoded = new StringBuilder(path.Length * 2);
      string unreservedChars = String.Concat("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_.~", includeSeparator ? "/:" : "");
      // Encoding works per UTF-8 byte, not per char. 'é' becomes bytes C3 A9 and so "%C3%A9". A
      // space becomes "%20".
      foreach (byte b in Encoding.UTF8.GetBytes(path))
      {
        // Bytes of 0x80 and above map to chars outside the unreserved set, so they are always
        // percent-escaped in uppercase hex.
        char t = (char)b;
        if (unreservedChars.IndexOf(t) != -1)
          encoded.Append(t);
        else
          encoded.Append("%").Append(string.Format("{0:X2}", (int)t));
      }
      return encoded.ToString();
    }
    #endregion;
  }
}
