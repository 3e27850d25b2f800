/*
 * Exposes native Oracle collection and object instances to .NET code as an IList and as attribute
 * accessors, reading and writing through OCI calls on the handles held by the ComplexValue base.
 * ArrayCollection reads an element with OCICollGetElem and either wraps a nested element in a new
 * ObjectValue, ArrayCollection or TableCollection that points into the parent's memory, or hands a
 * scalar to the base class. ObjectValue does the same for attributes, caches nested values in a
 * hashtable and keeps each attribute's indicator in step with its value. TableCollection adds
 * deletion and a last-index lookup, which ArrayCollection lacks. The element count is cached, and
 * appends and removals reset it to -1 so the next Count read asks OCI again.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using Devart.Common;

namespace Devart.Data.Oracle
{
	/// <summary>
	/// Wraps a native collection instance and exposes its elements as a list.
	/// </summary>
	/// <exclude/>
	internal class ArrayCollection : ComplexValue, NodeFlags, BindHandle, IList
	{
		private EventHandlerList events;
		/// <summary>
		/// Cached element count; -1 means unknown, and Count then fetches it with OCITableSize.
		/// </summary>
		private int count;

		/// <summary>
		/// Resolves the type from its name through OracleTypeInfo.a, with the command cast to
		/// ConnectionContext2, and then builds a new instance from that type.
		/// </summary>
		public ArrayCollection(string source, OciCommand allocator)
			: this(OracleTypeInfo.a(source, (ConnectionContext2)allocator), allocator) { }

		public ArrayCollection(OracleTypeInfo value, OciCommand allocator)
			: base(value, allocator)
		{
			events = new EventHandlerList();
			count = -1;
		}

		/// <summary>
		/// Wraps a collection that already exists, such as an element or attribute inside a parent
		/// instance, from its buffer handle and indicator pointer.
		/// </summary>
		internal ArrayCollection(HandleRef buffer, IntPtr ind, OracleTypeInfo value, OciCommand allocator, bool isNull, bool fromDbValue)
			: base(buffer, ind, value, allocator, isNull, fromDbValue)
		{
			events = new EventHandlerList();
			count = -1;
		}

		public object GetValueAt(int i)
		{
			return ReadElement(i);
		}

		/// <summary>
		/// Fetches slot i with OCICollGetElem. The element counts as null when the slot does not
		/// exist, has no indicator, has a nonzero indicator short, or when the whole collection is
		/// null.
		/// </summary>
		protected virtual object ReadElement(int i)
		{
			bool exists;
			IntPtr element, elind;
			g().a(f().OCICollGetElem(g().i(), g().j(), dsw, i, out exists, out element, out elind));
			bool isNull = !exists || elind == IntPtr.Zero || Marshal.ReadInt16(elind) != 0 || IsNull;
			// When dsu.dde.e() is non-null, the element is wrapped in a nested value that shares
			// this collection through a HandleRef and has a zero indicator pointer; any type code
			// other than 108, 122, 247 or 248 throws.
			if (dsu.dde.e() != null)
				switch (dsu.dde.e().ddc)
				{
					case 108: return new ObjectValue(new HandleRef(this, element), IntPtr.Zero, dsu.dde.h, dss, isNull, false);
					case 122:
					case 247: return new ArrayCollection(new HandleRef(this, element), IntPtr.Zero, dsu.dde.h, dss, isNull, false);
					case 248: return new TableCollection(new HandleRef(this, element), IntPtr.Zero, dsu.dde.h, dss, isNull, false);
					case 58: // fallthrough
					default:
						// XmlType elements raise an OracleException with code -1 instead of the
						// generic unsupported-type error.
						if (dsu.dde.e().g() == OracleDbType.Xml)
							throw new OracleException(-1, "Requested operation with XmlType is not supported.");
						throw new InvalidOperationException("Unsupported datatype.");
				}
			if (isNull)
				return DBNull.Value;
			// Non-null scalar elements are returned by passing dsu.dde and the element pointer to
			// this.a.
			return this.a(dsu.dde, element);
		}

		/// <summary>
		/// Complex element types are assigned with OCICollAssignElem from the value's own handles,
		/// so the value must be a ComplexValue. Scalar slots are located with OCICollGetElem and
		/// written in place.
		/// </summary>
		protected virtual void WriteElement(object value, int i)
		{
			switch (dsu.dde.ddx)
			{
				case 58:
				case 108:
				case 122:
				case 247:
				case 248:
					if (!(value is ComplexValue))
						throw new InvalidOperationException();
					ComplexValue vt = (ComplexValue)value;
					g().a(f().OCICollAssignElem(g().i(), g().j(), i, vt.i(), vt.j(), dsw));
					return;

				default:
					bool exists;
					IntPtr element, elind;
					short ind;
					g().a(f().OCICollGetElem(g().i(), g().j(), dsw, i, out exists, out element, out elind));
					ind = elind == IntPtr.Zero ? (short)-1 : Marshal.ReadInt16(elind);
					// A scalar slot can be overwritten only if it exists and has an indicator;
					// a slot that is currently null may be filled.
					if (!exists || elind == IntPtr.Zero)
						throw new InvalidOperationException();
					// Null or DBNull only sets the slot's indicator to -1 and leaves the element
					// data as it was; any other value sets the indicator to 0 before the data is
					// written.
					if (value == null || value == DBNull.Value)
					{
						Marshal.WriteInt16(elind, -1);
						return;
					}
					Marshal.WriteInt16(elind, 0);
					a(value, dsu.dde, element);
					return;
			}
		}

		#region IList Members

		public int Add(object value)
		{
			return AppendElement(value);
		}

		protected virtual int GetLastIndex()
		{
			return Count - 1;
		}

		/// <summary>
		/// A ComplexValue is appended straight from its handles. Any other value is appended as an
		/// empty slot with zero pointers and is then filled through WriteElement at the index from
		/// GetLastIndex. Example: with 3 elements, the append makes Count read 4, and the new slot
		/// gets index 3.
		/// </summary>
		internal int AppendElement(object value)
		{
			IntPtr element, elind;
			if (value is ComplexValue)
			{
				element = ((ComplexValue)value).i();
				elind = ((ComplexValue)value).j();
			}
			else
			{
				element = elind = IntPtr.Zero;
			}
			g().a(f().OCICollAppend(g().i(), g().j(), element, elind, dsw));
			// Resetting the cache lets GetLastIndex, which uses Count for plain arrays, see the
			// new element.
			count = -1;
			int i = GetLastIndex();
			if (!(value is ComplexValue))
				WriteElement(value, i);
			return i;
		}

		/// <summary>
		/// Plain arrays cannot delete elements, so RemoveAt, and Remove when it finds a match,
		/// throw here; TableCollection overrides this.
		/// </summary>
		protected virtual void DeleteElementAt(int i)
		{
			throw new InvalidOperationException();
		}

		public void Remove(object value)
		{
			// If the value is not found, IndexOf returns -1 and nothing is removed.
			int index = IndexOf(value);
			if (index >= 0)
				RemoveAt(index);
		}

		public void RemoveAt(int i)
		{
			DeleteElementAt(i);
			count = -1;
		}

		/// <summary>
		/// Trims all Count elements from the end with OCICollTrim, after which the count is known
		/// to be 0 without asking OCI.
		/// </summary>
		public void Clear()
		{
			g().a(f().OCICollTrim(g().i(), g().j(), Count, dsw));
			count = 0;
		}

		/// <summary>
		/// Each comparison reads the element through the indexer, so a scan makes one OCI read per
		/// element up to the match.
		/// </summary>
		public bool Contains(object value)
		{
			for (int i = 0; i < Count; i++)
				if (object.Equals(this[i], value))
					return true;
			return false;
		}

		public int IndexOf(object value)
		{
			for (int i = 0; i < Count; i++)
				if (object.Equals(this[i], value))
					return i;
			return -1;
		}

		public void Insert(int index, object value)
		{
			throw new NotSupportedException(ResourceLookup.a("OraArrayNotSupportAttributes"));
		}

		/// <summary>
		/// Copies the elements in order starting at array[index]; Array.SetValue throws if the
		/// target array is too short.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			for (int i = 0; i < Count; i++)
				array.SetValue(this[i], index + i);
		}

		public IEnumerator GetEnumerator()
		{
			return new ElementEnumerator(this);
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return this; }
		}

		/// <summary>
		/// The getter passes the raw element through ComplexValue.a with dsu.dde. The setter goes
		/// through WriteElement, which needs the slot to exist already.
		/// </summary>
		public object this[int i]
		{
			get
			{
				return ComplexValue.a(ReadElement(i), dsu.dde);
			}
			set
			{
				WriteElement(value, i);
			}
		}

		public bool IsFixedSize
		{
			get { return false; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}
		#endregion


		public int Count
		{
			get
			{
				if (count < 0)
					g().a(f().OCITableSize(g().i(), g().j(), dsw, out count));
				return count;
			}
		}

		public int GetElementKind()
		{
			return dsu.k();
		}
	}

	/// <summary>
	/// Wraps a native object type instance and exposes its attributes.
	/// </summary>
	/// <exclude/>
	[DefaultMember("Item")]
	internal class ObjectValue : ComplexValue, IObjectValue, BindHandle
	{
		/// <summary>
		/// Values read by GetField, keyed by ObjectAttribute. Only attributes whose h is non-null
		/// are stored, and an entry is dropped when that attribute is set to null or to a complex
		/// value.
		/// </summary>
		private Hashtable attributeValues = new Hashtable();

		public ObjectValue(string source, OciCommand allocator)
			: this(OracleTypeInfo.a(source, (ConnectionContext2)allocator), allocator) { }

		public ObjectValue(OracleTypeInfo value, OciCommand allocator)
			: base(value, allocator)
		{
		}

		internal ObjectValue(HandleRef buffer, IntPtr ind, OracleTypeInfo value, OciCommand allocator, bool isNull, bool fromDbValue)
			: base(buffer, ind, value, allocator, isNull, fromDbValue)
		{
		}

		public object GetAt(ObjectAttribute attribute)
		{
			return ComplexValue.a(GetField(attribute), attribute);
		}

		public void SetAt(ObjectAttribute attribute, object value)
		{
			WriteAttributeValue(value, attribute);
		}

		public override bool IsNull
		{
			get
			{
				return base.IsNull;
			}
		}

		/// <summary>
		/// Acts only on an actual change. Leaving the null state writes null into every attribute,
		/// so every indicator starts at -1, and then calls dsy.NotifyParentStatus(false, this) when
		/// dsy is set.
		/// </summary>
		public override void SetNullState(bool value)
		{
			if (value != base.IsNull)
			{
				base.SetNullState(value);
				if (!value)
				{
					foreach (ObjectAttribute attribute in this.GetAttributeMap())
						WriteAttributeValue(null, attribute);
					if (this.dsy != null)
						this.dsy.NotifyParentStatus(false, this);
				}
			}
		}

		internal ObjectAttributeCollection GetAttributeMap()
		{
			return dsu.dcy;
		}

        /// <summary>
        /// Returns the cached value when present; otherwise it reads the value with ReadAttribute
        /// and caches it only when attribute.h is non-null.
        /// </summary>
        public object GetField(ObjectAttribute attribute)
        {
            var obj = this.attributeValues[attribute];
            if (obj == null)
            {
                obj = this.ReadAttribute(attribute);
                if (attribute.h != null)
			        this.attributeValues.Add(attribute, obj);
            }
            return obj;
        }

		public object GetAttributeByName(string sql)
		{
			return GetField(GetAttributeMap().a(sql));
		}

		/// <summary>
		/// Called by a child value to update this object's indicator for that child. It finds the
		/// attribute whose cached value is the child, then writes -1 when exists is true and 0 when
		/// it is false, at offset 2 + deb. It throws if the child is not in the cache.
		/// </summary>
		protected internal override void NotifyParentStatus(bool exists, object child)
		{
			ObjectAttribute attribute = null;
			foreach (DictionaryEntry entry in this.attributeValues)
				if (entry.Value == child)
				{
					attribute = (ObjectAttribute)entry.Key;
					break;
				}
			if (attribute == null)
				throw new InvalidOperationException();
			if (exists)
				Marshal.WriteInt16(this.j(), 2 + attribute.deb, -1);
			else
				Marshal.WriteInt16(this.j(), 2 + attribute.deb, 0);
		}

		/// <summary>
		/// Sets the attribute through OCIObjectSetAttr, using its name encoded by g().m().GetBytes,
		/// and then marks its indicator as not null (0).
		/// </summary>
		public void InitializeAttribute(ObjectAttribute attribute)
		{
			byte[] buffer = g().m().GetBytes(attribute.a());
			int[] lengths = new int[] { buffer.Length };
			this.g().a(g().h().OCIObjectSetAttr(g().i(), g().j(), dsw, dsx, dsv.e, ref buffer, lengths, 1, 0, 0, 0, IntPtr.Zero, IntPtr.Zero));
			Marshal.WriteInt16(NativeBuffer.a(j(), 2 + attribute.deb), 0);
		}

		/// <summary>
		/// The value sits at offset j in the instance buffer and its indicator at offset 2 + deb in
		/// the indicator buffer. A null object or a nonzero indicator yields DBNull; nested objects
		/// and collections are wrapped in new instances over those two pointers.
		/// </summary>
		private object ReadAttribute(ObjectAttribute attribute)
		{
			if (this.IsNull)
				return DBNull.Value;
            var intPtr1 = NativeBuffer.a(this.i(), (int)attribute.j);
            var intPtr2 = NativeBuffer.a(this.j(), 2 + attribute.deb);
			bool isNull = Marshal.ReadInt16(intPtr2) != 0 || IsNull;
			if (isNull)
				return DBNull.Value;
			switch (attribute.ddx)
			{
				case 108:
                    return new ObjectValue(new HandleRef((object)this, intPtr1), intPtr2, attribute.h, dss, isNull, false);
				case 122:
				case 247:
					// For these element type codes the slot holds a pointer that is read first. An
					// attribute typed OracleDbType.Table becomes a TableCollection, and any other
					// becomes an ArrayCollection.
					if (attribute.e().ddc == 247 || attribute.e().ddc == 248)
						intPtr1 = Marshal.ReadIntPtr(intPtr1);
					if (attribute.g == OracleDbType.Table)
                        return new TableCollection(new HandleRef((object)this, intPtr1), intPtr2, attribute.h, dss, isNull, false);
                    return new ArrayCollection(new HandleRef((object)this, intPtr1), intPtr2, attribute.h, dss, isNull, false);
				case 248:
                    return new TableCollection(new HandleRef((object)this, intPtr1), intPtr2, attribute.h, dss, isNull, false);
				default:
					if (isNull)
						return DBNull.Value;
                    return a(attribute, intPtr1);
			}
		}

		/// <summary>
		/// Null writes -1 to the indicator and drops any cached value. Otherwise the object is
		/// first made non-null, which nulls every attribute if it was null; then the indicator is
		/// set to 0 and the value is stored according to its type code.
		/// </summary>
		private void WriteAttributeValue(object value, ObjectAttribute attribute)
		{
			if (value == null || value == DBNull.Value)
			{
				Marshal.WriteInt16(this.j(), 2 + attribute.deb, (short)-1);
				if (attribute.h != null)
					this.attributeValues.Remove(attribute);
				return;
			}
			SetNullState(false);
			Marshal.WriteInt16(this.j(), 2 + attribute.deb, (short)0);
			byte[] buffer = g().m().GetBytes(attribute.a());
			int[] lengths = new int[] { buffer.Length };
			switch (attribute.ddx)
			{
				case 58:
				case 108:
				case 122:
				case 247:
				case 248:
					if (attribute.h != null)
						this.attributeValues.Remove(attribute);
					if (!(value is ComplexValue))
						throw new InvalidOperationException();
					ComplexValue inst = (ComplexValue)value;

					// In this branch OCIObjectSetAttr receives the value's indicator and instance
					// pointers; in the other, the slot at offset j is patched directly.
					if (g().kv() >= 11000000 || !g().kw()) {
						g().a(f().OCIObjectSetAttr(g().i(), g().j(), dsw, dsx, dsv.e, ref buffer, lengths, 1, 0, 0, 0, inst.j(), inst.i()));
						return;
					}

                    IntPtr basePtr = NativeBuffer.a(i(), (int)attribute.j);

                    // For type code 108 when attribute.e().ddg is set, the nested instance is
                    // copied inline: k data bytes from the value's buffer, then ddj indicator
                    // bytes into this object's indicator at 2 + deb. The two loops differ only in
                    // whether pointers are stepped as int or as long, to match IntPtr.Size.
                    if (attribute.ddx == 108 && attribute.e().ddg)
					{
                        IntPtr src = inst.i();
                        var  srcSize = attribute.k;
                        var  dstSize = attribute.e().ddj;

                        if(IntPtr.Size == 4)
                        {
                            // 32bit OS
                            for (int i = 0; i < srcSize; i++)
                            {
                                Marshal.WriteByte(basePtr, Marshal.ReadByte(src)); basePtr = (IntPtr)((int)basePtr + 1); src = (IntPtr)((int)src + 1);
                            }

                            IntPtr dstInd = inst.j(); 
                            IntPtr indPtr = NativeBuffer.a(j(), 2 + attribute.deb);

                            for (int i = 0; i < dstSize; i++)
                            {
                                Marshal.WriteByte(indPtr, Marshal.ReadByte(dstInd)); dstInd = (IntPtr)((int)dstInd + 1); indPtr = (IntPtr)((int)indPtr + 1); 
                            }
                          }
                          else
                          {
                            // 64bit OS
                            for (int i = 0; i < srcSize; i++)
                            {
                                Marshal.WriteByte(basePtr, Marshal.ReadByte(src)); basePtr = (IntPtr)((long)basePtr + 1); src = (IntPtr)((long)src + 1);
                            }

                            IntPtr dstInd = inst.j();
                            IntPtr indPtr = NativeBuffer.a(j(), 2 + attribute.deb);

                            for (int i = 0; i < dstSize; i++)
                            {
                                Marshal.WriteByte(indPtr, Marshal.ReadByte(dstInd)); dstInd = (IntPtr)((long)dstInd + 1); indPtr = (IntPtr)((long)indPtr + 1);
                            }                            
                        }
                    }
                    else
                    {
                        // Otherwise the slot only receives a pointer to the value's instance.
                        Marshal.WriteIntPtr(basePtr, inst.i());
                    }
					return;
				// Scalar attributes are written by this.a into the slot at offset j.
				case 2:
				case 12:
                    var intPtr = NativeBuffer.a(this.i(), (int)attribute.j);
                    this.a(value, attribute, intPtr);
					return;
				default:
                    var nextPtr = NativeBuffer.a(this.i(), (int)attribute.j);
                    this.a(value, attribute, nextPtr);
					return;
			}
		}

	}

	/// <exclude/>
	internal class TableCollection : ArrayCollection
	{
		public TableCollection(string source, OciCommand allocator)
			: this(OracleTypeInfo.a(source, (ConnectionContext2)allocator), allocator)
		{
		}

		public TableCollection(OracleTypeInfo value, OciCommand allocator)
			: base(value, allocator)
		{
		}

		internal TableCollection(HandleRef buffer, IntPtr ind, OracleTypeInfo value, OciCommand allocator, bool isNull, bool fromDbValue)
			: base(buffer, ind, value, allocator, isNull, fromDbValue)
		{
		}

		/// <summary>
		/// Uses OCITableLast because deleted elements can leave gaps, so the last index need not be
		/// Count - 1; the handles come from dsr rather than g().
		/// </summary>
		protected override int GetLastIndex()
		{
			int index;
			g().a(f().OCITableLast(dsr.i(), dsr.j(), dsw, out index));
			return index;
		}

		/// <summary>
		/// Deletes element i with OCITableDelete; RemoveAt then resets the cached count.
		/// </summary>
		protected override void DeleteElementAt(int i)
		{
			g().a(f().OCITableDelete(dsr.i(), dsr.j(), i, dsw));
		}
	}
}
