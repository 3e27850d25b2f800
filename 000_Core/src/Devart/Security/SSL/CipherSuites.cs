using System;

namespace Devart.Security.SSL
{
  /// <summary>Cipher suites an SSL session may use, single bits combined with |: b..j the RC4, RC2, DES, 3DES and AES suites, l those always kept, m every suite.</summary>
  [Flags]
  internal enum CipherSuites
  {
    None = 0,
    a = None,
    b = 0x1,
    c = 0x2,
    d = 0x4,
    e = 0x8,
    f = 0x10,
    g = 0x20,
    h = 0x40,
    i = 0x80,
    j = 0x100,
    l = 0x200,
    m = 0x3FF
  }
}
