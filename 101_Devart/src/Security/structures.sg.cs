using System;
using System.Runtime.InteropServices;
using System.Collections;
using Devart.Common;
using Devart.Cryptography;

namespace Devart.Security
{
  /// <summary>
  /// Usage note - While this class may look like a ValueType, it is not a ValueType!  It is a reference type.
  /// </summary>
  internal class DistinguishedNameCollection
  {
    private const int X509AndPkcs7AsnEncoding = 0x00010001;
    private const int X509UnicodeName = 20;

    private ArrayList list;

    /// <summary>
    /// Default constructor for a DistinguishedNameCollection
    /// </summary>
    public DistinguishedNameCollection() {
      list = new ArrayList();
    }

    /// <summary>
    /// Create a new DistinguishedNameCollection instance and initialize it from structure data
    /// </summary>
    /// <param name="info"> structure we will initialize from </param>
    internal DistinguishedNameCollection(CERT_NAME_INFO info) : this() {
      Init(info);
    }

    /// <summary>
    /// Create a new DistinguishedNameCollection instance from encoded name data
    /// </summary>
    /// <param name="bytes">pointer to the data to decode</param>
    /// <param name="size">size in bytes of the data to decode</param>
    internal DistinguishedNameCollection(IntPtr bytes, int size) : this() {
      // Get the size needed for the managed certificate name structure
      int decodedSize = 0;
      // The first call passes a null buffer and only asks for the required decodedSize.
      NativeCertificateApi.CryptDecodeObjectEx(X509AndPkcs7AsnEncoding,
                               new IntPtr(X509UnicodeName), bytes, size,
                               0, IntPtr.Zero, ref decodedSize);

      // A non-positive size means the query failed; in that case nothing is allocated.
      if (decodedSize <= 0)
        throw new CryptoException("Unable to decode the name of the certificate.");

      //
      // Decode name into our managed structure
      //

      IntPtr memblock = NativeMemoryHelper.Allocate(decodedSize);
      try {

        // The second call decodes into the buffer; a return value of 0 means failure.
        if (NativeCertificateApi.CryptDecodeObjectEx(X509AndPkcs7AsnEncoding,
                                     new IntPtr(X509UnicodeName), bytes, size, 0,
                                     memblock, ref decodedSize) == 0)
          throw new CryptoException("Unable to decode the name of the certificate.");

        CERT_NAME_INFO info = (CERT_NAME_INFO)Marshal.PtrToStructure(memblock, typeof(CERT_NAME_INFO));
        Init(info);
      }
      catch (CryptoException rethrow) {
        throw rethrow;
      }
      catch (Exception e) {
        throw new CryptoException("Could not get the certificate distinguished name.", e);
      }
      finally {
        // The native block is freed on every path, since info points into it and Init reads it
        // before this runs.
        if (memblock != IntPtr.Zero)
          NativeMemoryHelper.Free(memblock);
      }
    }

    private void Init(CERT_NAME_INFO info) {
      // An empty name is rejected, so a successfully built instance always holds at least one RDN.
      if (info.cRDN <= 0)  
        throw new CryptoException("Certificate does not have a subject relative distinguished name.");

      for (int i = 0; i < info.cRDN; i++) {
        // Walks the native RDN array by pointer arithmetic: element i is at rgRDN + i ×
        // sizeof(CERT_RDN).
        CERT_RDN rdn = (CERT_RDN)Marshal.PtrToStructure(new IntPtr(info.rgRDN.ToInt64() + i * Marshal.SizeOf(typeof(CERT_RDN))), typeof(CERT_RDN));

        for (int j = 0; j < rdn.cRDNAttr; j++) {
          CERT_RDN_ATTR attr = (CERT_RDN_ATTR)Marshal.PtrToStructure(new IntPtr(rdn.rgRDNAttr.ToInt64() + j * Marshal.SizeOf(typeof(CERT_RDN_ATTR))), typeof(CERT_RDN_ATTR));

          // Each attribute value is read as a UTF-16 string, which matches the Unicode name
          // decoding requested above.
          list.Add(new X501AttributeTypeValue(NativeMemoryHelper.ReadAnsiString(attr.pszObjId), Marshal.PtrToStringUni(attr.pbData)));
        }
      }
    }

    /// <summary>
    /// Add an X501AttributeTypeValue to the distinguished name
    /// </summary>
    public int Add(X501AttributeTypeValue value) {
      return list.Add(value);
    }

    /// <summary>
    /// Get or set the X501AttributeTypeValue at the specified index
    /// </summary>
    public X501AttributeTypeValue this[int index] {
      get {
        return (X501AttributeTypeValue)list[index];
      }
      set {
        list[index] = value;
      }
    }

    /// <summary>
    /// Get the number elements in the distinguished name
    /// </summary>
    public int GetCount() {
      return list.Count;
    }

    /// <summary>
    /// Remove all elements from the distinguished name
    /// </summary>
    public void Clear() {
      list.Clear();
    }

    /// <summary>
    /// Does the distinguished name contain an element?
    /// </summary>
    public bool Contains(X501AttributeTypeValue value) {
      return list.Contains(value);
    }

    /// <summary>
    /// Gets the index of the given value
    /// </summary>
    public int IndexOf(X501AttributeTypeValue value) {
      return list.IndexOf(value);
    }

    /// <summary>
    /// Gets the index of the element with the given key
    /// </summary>
    public int IndexOfName(string key) {
      // Linear search by Key with ordinal string equality; returns the first match, or -1.
      for (int i = 0; i < list.Count; i++) {
        if (((X501AttributeTypeValue)list[i]).Key == key)
          return i;
      }
      return -1;
    }

    /// <summary>
    /// Insert a X501AttributeTypeValue value at the specified index 
    /// </summary>
    public void Insert(int index, X501AttributeTypeValue value) {
      list.Insert(index, value);
    }

    /// <summary>
    /// Remove an element from the distinguished name
    /// </summary>
    public void Remove(X501AttributeTypeValue value) {
      list.Remove(value);
    }

    /// <summary>
    /// Remove a value from the distinguished name by index
    /// </summary>
    public void RemoveAt(int index) {
      list.RemoveAt(index);
    }
  }
}
