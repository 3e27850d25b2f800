/*
 * Base list for item collections whose virtual getters return empty strings, -1, null, false or 0
 * until a subclass overrides them. It adds a selection index, enabled, editable and visible flags,
 * a title, an image list and two handler lists. It also persists through XML: SaveToFile and
 * SaveToStream wrap WriteXml, LoadFromFile and LoadFromStream wrap ReadXml, and these serialize
 * GetData or pass the deserialized object to SetData using the GetItemType type. With the base
 * GetItemType returning null, saving and loading return false without touching the data.
 * Exceptions go to ErrorLog.a and come back as false.
 */
using System.Windows.Forms;
using System.Collections;
using System.Xml.Serialization;
using System.IO;
using System;

namespace VelneNo.Syntax
{
	internal partial class ItemCollection: ArrayList, IItemCollection
	{
		/// <summary>
		/// Starts at -1; SetSelectedIndex stores any value without a range check.
		/// </summary>
		private int selectedIndex = -1;
		
		private System.Windows.Forms.ImageList images;
		
		private bool enabled = true;
		
		private bool editable;
		
		/// <summary>
		/// Starts false, unlike enabled.
		/// </summary>
		private bool visible;
		
		/// <summary>
		/// Combined handler list, which is null while nothing is attached; RaiseItemChanged checks
		/// for that.
		/// </summary>
		private by itemChanged;
		
		private ListOpeningEventHandler itemSelected;
		private string title = string.Empty;
		protected virtual System.Type GetItemType()
		{
			return null;
		}
		
		protected internal virtual bool SupportsSerialization()
		{
			return false;
		}
		
		public virtual void RaiseItemChanged(object sender, ValueChangedEventArgs e)
		{
			if (itemChanged != null) itemChanged(sender, e);
		}
		
		public virtual void RaiseItemSelected(object sender, ListOpeningEventArgs e)
		{
			if (itemSelected != null) itemSelected(sender, e);
		}
		
		public virtual string GetItemName(int index)
		{
			return string.Empty;
		}
		
		public virtual string GetItemText(int index)
		{
			return string.Empty;
		}
		
		/// <summary>
		/// caseSensitive true means the comparison is case-sensitive. Returns the first match, or -1.
		/// </summary>
		public virtual int IndexOfText(string text, bool caseSensitive)
		{
			// The third argument is ignoreCase, so with caseSensitive false "Abc" matches "abc";
			// with no match or an empty list, the result is -1.
			for (int i = 0; i < Count; i++)
			if (string.Compare(text, GetItemText(i), !caseSensitive) == 0) return i;
			return -1;
		}
		
		public virtual int GetItemImageIndex(int index)
		{
			return -1;
		}
		
		public virtual string GetItemKey(int index)
		{
			return string.Empty;
		}
		
		public virtual string GetSubItemText(int index, int subIndex)
		{
			return string.Empty;
		}
		
		public virtual bool HasSubItem(int index)
		{
			return false;
		}
		
		public virtual IItemCollection GetSubList()
		{
			return null;
		}
		
		public bool SaveToFile(string fileName)
		{
			try
			{
				// FileMode.Create replaces an existing file, and FileShare.ReadWrite lets other
				// handles open it meanwhile.
				System.IO.Stream fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
				try
				{
					System.IO.StreamWriter writer = new System.IO.StreamWriter(fileStream);
					try
					{
						return WriteXml(writer);
					}
					finally
					{
						writer.Close();
					}
				}
				finally
				{
					fileStream.Close();
				}
			}
			catch (System.Exception ex)
			{
				VelneNo.Common.ErrorLog.a(ex);
				return false;
			}
		}
		
		public bool WriteXml(System.IO.TextWriter writer)
		{
			if (GetItemType() == null) return false;
			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(GetItemType());
			try
			{
				// GetData must return an instance of the GetItemType type, or Serialize throws and
				// the method returns false.
				serializer.Serialize(writer, GetData());
				return true;
			}
			catch (System.Exception ex)
			{
				// Flushes any text already buffered before the failure is logged.
				writer.Flush();
				VelneNo.Common.ErrorLog.a(ex);
				return false;
			}
		}
		
		public bool SaveToStream(System.IO.Stream stream)
		{
			// Closing a StreamWriter also closes the stream it wraps, so the caller's stream is
			// closed on return.
			System.IO.TextWriter writer = new System.IO.StreamWriter(stream);
			try
			{
				return WriteXml(writer);
			}
			finally
			{
				writer.Close();
			}
		}
		
		public bool LoadFromFile(string fileName)
		{
			try
			{
				// FileMode.Open throws for a missing file, which the catch below turns into false.
				System.IO.Stream fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
				try
				{
					System.IO.StreamReader reader = new System.IO.StreamReader(fileStream);
					try
					{
						return ReadXml(reader);
					}
					finally
					{
						reader.Close();
					}
				}
				finally
				{
					fileStream.Close();
				}
			}
			catch (System.Exception ex)
			{
				VelneNo.Common.ErrorLog.a(ex);
				return false;
			}
		}
		
		public bool ReadXml(System.IO.TextReader reader)
		{
			if (GetItemType() == null) return false;
			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(GetItemType());
			try
			{
				System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
				// The reader rejects any DTD and has no resolver for loading external resources.
				settings.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
				settings.XmlResolver = null;
				// SetData gets the whole deserialized object; the base version ignores it.
				SetData(serializer.Deserialize(System.Xml.XmlReader.Create(reader, settings)));
				return true;
			}
			catch (System.Exception ex)
			{
				VelneNo.Common.ErrorLog.a(ex);
				return false;
			}
		}
		
		public bool LoadFromStream(System.IO.Stream stream)
		{
			// As with saving, closing the reader closes the caller's stream.
			System.IO.TextReader reader = new System.IO.StreamReader(stream);
			try
			{
				return ReadXml(reader);
			}
			finally
			{
				reader.Close();
			}
		}
		
		public string[] GetItemKeys()
		{
			// Sized by Count and filled through the virtual getter, so an empty collection gives
			// an empty array.
			string[] keys = new string[Count];
			for (int i = 0; i < Count; i++) keys[i] = GetItemKey(i);
			return keys;
		}
		
		public int[] GetItemImageIndices()
		{
			int[] indices = new int[Count];
			for (int i = 0; i < Count; i++) indices[i] = GetItemImageIndex(i);
			return indices;
		}
		
		public string[] GetItemNames()
		{
			string[] names = new string[Count];
			for (int i = 0; i < Count; i++) names[i] = GetItemName(i);
			return names;
		}
		
		public virtual int GetSubItemCount()
		{
			return 0;
		}
		
		public int SelectedIndex()
		{
			return selectedIndex;
		}
		
		public void SetSelectedIndex(int value)
		{
			selectedIndex = value;
		}
		
		public virtual System.Windows.Forms.ImageList Images()
		{
			return images;
		}
		
		public virtual void SetImages(System.Windows.Forms.ImageList value)
		{
			images = value;
		}
		
		public bool IsEnabled()
		{
			return enabled;
		}
		
		public void SetEnabled(bool value)
		{
			enabled = value;
		}
		
		public bool IsEditable()
		{
			return editable;
		}
		
		public void SetEditable(bool value)
		{
			editable = value;
		}
		
		public bool IsVisible()
		{
			return visible;
		}
		
		public void SetVisible(bool value)
		{
			visible = value;
		}
		
		public string Title()
		{
			return title;
		}
		
		public void SetTitle(string value)
		{
			title = value;
		}
		
		public virtual string GetDescription()
		{
			return string.Empty;
		}
		
		public virtual object GetData()
		{
			return null;
		}
		
		public virtual void SetData(object data)
		{
		}
		
		/// <summary>
		/// Synchronized locks the instance for the whole call, so concurrent adds and removes
		/// cannot overwrite each other's result.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddItemChanged(by handler)
		{
			// Delegate.Combine with a null list returns the handler itself, and removing the last
			// handler leaves null.
			itemChanged = (by)System.Delegate.Combine(itemChanged, handler);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RemoveItemChanged(by handler)
		{
			itemChanged = (by)System.Delegate.Remove(itemChanged, handler);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddItemSelected(ListOpeningEventHandler handler)
		{
			itemSelected = (ListOpeningEventHandler)System.Delegate.Combine(itemSelected, handler);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RemoveItemSelected(ListOpeningEventHandler handler)
		{
			itemSelected = (ListOpeningEventHandler)System.Delegate.Remove(itemSelected, handler);
		}
	}
}
