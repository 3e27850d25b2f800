/*
 * A width value paired with a unit, pixels or percent. For percent, the setter rejects values
 * above 100, and GetValueInPixel converts the value against a total width.
 */
using System;

namespace Devart.SytaTor.ZalbeLia {
    public struct TreeTableColumnWidth {
        private int value;
        private WidthValueType type;

        public TreeTableColumnWidth(int value)
            : this(value, WidthValueType.Pixel) {
        }

        public TreeTableColumnWidth(int value, WidthValueType type) {
            // Every field must be set before the property setter can run in a struct constructor.
            // The type is set first so the Percent check sees it.
            this.value = -1;
            this.type = type;
			this.Value = value;
        }

        public int Value {
            get {
                return this.value;
            }
            set {
                // Only values above 100 are rejected, and only for Percent; negative values pass.
                if ((this.type == WidthValueType.Percent) && (value > 100)) {
                    throw new ArgumentException("Unacceptable value for the property Width. Value is " + value);
                }

                this.value = value;
            }
        }

        public WidthValueType WidthType {
            get {
                return this.type;
            }
        }

        public int GetValueInPixel(int globalWidth) {
            // Any unit other than Percent returns the stored value unchanged, including -1.
            if (this.type != WidthValueType.Percent) {
                return this.value;
            }

            // The result truncates toward zero. For example, 30% of 350 gives 105, while 30% of
            // 333 gives 99.9, which becomes 99.
            return (int)((globalWidth / 100.0) * this.value);
        }
    }
}
