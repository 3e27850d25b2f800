/*
 * A base class for lists of syntax items built on ArrayList. Most per-item accessors return empty
 * strings, -1, false, 0 or null and are meant to be overridden. The base class supplies whole-list
 * array helpers, XML persistence and two handler chains. Saving and loading run an XmlSerializer
 * for the type from GetSerializedType and exchange the object from GetSerializableData or
 * SetSerializableData; with no type, both return false. File and stream variants wrap a writer or
 * reader and delegate to SaveToWriter or LoadFromReader.
 */
namespace VelneNo.Syntax {
    using Common;
    using System;
    using System.Collections;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Serialization;

    internal class SyntaxList : ArrayList, ISyntaxList, IList, ICollection, IEnumerable {
        /// <summary>
        /// -1 means no current item; the setter does not check the value against Count.
        /// </summary>
        private int currentIndex = -1;
        private ImageList images;
        private bool isVisible = true;
        private bool isSyntaxEnabled;
        private bool isModified;
        private string title = string.Empty;
        /// <summary>
        /// Combined and removed through the synchronized Add and Remove methods below, and invoked
        /// by the Raise methods only when non-null.
        /// </summary>
        private by itemChanged;
        private ItemEditHandler itemEdited;

        protected virtual Type GetSerializedType() {
            return null;
        }

        protected internal virtual bool IsNested() {
            return false;
        }

        public virtual void RaiseItemChanged(object sender, b6 e) {
            if (this.itemChanged != null) {
                this.itemChanged(sender, e);
            }
        }

        public virtual void RaiseItemEdited(object sender, ListOpeningEventArgs e) {
            if (this.itemEdited != null) {
                this.itemEdited(sender, e);
            }
        }

        public virtual string GetItemKey(int index) {
            return string.Empty;
        }

        public virtual string GetItemText(int index) {
            return string.Empty;
        }

        public virtual int FindIndex(string label, bool strictLetterCase) {
            for (int i = 0; i < base.Count; i++) {
                // With strictLetterCase false the comparison ignores case. The first matching
                // index is returned, or -1 when nothing matches.
                if (string.Compare(label, this.GetItemText(i), !strictLetterCase) == 0) {
                    return i;
                }
            }
            return -1;
        }

        public virtual int GetImageIndex(int index) {
            return -1;
        }

        public virtual string GetValue(int index) {
            return string.Empty;
        }

        public virtual string GetCellText(int index, int column) {
            return string.Empty;
        }

        public virtual bool IsColumnVisible(int index) {
            return false;
        }

        public virtual ISyntaxList GetSubList() {
            return null;
        }

        public bool SaveToFile(string fileName) {
            try {
                // FileMode.Create truncates an existing file, and FileShare.ReadWrite lets other
                // handles open it while it is being written.
                Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                try {
                    TextWriter writer = new StreamWriter(stream);
                    try {
                        // The writer is closed before the stream; the return value is captured
                        // before either finally block runs.
                        return this.SaveToWriter(writer);
                    } finally {
                        writer.Close();
                    }
                } finally {
                    stream.Close();
                }
            } catch (Exception exception) {
                ErrorReporter.a(exception);
                return false;
            }
        }

        public bool SaveToWriter(TextWriter textWriter) {
            // Checked before a serializer is built, because XmlSerializer needs a type.
            if (this.GetSerializedType() == null) {
                return false;
            }
            XmlSerializer serializer = new XmlSerializer(this.GetSerializedType());
            try {
                serializer.Serialize(textWriter, this.GetSerializableData());
                return true;
            } catch (Exception exception) {
                // Whatever was serialized before the failure is flushed to the writer, so the
                // target may hold partial XML.
                textWriter.Flush();
                ErrorReporter.a(exception);
                return false;
            }
        }

        public bool SaveToStream(Stream stream) {
            // Closing a StreamWriter also closes the caller's stream. There is no catch here, so
            // an exception while creating the writer reaches the caller, unlike in SaveToFile.
            TextWriter writer = new StreamWriter(stream);
            try {
                return this.SaveToWriter(writer);
            } finally {
                writer.Close();
            }
        }

        public bool LoadFromFile(string fileName) {
            try {
                // FileMode.Open makes a missing file throw, and that is caught below and reported
                // as false.
                Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                try {
                    TextReader reader = new StreamReader(stream);
                    try {
                        return this.LoadFromReader(reader);
                    } finally {
                        reader.Close();
                    }
                } finally {
                    stream.Close();
                }
            } catch (Exception exception) {
                ErrorReporter.a(exception);
                return false;
            }
        }

        public bool LoadFromReader(TextReader textReader) {
            if (this.GetSerializedType() == null) {
                return false;
            }
            XmlSerializer serializer = new XmlSerializer(this.GetSerializedType());
            try {
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs are ignored and no resolver is set, so no external entities or documents
                // are fetched while reading.
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.XmlResolver = null;
                using (XmlReader xmlReader = XmlReader.Create(textReader, settings)) {
                    // SetSerializableData runs only after the whole document has deserialized; on
                    // any error the existing data is left untouched.
                    this.SetSerializableData(serializer.Deserialize(xmlReader));
                }
                return true;
            } catch (Exception exception) {
                ErrorReporter.a(exception);
                return false;
            }
        }

        public bool LoadFromStream(Stream stream) {
            // Closing the StreamReader also closes the caller's stream.
            TextReader reader = new StreamReader(stream);
            try {
                return this.LoadFromReader(reader);
            } finally {
                reader.Close();
            }
        }

        public string[] GetValues() {
            // Each slot is filled through the virtual GetValue, so the result reflects the
            // subclass; an empty list yields an empty array.
            string[] values = new string[base.Count];
            for (int i = 0; i < base.Count; i++) {
                values[i] = this.GetValue(i);
            }
            return values;
        }

        public int[] GetImageIndexes() {
            int[] imageIndexes = new int[base.Count];
            for (int i = 0; i < base.Count; i++) {
                imageIndexes[i] = this.GetImageIndex(i);
            }
            return imageIndexes;
        }

        public string[] GetItemKeys() {
            // Used by SyntaxListBox when filtering rows for column widths; every key comes from
            // the virtual GetItemKey.
            string[] keys = new string[base.Count];
            for (int i = 0; i < base.Count; i++) {
                keys[i] = this.GetItemKey(i);
            }
            return keys;
        }

        public virtual int GetColumnCount() {
            return 0;
        }

        public int GetCurrentIndex() {
            return this.currentIndex;
        }

        public void SetCurrentIndex(int value) {
            this.currentIndex = value;
        }

        public virtual ImageList GetImages() {
            return this.images;
        }

        public virtual void SetImages(ImageList value) {
            this.images = value;
        }

        public bool GetIsVisible() {
            return this.isVisible;
        }

        public void SetIsVisible(bool value) {
            this.isVisible = value;
        }

        public bool GetIsSyntaxEnabled() {
            return this.isSyntaxEnabled;
        }

        public void SetIsSyntaxEnabled(bool value) {
            this.isSyntaxEnabled = value;
        }

        public bool GetIsModified() {
            return this.isModified;
        }

        public void SetIsModified(bool value) {
            this.isModified = value;
        }

        public string GetTitle() {
            return this.title;
        }

        public void SetTitle(string value) {
            this.title = value;
        }

        public virtual string GetDisplayName() {
            return string.Empty;
        }

        public virtual object GetSerializableData() {
            return null;
        }

        public virtual void SetSerializableData(object obj) {
        }

        /// <summary>
        /// Synchronized locks the instance, so concurrent add and remove calls do not lose
        /// handlers; the Raise methods take no lock. Removing a handler that is not in the chain
        /// leaves it unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddItemChanged(by value) {
            this.itemChanged = (by) Delegate.Combine(this.itemChanged, value);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveItemChanged(by value) {
            this.itemChanged = (by) Delegate.Remove(this.itemChanged, value);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddItemEdited(ItemEditHandler value) {
            this.itemEdited = (ItemEditHandler) Delegate.Combine(this.itemEdited, value);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveItemEdited(ItemEditHandler value) {
            this.itemEdited = (ItemEditHandler) Delegate.Remove(this.itemEdited, value);
        }
    }
}
