/*
 * Represents one item produced while reading a backup, as a tagged value. ItemType says which
 * other member holds the payload: text for statements and new-table items, a single character, a
 * row of values, or a table. Members that do not belong to the chosen type are left null or '\0'.
 */
using System;
using Devart.SytaTor;

namespace Devart.SytaTor
{
    public struct BackupReaderItem
    {
        // Methods
        public BackupReaderItem(ReaderItemType itemType, string text = null)
        {
            // This general overload accepts any ItemType with optional text, so the type need not
            // match the members that are filled in. The type-specific constructors below each fix
            // ItemType themselves.
            this.itemType = itemType;
            this.textData = text;
            this.data = null;
            this.table = null;
            this.charValue = '\0';
        }

        public BackupReaderItem(string statement)
        {
            this.itemType = ReaderItemType.Statement;
            this.textData = statement;
            this.data = null;
            this.table = null;
            this.charValue = '\0';
        }

        public BackupReaderItem(char c)
        {
            // Only Char items set this; every other constructor stores '\0', so '\0' cannot tell a
            // Char item apart from any other kind.
            this.itemType = ReaderItemType.Char;
            this.charValue = c;
            this.textData = null;
            this.data = null;
            this.table = null;
        }

        public BackupReaderItem(object[] data)
        {
            this.itemType = ReaderItemType.Data;
            this.textData = null;
            // The array is stored by reference, so copies of this struct share it, and changes to
            // its elements show through every copy.
            this.data = data;
            this.table = null;
            this.charValue = '\0';
        }

        // Properties
        public ReaderItemType ItemType
        {
            get { return this.itemType; }
        }

        public string TextData
        {
            get { return this.textData; }
        }

        public char Char
        {
            get { return this.charValue; }
        }

        public object[] Data
        {
            get { return this.data; }
        }

        public IDbTable Table
        {
            get { return this.table; }
        }

        public BackupReaderItem(IDbTable table, string validatedName)
        {
            // For NewTableDataInfo items, TextData carries the validated name rather than
            // statement text. This is the only constructor that sets Table.
            this.itemType = ReaderItemType.NewTableDataInfo;
            this.textData = validatedName;
            this.data = null;
            this.table = table;
            this.charValue = '\0';
        }

        // Fields
        private ReaderItemType itemType;
        /// <summary>
        /// Because this is a struct, default(BackupReaderItem) has every reference null, Char '\0'
        /// and ItemType equal to the enum's zero value.
        /// </summary>
        private string textData;
        private IDbTable table;
        private object[] data;
        private char charValue;
    }
}
