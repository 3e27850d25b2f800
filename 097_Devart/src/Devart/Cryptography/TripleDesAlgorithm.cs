/*
 * Abstract base whose static Create hides SymmetricAlgorithm.Create, returning TripleDesCore.
 */
using System.Security.Cryptography;

namespace Devart.Cryptography
{
  internal abstract class TripleDesAlgorithm : SymmetricAlgorithm
  {
    public new static TripleDesAlgorithm Create()
    {
      return new TripleDesCore();
    }
  }
}
