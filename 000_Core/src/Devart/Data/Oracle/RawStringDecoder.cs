using System.Text;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// Turns a row address sent by the server into its 18-character text form
    /// (object 6, file 3, block 6, slot 3 digits of base 64).
    /// </summary>
    internal static class RawStringDecoder
    {
        /// <summary>A row address as the server sends it after a statement.</summary>
        internal struct ColumnType
        {
            public uint ObjectId;
            public ushort FileNumber;
            public uint BlockNumber;
            public ushort SlotNumber;
        }

        const string Digits = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

        public static string Decode(ColumnType id)
        {
            if (id.ObjectId == 0 && id.FileNumber == 0 && id.BlockNumber == 0 && id.SlotNumber == 0)
                return null;
            var text = new StringBuilder(18);
            Append(text, id.ObjectId, 6);
            Append(text, id.FileNumber, 3);
            Append(text, id.BlockNumber, 6);
            Append(text, id.SlotNumber, 3);
            return text.ToString();
        }

        /// <summary>A 13-byte physical address (leading 1) is encoded; any other is text already.</summary>
        public static string Decode(byte[] raw, int length)
        {
            if (raw == null || length == 0)
                return null;
            if (length == 13 && raw[0] == 1)
            {
                ColumnType id;
                id.ObjectId = (uint)(raw[1] << 24 | raw[2] << 16 | raw[3] << 8 | raw[4]);
                id.FileNumber = (ushort)(raw[5] << 8 | raw[6]);
                id.BlockNumber = (uint)(raw[7] << 24 | raw[8] << 16 | raw[9] << 8 | raw[10]);
                id.SlotNumber = (ushort)(raw[11] << 8 | raw[12]);
                return Decode(id);
            }
            return Encoding.ASCII.GetString(raw, 0, length);
        }

        public static string a(ColumnType id) => Decode(id);

        public static string a(byte[] raw, int length) => Decode(raw, length);

        static void Append(StringBuilder text, ulong value, int width)
        {
            for (int shift = (width - 1) * 6; shift >= 0; shift -= 6)
                text.Append(Digits[(int)((value >> shift) & 63)]);
        }
    }
}
