/*
 * Packs a primary and a secondary integer into one value-equal key that converts to and from int
 * through Primary, dropping or zeroing Secondary.
 */
using System.Runtime.CompilerServices;
using IndexKeys;
using Microsoft.Win32;

namespace IndexKeys
{
	internal struct IndexKey
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IndexKey(int primary)
		{
			this.Primary = primary;
			this.Secondary = 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IndexKey(int primary, int secondary)
		{
			this.Primary = primary;
			this.Secondary = secondary;
		}

		/// <summary>
		/// Converting back to int keeps only Primary, so keys that differ only in Secondary become
		/// the same int.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static implicit operator int(IndexKey key)
		{
			return key.Primary;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static implicit operator IndexKey(int primary)
		{
			return new IndexKey(primary);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHashCode()
		{
			// Binary + binds tighter than ^, so Primary plus the scaled Secondary is then xored
			// with Primary.
			return this.Primary + this.Secondary * 344454037 ^ this.Primary;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Equals(object obj)
		{
			IndexKey other = (IndexKey)obj;
			return this.Primary == other.Primary && this.Secondary == other.Secondary;
		}

		public int Primary;

		public int Secondary;
	}
}
