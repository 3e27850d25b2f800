using System;
using System.Text;
using System.Security.Cryptography;

namespace Devart.Common.Devart.Data.SqlShim1294312 {
 /// <summary>
 /// Cryptographically secure random number generator.
 /// </summary>
  internal sealed class SecureRandom {
    private System.Security.Cryptography.RNGCryptoServiceProvider rng;

    /// <summary>
    /// A 4-byte buffer reused for every single-int draw.
    /// </summary>
    private byte[] data;

    /// <summary>
		/// Creates the generator.
	  /// </summary>
		public SecureRandom() {
      rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
      data = new byte[4];
    }

    /// <summary>
    /// Generates a non-negative random integer.
    /// </summary>
    /// <returns>A 32-bit signed integer greater than or equal to zero and less than or equal to Int32.MaxValue.</returns>
    public Int32 NextNonNegativeInt() {
      rng.GetBytes(data);
      // Clearing the sign bit maps negative values into range; for example, -1 becomes
      // Int32.MaxValue.
      return System.BitConverter.ToInt32(data, 0) & System.Int32.MaxValue;
    }

    /// <summary>
    /// Generates a non-negative random integer less than maxValue parameter.
    /// </summary>
    /// <param name="maxValue">Maximal value of the returned integer.</param>
    /// <returns>A 32-bit signed integer greater than or equal to zero and less than maxValue parameter.</returns>
    public int NextBelow(int maxValue) {
      if(maxValue < 0)
        throw new System.ArgumentOutOfRangeException("maxValue");
      // A maxValue of 0 returns 0 instead of throwing.
      return NextInRange(0, maxValue);
	  }
    
    /// <summary>
    /// Generates a random integer within the specified range.
    /// </summary>
    /// <param name="minValue">The inclusive lower bound of the random number returned.</param>
    /// <param name="maxValue">The exclusive upper bound of the random number returned. maxValue must be greater than or equal to minValue.</param>
    /// <returns>A 32-bit signed integer greater than or equal to minValue parameter and less than maxValue parameter; that is, the range of return values includes minValue parameter but not maxValue parameter. If minValue equals maxValue, minValue is returned.</returns>
    public Int32 NextInRange(Int32 minValue, Int32 maxValue) {
      if(minValue > maxValue) throw new System.ArgumentOutOfRangeException("minValue");
      if(minValue == maxValue) return minValue;
      // Computed in Int64 so the full span fits: Int32.MinValue to Int32.MaxValue gives
      // 4294967295.
      System.Int64 diff = (System.Int64)maxValue - minValue;
      System.UInt32 r;
      System.Int64 diffMax;
      System.Int64 modulo;

      // Rejection sampling. With diff 10, 2^32 % 10 = 6, so any r of 4294967290 or more is redrawn
      // and each of the 10 results is equally likely.
      do {
        rng.GetBytes(data);
        r=System.BitConverter.ToUInt32(data, 0);
        diffMax = 4294967296L;
        modulo = (diffMax % diff);
      } while (r >= diffMax - modulo);
      return (Int32)(minValue + (System.Int64)(r % diff));
    }

    /// <summary>
    /// Generates a random floating-point number greater than or equal to 0.0 and less than 1.0.
    /// </summary>
    /// <returns>A double-precision floating point number greater than or equal to 0.0, and less than 1.0.</returns>
    public double NextDouble() {
      rng.GetBytes(data);
      uint r = System.BitConverter.ToUInt32(data, 0);
      // Dividing by 2^32 keeps the result below 1.0; the largest r gives (2^32 - 1) / 2^32.
      return r / (0.0 + uint.MaxValue + 1);
  	}

    /// <summary>
    /// Fills the elements of a specified array of bytes with random numbers.
    /// </summary>
    /// <param name="buffer">An array of bytes to contain random numbers.</param>
    public void FillBytes(byte[] buffer) {
      if (buffer == null)
        throw new System.ArgumentNullException("buffer");
      // Any buffer length is filled, including zero.
      rng.GetBytes(buffer);
		}
	}

}
