using System.Windows.Forms;
using System.Collections;
using System.Xml.Serialization;
using System.IO;
using System;

namespace VelneNo.Syntax
{
	/// <summary>
	/// Base item list whose per-item accessors return empty defaults. Serialization works only when
	/// a subclass supplies GetItemType.
	/// </summary>
	internal partial class ItemCollection: ArrayList, IItemCollection
	{
		/// <summary>
		/// -1 means no selection.
		/// </summary>
		private int selectedIndex = -1;
		
		private System.Windows.Forms.ImageList images;
		
		private bool enabled = true;
		
		private bool editable;
		
		private bool visible;
		
		private by itemChanged;
		
		private bz itemSelected;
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
		
		public virtual void RaiseItemSelected(object sender, b5 e)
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
			for (int dj = 0; dj < Count; dj++)
			if (string.Compare(text, GetItemText(dj), !caseSensitive) == 0) return dj;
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
		
		/// <summary>
		/// The file is created or truncated. Any failure is logged and reported as false rather
		/// than thrown.
		/// </summary>
		public bool SaveToFile(string fileName)
		{
			try
			{
				System.IO.Stream dj = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
				try
				{
					System.IO.StreamWriter dk = new System.IO.StreamWriter(dj);
					try
					{
						return WriteXml(dk);
					}
					finally
					{
						dk.Close();
					}
				}
				finally
				{
					dj.Close();
				}
			}
			catch (System.Exception dm)
			{
				VelneNo.Common.ErrorLog.a(dm);
				return false;
			}
		}
		
		public bool WriteXml(System.IO.TextWriter writer)
		{
			// Without an item type there is nothing to serialize, so it reports false.
			if (GetItemType() == null) return false;
			System.Xml.Serialization.XmlSerializer dj = new System.Xml.Serialization.XmlSerializer(GetItemType());
			try
			{
				dj.Serialize(writer, GetData());
				return true;
			}
			catch (System.Exception dl)
			{
				// Flushes whatever partial output exists before logging the error.
				writer.Flush();
				VelneNo.Common.ErrorLog.a(dl);
				return false;
			}
		}
		
		/// <summary>
		/// Closing the writer also closes the caller's stream.
		/// </summary>
		public bool SaveToStream(System.IO.Stream stream)
		{
			System.IO.TextWriter dj = new System.IO.StreamWriter(stream);
			try
			{
				return WriteXml(dj);
			}
			finally
			{
				dj.Close();
			}
		}
		
		public bool LoadFromFile(string fileName)
		{
			try
			{
				System.IO.Stream dj = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
				try
				{
					System.IO.StreamReader dk = new System.IO.StreamReader(dj);
					try
					{
						return ReadXml(dk);
					}
					finally
					{
						dk.Close();
					}
				}
				finally
				{
					dj.Close();
				}
			}
			catch (System.Exception dm)
			{
				VelneNo.Common.ErrorLog.a(dm);
				return false;
			}
		}
		
		/// <summary>
		/// DTDs are prohibited and no resolver is set, so the input cannot pull in external
		/// entities.
		/// </summary>
		public bool ReadXml(System.IO.TextReader reader)
		{
			if (GetItemType() == null) return false;
			System.Xml.Serialization.XmlSerializer dj = new System.Xml.Serialization.XmlSerializer(GetItemType());
			try
			{
				System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
				settings.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
				settings.XmlResolver = null;
				SetData(dj.Deserialize(System.Xml.XmlReader.Create(reader, settings)));
				return true;
			}
			catch (System.Exception dl)
			{
				VelneNo.Common.ErrorLog.a(dl);
				return false;
			}
		}
		
		/// <summary>
		/// Closing the reader also closes the caller's stream.
		/// </summary>
		public bool LoadFromStream(System.IO.Stream stream)
		{
			System.IO.TextReader dj = new System.IO.StreamReader(stream);
			try
			{
				return ReadXml(dj);
			}
			finally
			{
				dj.Close();
			}
		}
		
		public string[] GetItemKeys()
		{
			string[] dj = new string[Count];
			for (int dk = 0; dk < Count; dk++) dj[dk] = GetItemKey(dk);
			return dj;
		}
		
		public int[] GetItemImageIndices()
		{
			int[] dj = new int[Count];
			for (int dk = 0; dk < Count; dk++) dj[dk] = GetItemImageIndex(dk);
			return dj;
		}
		
		public string[] GetItemNames()
		{
			string[] dj = new string[Count];
			for (int dk = 0; dk < Count; dk++) dj[dk] = GetItemName(dk);
			return dj;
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
		/// Subscription changes lock the instance so concurrent add and remove calls do not lose
		/// handlers.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddItemChanged(by handler)
		{
			itemChanged = (by)System.Delegate.Combine(itemChanged, handler);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RemoveItemChanged(by handler)
		{
			itemChanged = (by)System.Delegate.Remove(itemChanged, handler);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddItemSelected(bz handler)
		{
			itemSelected = (bz)System.Delegate.Combine(itemSelected, handler);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RemoveItemSelected(bz handler)
		{
			itemSelected = (bz)System.Delegate.Remove(itemSelected, handler);
		}
	}
}
