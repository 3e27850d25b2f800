/*
 * Produces random integers, doubles and byte arrays from a cryptographic generator, turning four
 * fresh bytes at a time into each value through a reused scratch array.
 */
using System;
using System.Security.Cryptography;

#pragma warning disable


namespace Devart.Common
{
	internal sealed class SecureRandomSource

    {
        private RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();
        private byte[] buff = new byte[4];

        public SecureRandomSource()
        {
        }

        public int Next()
        {
            random.GetBytes(this.buff);
            // Clearing the sign bit gives a value from 0 to int.MaxValue.
            return BitConverter.ToInt32(this.buff, 0) & int.MaxValue;
        }

        public int NextBelow(int maxValue)
        {
            if (maxValue < 0)
                throw new ArgumentOutOfRangeException("maxValue");

            return NextRange(0, maxValue);
        }

        public int NextRange(int minValue, int maxValue)
        {
            if (minValue > maxValue)
                throw new ArgumentOutOfRangeException("minValue");

            if (minValue == maxValue)
                return minValue;

            // Taken as long so a span such as int.MinValue to int.MaxValue cannot overflow.
            long diff = (long)maxValue - minValue;
            uint rand;
            long max;
            long remainder;
            // Rejection sampling: draws at or above the largest multiple of diff below 2^32 are
            // discarded so rand % diff stays uniform; diff 3 gives remainder 1 and rejects only
            // 4294967295.
            do
            {
                this.random.GetBytes(this.buff);
                rand = BitConverter.ToUInt32(this.buff, 0);
                max = (1 + (long)uint.MaxValue);
                remainder = max % diff;
            } while (rand >= max - remainder);
            
            // The result runs from minValue up to but excluding maxValue.
            return (int)(minValue + (rand % diff));
        }

        public double NextDouble()
        {
            random.GetBytes(this.buff);
            // Dividing by 2^32 keeps the result at least 0 and below 1.
            return (((uint)BitConverter.ToUInt32(this.buff, 0) / ((double)uint.MaxValue + (double)1)));
        }

        public void NextBytes(byte[] buffer)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            random.GetBytes(buffer);
        }
    }
}
