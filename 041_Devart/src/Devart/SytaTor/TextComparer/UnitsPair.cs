/*
 * Holds two compare units as an ordered pair compared by value, so (a, b) and (b, a) are different
 * pairs; Empty has both units null.
 */
namespace Devart.SytaTor.TextComparer
{
    public struct UnitsPair
    {
        public UnitsPair(CompareUnit firstUnit, CompareUnit secondUnit)
        {
            this.firstUnit = firstUnit;
            this.secondUnit = secondUnit;
        }

        /// <summary>
        /// Equal when both positions match under CompareUnit's == operator.
        /// </summary>
        public static bool operator ==(UnitsPair first, UnitsPair second)
        {
            return first.FirstUnit == second.FirstUnit && first.SecondUnit == second.SecondUnit;
        }

        public static bool operator !=(UnitsPair first, UnitsPair second)
        {
            return !(first == second);
        }

        public CompareUnit SecondUnit
        {
            get
            {
                return secondUnit;
            }

            set
            {
                secondUnit = value;
            }
        }

        public CompareUnit FirstUnit
        {
            get
            {
                return firstUnit;
            }

            set
            {
                firstUnit = value;
            }
        }

        public static readonly UnitsPair Empty = new UnitsPair(null, null);

        public override bool Equals(object obj)
        {
            var pair = (UnitsPair)obj;
            return FirstUnit == pair.FirstUnit && SecondUnit == pair.SecondUnit;
        }

        /// <summary>
        /// Uses the XOR of both hashes when both units are set, so (a, b) and (b, a) hash alike;
        /// with one unit missing it uses the other's hash, and with none the struct's default hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (FirstUnit != null && SecondUnit != null)
                return FirstUnit.GetHashCode() ^ SecondUnit.GetHashCode();

            if (FirstUnit == null && SecondUnit == null)
                return base.GetHashCode();

            if (FirstUnit != null)
                return FirstUnit.GetHashCode();

            return SecondUnit.GetHashCode();
        }
        private CompareUnit firstUnit;
        private CompareUnit secondUnit;
    }
}
