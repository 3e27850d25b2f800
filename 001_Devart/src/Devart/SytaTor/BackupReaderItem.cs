/*
 * Holds one item produced while reading a backup: a kind tag plus, depending on the kind, text, a
 * single character, a row of values, or a table with its validated name. Each constructor sets one
 * kind and clears every field it does not use, so unused fields read as null or '\0'.
 */
using System;
using Devart.Shell.Utils;
using Devart.Shell;

namespace Devart.SytaTor
{
    public struct BackupReaderItem
    {
        private ReaderItemType itemType;
        private string itemText;
        private IDbTable table;
        private object[] data;
        private char itemCharacter;

        public BackupReaderItem(ReaderItemType itemType, string text = null)
        {
            this.itemType = itemType;
            this.itemText = text;
            this.data = null;
            this.table = null;
            this.itemCharacter = '\0';
        }

        /// <summary>
        /// A call with one string argument picks this overload over the optional-parameter one, so
        /// it always yields a Statement item.
        /// </summary>
        public BackupReaderItem(string statement)
        {
            this.itemType = ReaderItemType.Statement;
            this.itemText = statement;
            this.data = null;
            this.table = null;
            this.itemCharacter = '\0';
        }

        public BackupReaderItem(char c)
        {
            this.itemType = ReaderItemType.Char;
            this.itemCharacter = c;
            this.itemText = null;
            this.data = null;
            this.table = null;
        }

        public BackupReaderItem(object[] data)
        {
            this.itemType = ReaderItemType.Data;
            this.itemText = null;
            this.data = data;
            this.table = null;
            this.itemCharacter = '\0';
        }

        public BackupReaderItem(IDbTable table, string validatedName)
        {
            this.itemType = ReaderItemType.NewTableDataInfo;
            // For NewTableDataInfo items TextData carries the validated table name.
            this.itemText = validatedName;
            this.data = null;
            this.table = table;
            this.itemCharacter = '\0';
        }

        public ReaderItemType ItemType { get { return itemType; } }
        public string TextData { get { return itemText; }  }
        public char Char { get { return itemCharacter; } }
        public object[] Data { get { return data; }  }
        public IDbTable Table { get { return table; }  }
    }
}
