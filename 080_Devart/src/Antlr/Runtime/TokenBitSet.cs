namespace Antlr.Runtime
{
    using System;

    /// <summary>
    /// A growable set of non-negative token types packed 64 per ulong word.
    /// </summary>
    internal class TokenBitSet : ICloneable
    {
		protected internal const int BitsPerWord = 64; // number of bits / long
        protected internal const int WordShift = 6; // 2^6 == 64

		/** The actual data bits */
		protected internal ulong[] Words;

        /** Construct a bitset of size one word (64 bits) */
        public TokenBitSet()
            : this( BitsPerWord )
        {
        }

		/** Construction from a static array of longs */
		public TokenBitSet(ulong[] bits_) 
		{
			// The caller's array is shared, not copied, so changes through either are visible to
			// both.
			Words = bits_;
		}

		/** Construction from a list of integers */
		public TokenBitSet(int[] bits_) 
            : this( bits_.Length )
		{
			// Sized by the element count, not by the largest value. Add grows the words when an
			// element does not fit.
			for (int i = 0; i < bits_.Length; i++) 
			{
                Add( bits_[i] );
			}
		}

		/** Construct a bitset given a list of integers 
		 * @param init : list of integers representing elements of token set.
		 */
		public TokenBitSet(System.Collections.IList init)
            : this( BitsPerWord )
		{
			for (int i = 0; i < init.Count; i++) 
			{
				int v = (int)init[i];
                Add( v );
			}
		}
 
        /** Construct a bitset of given size
		 * @param nbits : size of bitset
		 */
        public TokenBitSet( int nbits )
        {
            // One word per 64 bits, rounded up: 64 gives 1 word and 65 gives 2. A size of 0 gives
            // no words, so the first Add grows.
            Words = new ulong[( ( nbits - 1 ) >> WordShift ) + 1];
        }

        /**
		 * or this element into this set (grow as necessary to accommodate) 
		 * @param el : element of bitset to set
		 */
        public virtual void Add( int el )
        {
            // el must be non-negative, because a negative value yields a negative word index.
            int n = WordNumber( el );
            if (n >= Words.Length) 
			{
                // Grow at least doubles the array, so repeated adds do not resize every time.
                Grow( el );
            }
            Words[n] |= BitMask( el );
        }

        public virtual object Clone()
        {
			TokenBitSet s;
			try
			{
				// MemberwiseClone shares Words, so the clone gets its own copy of the array.
				s = (TokenBitSet)this.MemberwiseClone();
				s.Words = new ulong[Words.Length];
				Array.Copy(Words, 0, s.Words, 0, Words.Length);
			}
			catch (Exception e)
			{
				throw new InvalidOperationException("Unable to clone BitSet", e);
			}
			return s;
        }

		/**
		 * Determines whether the object is equal to another TokenBitSet.
		 */ 
		public override bool Equals(object other)
		{
			if (other == null || !(other is TokenBitSet))
			{
				return false;
			}

			TokenBitSet set = (TokenBitSet)other;
			// Sets of different word lengths are equal when the extra words are all zero.
			int minLen = Math.Min(this.Words.Length, set.Words.Length);
			int i;

			// check the prefix parts for equalness
			for (i = 0; i < minLen; i++)
				if (this.Words[i] != set.Words[i])
					return false;

			// check remaining longs of the larger one for being zero.
			if (this.Words.Length > minLen) 
			{
				for (i = minLen; i < this.Words.Length; i++)
					if (this.Words[i] != 0L)
						return false;
			}
			else if (set.Words.Length > minLen) 
			{
				for (i = minLen; i < set.Words.Length; i++)
					if (set.Words[i] != 0L)
						return false;
			}

			return true;
		}
        
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

        /**
		 * Grows the set to a larger number of bits. 
		 * @param bit : element that must fit in set
		 */
        public virtual void Grow( int bit )
        {
			// Example: 1 word and bit 200 gives max(2, 4) = 4 words, which is 256 bits.
			ulong[] newbits = new ulong[Math.Max(Words.Length << 1, RoundUp(bit))];
			Array.Copy(Words, 0, newbits, 0, Words.Length);
			Words = newbits;
        }

        /**
         * How many words does the set hold?
         */
        public virtual int WordCount()
        {
            return Words.Length;
        }

		/**
		 * Is an element in this bitset?
		 * @param el : element of bitset to check for membership.
		 * @return true if element is in this set
		 */
		public virtual bool Contains(int el)
		{
			// Negative and out-of-range elements report absent instead of throwing.
			if (el < 0) return false;
			int n = WordNumber(el);
			if (n >= Words.Length) return false;
			return (Words[n] & BitMask(el)) != 0;
		}
        
        /**
         * How many bits can the set hold without growing?
         */
        public virtual int Capacity()
        {
            return Words.Length << WordShift;
        }

        private int RoundUp(int el)
        {
            return (el >> WordShift) + 1;
        }

        /**
		 * return this element as a bitmask into a word.
		 * @param el : element of bitset to mask into word
		 * @return bit mask for parameter    
		 */
		private static ulong BitMask(int el)
		{
            // Example: element 70 is in word 1, bit 6.
            int bitNumber = el & WordMask; // el mod BitsPerWord
			return ((ulong)1 << bitNumber);
		}

        /**
         * A set that holds a single element.
         */
        public static TokenBitSet Singleton(int el)
        {
            // Sized to el + 1 bits so el fits without growing.
            TokenBitSet subset = new TokenBitSet(el + 1);
            subset.Add(el);
            return subset;
        }

        // --**-- Factory Methods --**--

        public static TokenBitSet Of(int a, int b)
        {
            TokenBitSet bits = new TokenBitSet(System.Math.Max(a, b) + 1);
            bits.Add(a);
            bits.Add(b);
            return bits;
        }

        public static TokenBitSet Of(int a, int b, int c)
        {
            // Starts at one word. Add grows it for elements of 64 or more.
            TokenBitSet bits = new TokenBitSet();
            bits.Add(a);
            bits.Add(b);
            bits.Add(c);
            return bits;
        }

        public static TokenBitSet Of(int a, int b, int c, int d)
        {
            TokenBitSet bits = new TokenBitSet();
            bits.Add(a);
            bits.Add(b);
            bits.Add(c);
            bits.Add(d);
            return bits;
        }

        /**
         * Returns a new set holding the elements of this set and of a.
         * @param a : elements of set OR'ed into the copy
         */
        public virtual TokenBitSet Union( TokenBitSet a )
        {
            // A null argument returns this instance, not a copy, so changes to the result also
            // change this set.
            if (a == null)
                return this;

            TokenBitSet s = (TokenBitSet)this.Clone();
            s.UnionWith(a);
            return s;
        }

        /**
		 * Or the elements of a into this set (grow as necessary to accommodate) 
		 * @param a : set of bits to or in place
		 */
        public virtual void UnionWith(TokenBitSet a)
        {
            if (a != null)
            {
                // If this is smaller than a, grow this first
                if (a.Words.Length > Words.Length)
                    this.SetSize(a.Words.Length);
                // After growing, this is at least as long as a, so every word of a is merged.
                int min = System.Math.Min(Words.Length, a.Words.Length);
                for (int i = min - 1; i >= 0; i--)
                {
                    Words[i] |= a.Words[i];
                }
            }
        }

        /**
		 * Remove this element from this bitset
		 * @param bit : element to remove from this set
		 */ 
		public virtual void Remove(int bit)
		{
            int n = WordNumber(bit);
			// Elements beyond capacity are already absent, so there is nothing to clear.
			if (n < Words.Length) 
			{
                Words[n] &= ~BitMask(bit);
			}
		}
                        
        /**
		 * resize the bit set to the given number of words
		 * @param nwords : number of words to hold
		 */ 
		private void SetSize(int nwords)
		{
			// Shrinking would drop the high words. UnionWith only calls this to grow.
			ulong[] newbits = new ulong[nwords];
            int n = Math.Min(nwords, Words.Length);
			Array.Copy(Words, 0, newbits, 0, n);
			Words = newbits;
		}

		/**
		 * How many bits are set in this bitset?
		 * @return number of bits in this set.
		 */
		public virtual int Count()
		{
			int deg = 0;
			for (int i = Words.Length - 1; i >= 0; i--) 
			{
				ulong word = Words[i];
				if (word != 0L) 
				{
					for (int bit = BitsPerWord - 1; bit >= 0; bit--) 
					{
                        if ( ( word & ( (ulong)1 << bit ) ) != 0L )
                        {
                            deg++;
                        }
					}
				}
			}
			return deg;
		}

        /**
         * The elements of this set in ascending order.
         */
        public virtual int[] ToArray()
        {
            // Every bit position up to capacity is scanned in order, so the result is ascending.
            int[] a = new int[Count()];
            int e = 0;
            for (int i = 0; i < (Words.Length << WordShift); i++)
            {
                if (Contains(i))
                    a[e++] = i;
            }
            return a;
        }
    
        public virtual ulong[] GetWords()
        {
            return Words;
        }

		public override string ToString()
		{
            return ToStringWith( null );
		}

        /**
		 * Transform a bit set into a string, naming each element by tokenNames
		 * or by its number when tokenNames is null.
		 * 
		 * @return a comma-separated list of bit set elements (suitable for debugging).
		 */
        public virtual string ToStringWith( string[] tokenNames )
        {			
            System.Text.StringBuilder buf = new System.Text.StringBuilder();
            string separator = ",";
            bool needSep = false;
            buf.Append('{');
            for ( int i = 0; i < ( Words.Length << WordShift ); i++ ) 
            {
                if ( Contains( i ) ) 
                {
                    // needSep is set only after the first element, so separators go between
                    // elements only.
                    if ( i > 0 ) 
                    {
                        if ( needSep ) 
                        {
                            buf.Append( separator );
                        }
                    }
                    if ( tokenNames != null ) {
                        // tokenNames needs an entry for every element present.
                        buf.Append( tokenNames[i] );
                    }
                    else {
                        buf.Append( i );
                    }
                    needSep = true;
                }
            }
            buf.Append('}');
            return buf.ToString();
        }

        private static int WordNumber(int bit)
        {
            return bit >> WordShift; // bit / BitsPerWord
        }

		public virtual bool IsEmpty
		{
			get
			{
				for (int i = Words.Length - 1; i >= 0; i--) 
				{
					if (Words[i] != 0L) return false;
				}
				return true;
			}
		}

		/** Precomputed mask for (i mod BitsPerWord), same as (i & (BitsPerWord-1)). */
		protected internal static readonly int WordMask = BitsPerWord - 1;
    }
}
