/*
 * Reads an RSA private key from PEM text into RSAParameters. ParsePem locates the BEGIN and END
 * markers, checks the type label and base64-decodes the body. ParseRsaParameters then walks the
 * DER bytes with DerReader, first unwrapping the algorithm header when the label is PRIVATE KEY,
 * and reads the eight key integers. The class also holds a hex IV parser and two builders that
 * fill RsaKeyLayout and RsaSequenceLayout with sizes and offsets computed from a bit length.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Security;
using System.Text;

namespace Devart.Security {
  internal sealed class PemKeyReader {
    /// <summary>
    /// Reads the whole file into one buffer sized from the stream length before parsing.
    /// </summary>
    public static RSAParameters LoadRsaParameters(string filename) {
      using (FileStream fs = File.OpenRead(filename)) {
        byte[] data = new byte[fs.Length];
        fs.Read(data, 0, data.Length);

        return ParseRsaParameters(data);
      }
    }

    public static RSAParameters ParseRsaParameters(byte[] data) {
      string type = "";
      byte[] encodedKey = null;
      PemKeyReader.ParsePem(data, ref type, ref encodedKey);
      // IsSupportedKeyType also admits ENCRYPTED PRIVATE KEY and DSA PRIVATE KEY, so those labels
      // pass ParsePem but are refused here.
      if (type != PrivateKey && type != RSAPrivateKey)
        throw new System.Exception("Invalid PK Encoded type.");

      long pos = 0;

      if (type == PrivateKey) {
        // The outer sequence header must not declare more bytes than remain after it.
        if (DerReader.ReadLength(encodedKey, ref pos) > ((long)encodedKey.Length - pos))
          throw new System.Exception("Invalid key.");

        // Consumes a one-byte element and discards its value.
        DerReader.ReadSingleByte(encodedKey, ref pos);
        byte[] seq = DerReader.ReadBytes(encodedKey, ref pos);
        // The contents of the next element must equal SeqOID byte for byte, or the key is
        // rejected.
        if (seq.Length != SeqOID.Length)
          throw new System.Exception("Invalid key: Sequence OID is not rsaEncryption.");

        for (int i = 0; i < seq.Length; i++)
          if (seq[i] != SeqOID[i])
            throw new System.Exception("Invalid key: Sequence OID is not rsaEncryption.");

        // Skips the header of the wrapping element so that pos lands on the inner key sequence.
        DerReader.ReadLength(encodedKey, ref pos);
      }

      // Both label types arrive here with pos at the inner sequence header.
      if (DerReader.ReadLength(encodedKey, ref pos) > (long)(encodedKey.Length - pos))
        throw new System.Exception("Invalid key.");

      RSAParameters rsa = new RSAParameters();
      // Skips the one-byte version element. The eight ReadBytes calls then take the integers in
      // this order: modulus, public exponent, private exponent, the two primes, the two prime
      // exponents and the coefficient, each as raw content bytes.
      DerReader.ReadSingleByte(encodedKey, ref pos);
      rsa.Modulus = DerReader.ReadBytes(encodedKey, ref pos);
      rsa.Exponent = DerReader.ReadBytes(encodedKey, ref pos);
      rsa.D = DerReader.ReadBytes(encodedKey, ref pos);
      rsa.P = DerReader.ReadBytes(encodedKey, ref pos);
      rsa.Q = DerReader.ReadBytes(encodedKey, ref pos);
      rsa.DP = DerReader.ReadBytes(encodedKey, ref pos);
      rsa.DQ = DerReader.ReadBytes(encodedKey, ref pos);
      rsa.InverseQ = DerReader.ReadBytes(encodedKey, ref pos);

      return rsa;
    }

    /// <summary>
    /// type and keyData are outputs. The method throws when the header is missing, the label is
    /// unsupported or the END marker is missing.
    /// </summary>
    public static void ParsePem(byte[] binData, ref string type, ref byte[] keyData) {
      string preHeader = "-----BEGIN";
      string postHeader = "-----END";
      string ending = "-----";

      // The bytes are read as ASCII, and only the first BEGIN marker is used.
      string data = System.Text.Encoding.ASCII.GetString(binData, 0, binData.Length);

      // remove any \n
      data = data.Replace("\n", "");

      // text between -----BEGIN XXX-----
      int startStr = data.IndexOf(preHeader);
      int endStr = -1;
      string pemtype = String.Empty;
      if (startStr > -1) {
        startStr = startStr + preHeader.Length;
        // The first "-----" after BEGIN closes the label.
        endStr = data.IndexOf(ending, startStr);
      }
      else
        throw new System.Exception("Invalid PEM header.");

      if (endStr > -1) {
        pemtype = data.Substring(startStr, endStr - startStr);
        // Trimming tolerates spaces and carriage returns around the label.
        pemtype = pemtype.Trim(new char[] { '\n', '\r', ' ' });

        if (!IsSupportedKeyType(pemtype))
          throw new System.Exception("Invalid PK Encoded type.");

        type = pemtype;
      }
      else
        throw new System.Exception("Invalid PEM header.");

      // remove -----END XXXXX-----
      startStr = endStr + ending.Length;
      endStr = data.IndexOf(postHeader, startStr);
      if (endStr == -1)
        throw new System.Exception("Invalid PEM data.");

      // The body starts right after the closing dashes of the label. Leftover carriage returns are
      // whitespace, which Convert.FromBase64String skips, while any other non-base64 text makes it
      // throw a FormatException.
      string encodedKey = data.Substring(startStr, endStr - startStr);
      keyData = System.Convert.FromBase64String(encodedKey);
    }

    /// <summary>
    /// Makes an exact, case-sensitive comparison against the four label constants.
    /// </summary>
    public static bool IsSupportedKeyType(string pemType) {
      if (pemType.Equals(EncryptedPrivateKey))
        return true;

      if (pemType.Equals(PrivateKey))
        return true;

      if (pemType.Equals(RSAPrivateKey))
        return true;

      if (pemType.Equals(DSAPrivateKey))
        return true;

      return false;
    }

    public static byte[] ParseHexIv(string strIV, int byteLength) {
      // Two hex digits make one byte, so byteLength 8 needs exactly 16 characters; A to F are
      // accepted in either case.
      if (strIV.Length != byteLength * 2)
        throw new Exception("Invalid IV string.");

      // The new array starts zeroed, so OR-ing each nibble into place builds the bytes.
      byte[] outputIV = new byte[byteLength];

      for (int i = 0; i < strIV.Length; i++) {
        char hexChar = strIV[i];
        int val;

        if ((hexChar >= '0') && (hexChar <= '9'))
          val = (int)hexChar - '0';
        else if ((hexChar >= 'A') && (hexChar <= 'F'))
          val = (int)hexChar - 'A' + 10;
        else if ((hexChar >= 'a') && (hexChar <= 'f'))
          val = (int)hexChar - 'a' + 10;
        else
          throw new Exception("Invalid character in IV string.");

        // The even-index character fills the high nibble, so "1A" gives 0x1A.
        outputIV[i / 2] |= (byte)(val << ((i & 1) == 0 ? 4 : 0));
      }
      return outputIV;
    }

    /// <summary>
    /// Fills every RsaKeyLayout field from the bit length; for 1024 bits the version and
    /// exponentOne sizes are 128 and the five sizes halved again are 64.
    /// </summary>
    public static RsaKeyLayout BuildRsaKeyLayout(uint key_size_in_bits) {
      RsaKeyLayout ic = new RsaKeyLayout();

      uint key_size_in_bytes = 8;
      uint vector_size_in_bytes = 12;
      uint S = 0;

      ic.SetTotalSize(4);
      ic.SetVersionSize(key_size_in_bits >> 3);
      ic.SetModulusSize(key_size_in_bits >> 4);
      ic.SetExponentSize(key_size_in_bits >> 4);
      ic.SetPrivateExponentSize(key_size_in_bits >> 4);
      ic.SetPrimeOneSize(key_size_in_bits >> 4);
      ic.SetPrimeTwoSize(key_size_in_bits >> 4);
      ic.SetExponentOneSize(key_size_in_bits >> 3);

      // ModulusOffset is still zero when this sum is taken, so it adds nothing, and for 1024 bits
      // the result is 532; moving the SetModulusOffset call above this line would change the
      // result.
      ic.SetPrimeTwoOffset(key_size_in_bytes + vector_size_in_bytes +
                        ic.GetVersionSize() + ic.GetModulusSize() + ic.GetExponentSize() + ic.GetModulusOffset() + ic.GetPrimeOneSize() + ic.GetPrimeTwoSize() + ic.GetExponentOneSize());
      // 8 + 12 + the version size, which is 148 for 1024 bits.
      ic.SetCoefficientOffset(key_size_in_bytes + vector_size_in_bytes + ic.GetVersionSize());
      S = key_size_in_bytes;
      ic.SetExponentTwoSize(S + 8);
      ic.SetCoefficientSize(S + vector_size_in_bytes);
      // Each offset below adds one size to the previous offset, so the chain must run in this
      // order; for 1024 bits the values are 148, 212, 276, 340, 404 and 468.
      ic.SetSequenceOffset(ic.GetCoefficientSize() + ic.GetVersionSize());
      ic.SetVersionOffset(ic.GetSequenceOffset() + ic.GetModulusSize());
      ic.SetModulusOffset(ic.GetVersionOffset() + ic.GetExponentSize());
      ic.SetExponentOffset(ic.GetModulusOffset() + ic.GetPrivateExponentSize());
      ic.SetPrivateExponentOffset(ic.GetExponentOffset() + ic.GetPrimeOneSize());
      ic.SetPrimeOneOffset(ic.GetPrivateExponentOffset() + ic.GetPrimeTwoSize());

      return ic;
    }

    /// <summary>
    /// The header, serial and validity sizes are one eighth of kexchange_plen, which is 128 for
    /// 1024.
    /// </summary>
    public static RsaSequenceLayout BuildSequenceLayout(uint kexchange_plen) {
      RsaSequenceLayout id = new RsaSequenceLayout();

      uint tag = 8;
      uint id_header_size = 8;
      id.SetHeaderSize(kexchange_plen >> 3);
      id.SetVersionSize(20);
      id.SetSerialSize(kexchange_plen >> 3);
      id.SetIssuerSize(20);
      id.SetValiditySize(kexchange_plen >> 3);
      id.SetSubjectSize(4);
      id.SetPublicKeySize(20);
      // The unsigned subtraction may wrap, but the header and serial sizes are equal and cancel
      // out, so this offset always comes to 80.
      id.SetValidityOffset(tag + id_header_size - id.GetHeaderSize() + id.GetVersionSize() + id.GetSerialSize() + id.GetIssuerSize() + id.GetSubjectSize() + id.GetPublicKeySize());
      // The same cancellation leaves 60 plus the validity size, which is 188 for 1024.
      id.SetSubjectOffset(tag + id_header_size - id.GetHeaderSize() + id.GetVersionSize() + id.GetSerialSize() + id.GetValiditySize() + id.GetSubjectSize() + id.GetPublicKeySize());

      uint S = tag;

      // The chain for 1024: algorithm 16, bit string 144, sequence 164, total 292, header offset
      // 312, version offset 420, serial offset 316, issuer offset 424.
      id.SetAlgorithmSize(S + id_header_size);
      id.SetBitStringSize(id.GetAlgorithmSize() + id.GetHeaderSize());
      id.SetSequenceSize(id.GetBitStringSize() + id.GetVersionSize());
      id.SetTotalSize(id.GetSequenceSize() + id.GetSerialSize());
      id.SetHeaderOffset(id.GetTotalSize() + id.GetIssuerSize());
      id.SetVersionOffset(id.GetTotalSize() + id.GetValiditySize());
      id.SetSerialOffset(id.GetHeaderOffset() + id.GetSubjectSize());
      id.SetIssuerOffset(id.GetVersionOffset() + id.GetSubjectSize());

      return id;
    }

    /// <summary>
    /// Labels compared with the text found after BEGIN.
    /// </summary>
    private static string EncryptedPrivateKey = "ENCRYPTED PRIVATE KEY";
    private static string PrivateKey = "PRIVATE KEY";
    private static string RSAPrivateKey = "RSA PRIVATE KEY";
    private static string DSAPrivateKey = "DSA PRIVATE KEY";

    /// <summary>
    /// The expected contents of the algorithm element in a PRIVATE KEY body, compared byte by byte.
    /// </summary>
    private static byte[] SeqOID =
      new byte[] { 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };
  }
}
