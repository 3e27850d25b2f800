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
		
		public virtual void RaiseItemChanged(object A_0, ValueChangedEventArgs A_1)
		{
			if (itemChanged != null) itemChanged(A_0, A_1);
		}
		
		public virtual void RaiseItemSelected(object A_0, b5 A_1)
		{
			if (itemSelected != null) itemSelected(A_0, A_1);
		}
		
		public virtual string GetItemName(int A_0)
		{
			return string.Empty;
		}
		
		public virtual string GetItemText(int A_0)
		{
			return string.Empty;
		}
		
		/// <summary>
		/// A_1 true means the comparison is case-sensitive. Returns the first match, or -1.
		/// </summary>
		public virtual int IndexOfText(string A_0, bool A_1)
		{
			for (int dj = 0; dj < Count; dj++)
			if (string.Compare(A_0, GetItemText(dj), !A_1) == 0) return dj;
			return -1;
		}
		
		public virtual int GetItemImageIndex(int A_0)
		{
			return -1;
		}
		
		public virtual string GetItemKey(int A_0)
		{
			return string.Empty;
		}
		
		public virtual string GetSubItemText(int A_0, int A_1)
		{
			return string.Empty;
		}
		
		public virtual bool HasSubItem(int A_0)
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
		public bool SaveToFile(string A_0)
		{
			try
			{
				System.IO.Stream dj = new System.IO.FileStream(A_0, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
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
		
		public bool WriteXml(System.IO.TextWriter A_0)
		{
			// Without an item type there is nothing to serialize, so it reports false.
			if (GetItemType() == null) return false;
			System.Xml.Serialization.XmlSerializer dj = new System.Xml.Serialization.XmlSerializer(GetItemType());
			try
			{
				dj.Serialize(A_0, GetData());
				return true;
			}
			catch (System.Exception dl)
			{
				// Flushes whatever partial output exists before logging the error.
				A_0.Flush();
				VelneNo.Common.ErrorLog.a(dl);
				return false;
			}
		}
		
		/// <summary>
		/// Closing the writer also closes the caller's stream.
		/// </summary>
		public bool SaveToStream(System.IO.Stream A_0)
		{
			System.IO.TextWriter dj = new System.IO.StreamWriter(A_0);
			try
			{
				return WriteXml(dj);
			}
			finally
			{
				dj.Close();
			}
		}
		
		public bool LoadFromFile(string A_0)
		{
			try
			{
				System.IO.Stream dj = new System.IO.FileStream(A_0, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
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
		public bool ReadXml(System.IO.TextReader A_0)
		{
			if (GetItemType() == null) return false;
			System.Xml.Serialization.XmlSerializer dj = new System.Xml.Serialization.XmlSerializer(GetItemType());
			try
			{
				System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
				settings.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
				settings.XmlResolver = null;
				SetData(dj.Deserialize(System.Xml.XmlReader.Create(A_0, settings)));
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
		public bool LoadFromStream(System.IO.Stream A_0)
		{
			System.IO.TextReader dj = new System.IO.StreamReader(A_0);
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
		
		public void SetSelectedIndex(int A_0)
		{
			selectedIndex = A_0;
		}
		
		public virtual System.Windows.Forms.ImageList Images()
		{
			return images;
		}
		
		public virtual void SetImages(System.Windows.Forms.ImageList A_0)
		{
			images = A_0;
		}
		
		public bool IsEnabled()
		{
			return enabled;
		}
		
		public void SetEnabled(bool A_0)
		{
			enabled = A_0;
		}
		
		public bool IsEditable()
		{
			return editable;
		}
		
		public void SetEditable(bool A_0)
		{
			editable = A_0;
		}
		
		public bool IsVisible()
		{
			return visible;
		}
		
		public void SetVisible(bool A_0)
		{
			visible = A_0;
		}
		
		public string Title()
		{
			return title;
		}
		
		public void SetTitle(string A_0)
		{
			title = A_0;
		}
		
		public virtual string GetDescription()
		{
			return string.Empty;
		}
		
		public virtual object GetData()
		{
			return null;
		}
		
		public virtual void SetData(object A_0)
		{
		}
		
		/// <summary>
		/// Subscription changes lock the instance so concurrent add and remove calls do not lose
		/// handlers.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddItemChanged(by A_0)
		{
			itemChanged = (by)System.Delegate.Combine(itemChanged, A_0);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RemoveItemChanged(by A_0)
		{
			itemChanged = (by)System.Delegate.Remove(itemChanged, A_0);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddItemSelected(bz A_0)
		{
			itemSelected = (bz)System.Delegate.Combine(itemSelected, A_0);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RemoveItemSelected(bz A_0)
		{
			itemSelected = (bz)System.Delegate.Remove(itemSelected, A_0);
		}
	}
}
