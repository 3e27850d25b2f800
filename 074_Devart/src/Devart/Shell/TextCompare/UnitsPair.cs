/*
 * A value pair of two compare units. Two pairs are equal when both positions match under the
 * units' == operator, and Empty holds two nulls. Equality depends on position, but the hash XORs
 * both units, so (A, B) and (B, A) hash alike while comparing unequal.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
    public struct UnitsPair
    {
        /// <summary>
        /// Both units null; compares equal to any default-constructed pair.
        /// </summary>
        public static readonly UnitsPair Empty = new UnitsPair(null, null);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UnitsPair(CompareUnit firstUnit, CompareUnit secondUnit)
        {
            this.first = firstUnit;
            this.second = secondUnit;
        }

        private CompareUnit first;
        private CompareUnit second;

        public CompareUnit FirstUnit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.first;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.first = value;
            }
        }

        public CompareUnit SecondUnit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.second;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.second = value;
            }
        }

        /// <summary>
        /// Compares position by position, so swapped units make pairs unequal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator==(UnitsPair first, UnitsPair second)
        {
            return first.FirstUnit == second.FirstUnit && first.SecondUnit == second.SecondUnit;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator!=(UnitsPair first, UnitsPair second)
        {
            return !(first == second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            // Null or any other type is never equal to a pair.
            if (!(obj is UnitsPair))
                return false;
            UnitsPair pair = (UnitsPair)obj;
            return this.FirstUnit == pair.FirstUnit && this.SecondUnit == pair.SecondUnit;
        }

        /// <summary>
        /// Both units set combine by XOR. Both null falls back to the value-type hash. With one
        /// null, the other unit's hash is used alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            if ((this.FirstUnit != null) && (this.SecondUnit != null))
                return this.FirstUnit.GetHashCode() ^ this.SecondUnit.GetHashCode();
            if ((this.FirstUnit == null) && (this.SecondUnit == null))
                return base.GetHashCode();
            if (this.FirstUnit != null)
                return this.FirstUnit.GetHashCode();
            return this.SecondUnit.GetHashCode();
        }
    }
}
