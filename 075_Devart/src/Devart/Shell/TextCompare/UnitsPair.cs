/*
 * Ordered pair of compare units compared member by member, with Empty holding two nulls.
 */
namespace Devart.Shell.TextCompare {
    public struct UnitsPair {
        private CompareUnit firstUnit;
        private CompareUnit secondUnit;

        public UnitsPair(CompareUnit firstUnit, CompareUnit secondUnit) {
            this.firstUnit = firstUnit;
            this.secondUnit = secondUnit;
        }

        public CompareUnit SecondUnit {
            get {
                return secondUnit;
            }
            set {
                secondUnit = value;
            }
        }

        public CompareUnit FirstUnit {
            get {
                return firstUnit;
            }
            set {
                firstUnit = value;
            }
        }

        /// <summary>
        /// Members are compared with the CompareUnit equality operator and position matters, so (A,
        /// B) differs from (B, A).
        /// </summary>
        public static bool operator ==(UnitsPair first, UnitsPair second) {
            return first.FirstUnit == second.FirstUnit && first.SecondUnit == second.SecondUnit;
        }

        public static bool operator !=(UnitsPair first, UnitsPair second) {
            return !(first == second);
        }

        public override bool Equals(object obj) {
            UnitsPair obj2 = (UnitsPair)obj;
            return FirstUnit == obj2.FirstUnit && SecondUnit == obj2.SecondUnit;
        }

        /// <summary>
        /// XOR of both hashes when both are set, so (A, B) and (B, A) share a hash although they
        /// are unequal. With one null the other member's hash is used, and with both null the
        /// default value-type hash is used.
        /// </summary>
        public override int GetHashCode() {
            if (FirstUnit != null && SecondUnit != null) {
                return FirstUnit.GetHashCode() ^ SecondUnit.GetHashCode();
            }
            else if (FirstUnit == null && SecondUnit == null) {
                return base.GetHashCode();
            }
            else if (FirstUnit != null) {
                return FirstUnit.GetHashCode();
            }
            return SecondUnit.GetHashCode();
        }

        public readonly static UnitsPair Empty = new UnitsPair(null, null);
    }
}
