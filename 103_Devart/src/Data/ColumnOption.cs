/*
 * Holds one named column option with a string value and a default marker. Options compare equal by
 * all three values. In binary form each option is two strings followed by a boolean, and
 * ColumnSchema.Read rebuilds its option list in this format.
 */
namespace Devart.Data {
    using System;
    using System.Data;
    using System.Diagnostics;
    using System.IO;

    [DebuggerDisplay("{Name} = {Value}")]
    internal sealed class ColumnOption : ColumnOptionBase, ISchemaSerializable {
        private string name;
        private string value;
        private bool isDefault;

        public string GetName() {
            return this.name;
        }

        public void SetName(string value) {
            this.name = value;
        }

        public string GetValue() {
            return this.value;
        }

        public void SetValue(string value) {
            this.value = value;
        }

        public bool GetIsDefault() {
            return this.isDefault;
        }

        public void SetIsDefault(bool value) {
            this.isDefault = value;
        }

        public override bool Equals(object obj) {
            if (!(obj is ColumnOption option))
                return false;
            // Two options are equal only when name, value and default marker all match;
            // string.Equals treats two nulls as equal.
            return string.Equals(this.GetName(), option.GetName()) && string.Equals(this.GetValue(), option.GetValue()) && object.Equals((object)this.GetIsDefault(), (object)option.GetIsDefault());
        }

        public override int GetHashCode() {
            unchecked {
                // Mixes the three hashes with the multiplier 397 so equal options hash alike; a
                // null string adds 0, and unchecked lets the product wrap instead of throwing on
                // overflow.
                return (((this.GetName() != null ? this.GetName().GetHashCode() : 0) * 397) ^ (this.GetValue() != null ? this.GetValue().GetHashCode() : 0)) * 397 ^ this.GetIsDefault().GetHashCode();
            }
        }

        public void Read(BinaryReader reader) {
            this.SetName(reader.ReadString());
            this.SetValue(reader.ReadString());
            this.SetIsDefault(reader.ReadBoolean());
        }

        public void Write(BinaryWriter writer) {
            // Null strings are written as empty, so an option with a null name reads back with an
            // empty one and no longer equals the option that was written.
            writer.Write(this.GetName() ?? string.Empty);
            writer.Write(this.GetValue() ?? string.Empty);
            writer.Write(this.GetIsDefault());
        }
    }
}
