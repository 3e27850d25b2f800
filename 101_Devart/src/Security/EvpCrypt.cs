/*
 * Two plain value types holding sets of unsigned sizes and offsets, each exposed through a Get/Set
 * method pair that reads or writes the backing field with no checks.
 * PemKeyReader.BuildRsaKeyLayout and BuildSequenceLayout fill them, computing every value from a
 * bit length. The layouts carry no logic of their own, so any rule about how the numbers relate
 * lives in those builders. Because they are structs, they are copied on assignment, on return and
 * when passed by value, so a setter called on a copy leaves the original unchanged.
 */
using Devart.Common;
using Devart.Cryptography;
using Devart.Security;

namespace Devart.Security {
  /// <summary>
  /// Filled by PemKeyReader.BuildRsaKeyLayout, which sets every field listed here.
  /// </summary>
  internal struct RsaKeyLayout {
    /// <summary>
    /// Public as a field and also reachable through Get/SetTotalSize, and both reach the same
    /// storage; BuildRsaKeyLayout always sets it to 4.
    /// </summary>
    public uint TotalSize;
    /// <summary>
    /// Sizes for a 1024-bit key: 128 for version and exponentOne; 64 for modulus, exponent,
    /// privateExponent, primeOne and primeTwo; 16 for exponentTwo; 20 for coefficient.
    /// </summary>
    private uint versionSize;
    private uint modulusSize;
    private uint exponentSize;
    private uint privateExponentSize;
    private uint primeOneSize;
    private uint primeTwoSize;
    private uint exponentOneSize;
    private uint exponentTwoSize;
    private uint coefficientSize;
    /// <summary>
    /// Offsets for a 1024-bit key: 148 for sequence and coefficient, 212 for version, 276 for
    /// modulus, 340 for exponent, 404 for privateExponent, 468 for primeOne and 532 for primeTwo.
    /// </summary>
    private uint sequenceOffset;
    private uint versionOffset;
    private uint modulusOffset;
    private uint exponentOffset;
    private uint privateExponentOffset;
    private uint primeOneOffset;
    private uint primeTwoOffset;
    private uint coefficientOffset;

    /// <summary>
    /// Values are unsigned, so a size or offset can never be stored as negative; the builders rely
    /// on wrapping arithmetic instead.
    /// </summary>
    public uint GetTotalSize() { return TotalSize; }
    public void SetTotalSize(uint Value) { TotalSize = Value; }
    public uint GetVersionSize() { return versionSize; }
    public void SetVersionSize(uint Value) { versionSize = Value; }
    public uint GetModulusSize() { return modulusSize; }
    public void SetModulusSize(uint Value) { modulusSize = Value; }
    public uint GetExponentSize() { return exponentSize; }
    public void SetExponentSize(uint Value) { exponentSize = Value; }
    public uint GetPrivateExponentSize() { return privateExponentSize; }
    public void SetPrivateExponentSize(uint Value) { privateExponentSize = Value; }
    public uint GetPrimeOneSize() { return primeOneSize; }
    public void SetPrimeOneSize(uint Value) { primeOneSize = Value; }
    public uint GetPrimeTwoSize() { return primeTwoSize; }
    public void SetPrimeTwoSize(uint Value) { primeTwoSize = Value; }
    public uint GetExponentOneSize() { return exponentOneSize; }
    public void SetExponentOneSize(uint Value) { exponentOneSize = Value; }
    public uint GetExponentTwoSize() { return exponentTwoSize; }
    public void SetExponentTwoSize(uint Value) { exponentTwoSize = Value; }
    public uint GetCoefficientSize() { return coefficientSize; }
    public void SetCoefficientSize(uint Value) { coefficientSize = Value; }
    public uint GetSequenceOffset() { return sequenceOffset; }
    public void SetSequenceOffset(uint Value) { sequenceOffset = Value; }
    public uint GetVersionOffset() { return versionOffset; }
    public void SetVersionOffset(uint Value) { versionOffset = Value; }
    public uint GetModulusOffset() { return modulusOffset; }
    public void SetModulusOffset(uint Value) { modulusOffset = Value; }
    public uint GetExponentOffset() { return exponentOffset; }
    public void SetExponentOffset(uint Value) { exponentOffset = Value; }
    public uint GetPrivateExponentOffset() { return privateExponentOffset; }
    public void SetPrivateExponentOffset(uint Value) { privateExponentOffset = Value; }
    public uint GetPrimeOneOffset() { return primeOneOffset; }
    public void SetPrimeOneOffset(uint Value) { primeOneOffset = Value; }
    public uint GetPrimeTwoOffset() { return primeTwoOffset; }
    public void SetPrimeTwoOffset(uint Value) { primeTwoOffset = Value; }
    public uint GetCoefficientOffset() { return coefficientOffset; }
    public void SetCoefficientOffset(uint Value) { coefficientOffset = Value; }
  }

  /// <summary>
  /// Filled by PemKeyReader.BuildSequenceLayout, with the same copy-on-assignment behaviour as
  /// RsaKeyLayout.
  /// </summary>
  internal struct RsaSequenceLayout {
    /// <summary>
    /// Sizes for kexchange_plen 1024: 128 for header, serial and validity; 20 for version, issuer
    /// and publicKey; 4 for subject; 16 for algorithm; 144 for bitString; 164 for sequence; 292 for
    /// total.
    /// </summary>
    private uint headerSize;
    private uint versionSize;
    private uint serialSize;
    private uint issuerSize;
    private uint validitySize;
    private uint subjectSize;
    private uint publicKeySize;
    private uint algorithmSize;
    private uint bitStringSize;
    private uint sequenceSize;
    private uint totalSize;
    /// <summary>
    /// Offsets for kexchange_plen 1024: 312 for header, 420 for version, 316 for serial, 424 for
    /// issuer, 80 for validity and 188 for subject.
    /// </summary>
    private uint headerOffset;
    private uint versionOffset;
    private uint serialOffset;
    private uint issuerOffset;
    private uint validityOffset;
    private uint subjectOffset;

    /// <summary>
    /// Each pair reads or writes its field directly; nothing keeps the sizes and offsets consistent
    /// once BuildSequenceLayout has returned.
    /// </summary>
    public uint GetHeaderSize() { return headerSize; }
    public void SetHeaderSize(uint Value) { headerSize = Value; }
    public uint GetVersionSize() { return versionSize; }
    public void SetVersionSize(uint Value) { versionSize = Value; }
    public uint GetSerialSize() { return serialSize; }
    public void SetSerialSize(uint Value) { serialSize = Value; }
    public uint GetIssuerSize() { return issuerSize; }
    public void SetIssuerSize(uint Value) { issuerSize = Value; }
    public uint GetValiditySize() { return validitySize; }
    public void SetValiditySize(uint Value) { validitySize = Value; }
    public uint GetSubjectSize() { return subjectSize; }
    public void SetSubjectSize(uint Value) { subjectSize = Value; }
    public uint GetPublicKeySize() { return publicKeySize; }
    public void SetPublicKeySize(uint Value) { publicKeySize = Value; }
    public uint GetAlgorithmSize() { return algorithmSize; }
    public void SetAlgorithmSize(uint Value) { algorithmSize = Value; }
    public uint GetBitStringSize() { return bitStringSize; }
    public void SetBitStringSize(uint Value) { bitStringSize = Value; }
    public uint GetSequenceSize() { return sequenceSize; }
    public void SetSequenceSize(uint Value) { sequenceSize = Value; }
    public uint GetTotalSize() { return totalSize; }
    public void SetTotalSize(uint Value) { totalSize = Value; }
    public uint GetHeaderOffset() { return headerOffset; }
    public void SetHeaderOffset(uint Value) { headerOffset = Value; }
    public uint GetVersionOffset() { return versionOffset; }
    public void SetVersionOffset(uint Value) { versionOffset = Value; }
    public uint GetSerialOffset() { return serialOffset; }
    public void SetSerialOffset(uint Value) { serialOffset = Value; }
    public uint GetIssuerOffset() { return issuerOffset; }
    public void SetIssuerOffset(uint Value) { issuerOffset = Value; }
    public uint GetValidityOffset() { return validityOffset; }
    public void SetValidityOffset(uint Value) { validityOffset = Value; }
    public uint GetSubjectOffset() { return subjectOffset; }
    public void SetSubjectOffset(uint Value) { subjectOffset = Value; }
  }
}
