/*
 * Converts column values between a wire byte buffer and .NET values for object-typed columns,
 * choosing the conversion by the type code from d() or the OracleDbType from c(). Some codes are
 * stored inline in the buffer at offset A_1, such as length-prefixed timestamps, intervals,
 * two-byte cursor handles and header-prefixed LOB locators. Strings, serialized objects and ref
 * locators go instead into a side Hashtable keyed by that same offset. SetOutputValues must supply
 * the Hashtable before any of these buffered paths run. Codes that match no case fall through to
 * DataReaderBase.
 */
namespace Devart.Data.Oracle
{
	using Devart.Common;
	using System;
	using System.Collections;
	using System.Data;
	using System.Runtime.CompilerServices;
	using System.Text;

	internal class ObjectValueConverter : DataReaderBase
	{
		/// <summary>
		/// Supplied through SetOutputValues and never created here. Every method that calls
		/// EnsureObjectBuffer throws ArgumentNullException until it has been set.
		/// </summary>
		private Hashtable objectBuffer;
		/// <summary>
		/// The base receives Encoding.Unicode when the provider reports Unicode support, and
		/// otherwise the encoding returned by the session's wire stream.
		/// </summary>
		public ObjectValueConverter(OracleSession A_0, int A_1, int A_2, Type A_3, OracleTypeInfo A_4)
			: base(A_0, A_1, A_2, A_3, A_0.GetProvider().IsUnicodeSupported() ? Encoding.Unicode : A_0.WireStream.p(), A_4)
		{
		}

		public override OracleTimeStampValue GetOracleTimeStamp(byte[] A_0, int A_1, int A_2)
		{
			switch (this.d())
			{
				case 187:
				case 188:
				case 232:
					// The byte at A_1 is the payload length, so a zero length yields
					// OracleTimeStampValue.dmx; for example a length byte of 11 makes the
					// converter read 11 bytes starting at A_1 + 1.
					if (A_0[A_1] == 0)
					{
						return OracleTimeStampValue.dmx;
					}
					return OracleBinaryConverter.ReadTimeStamp(A_0, A_1 + 1, (int)A_0[A_1], this.c());
				default:
					break;
			}
			return base.GetOracleTimeStamp(A_0, A_1, A_2);
		}

		public override DecimalValue GetOracleIntervalYm(byte[] A_0, int A_1, int A_2)
		{
			if (this.d() == 190)
			{
				return OracleBinaryConverter.ReadTimeSpan(A_0, A_1);
			}
			return base.GetOracleIntervalYm(A_0, A_1, A_2);
		}

		public override DateTimeValue GetOracleIntervalDs(byte[] A_0, int A_1, int A_2)
		{
			try
			{
				int typeCode = this.d();
				if (typeCode == 189)
				{
					return OracleBinaryConverter.ReadIntervalYM(A_0, A_1);
				}
				return base.GetOracleIntervalDs(A_0, A_1, A_2);
			}
			catch
			{
				// Any failure, including a bad cast or a short buffer, is replaced by an
				// InvalidOperationException, and the original exception is not kept.
				throw new InvalidOperationException(string.Format(ResourceLookup.a("ConvertFailed"), this.ig(), typeof(DateTimeValue)));
			}
		}

		public override ConvertedValue GetOracleLob(byte[] A_0, int A_1, bool A_2, bool A_3)
		{
			try
			{
				int typeCode = this.d();
				switch (typeCode)
				{
					case 112:
					case 113:
					case 114:
					case 115:
						{
							// The layout is a two-byte type, then a two-byte length, then the
							// locator bytes; a length of 20 copies A_0[A_1 + 4] through A_0[A_1 +
							// 23]. A length that reads as negative makes the allocation throw, and
							// the catch rewraps it.
							short lobType = EndianBitConverter.ToInt16(A_0, A_1);
							int length = EndianBitConverter.ToInt16(A_0, A_1 + 2);
							byte[] locatorBytes = new byte[length];
							Buffer.BlockCopy(A_0, A_1 + 4, locatorBytes, 0, length);
							byte[] bufferedBytes;
							// This path does not call EnsureObjectBuffer, so the locator is built
							// with null buffered bytes both when no Hashtable is set and when the
							// offset has no entry.
							if (this.objectBuffer != null)
							{
								bufferedBytes = (byte[])this.objectBuffer[A_1];
							}
							else
							{
								bufferedBytes = null;
							}
							return new OracleLobLocator(this.g(), lobType, locatorBytes, bufferedBytes, this.f());
						}
					default:
						return base.GetOracleLob(A_0, A_1, A_2, A_3);
				}
			}
			catch
			{
				throw new InvalidOperationException(string.Format(ResourceLookup.a("ConvertFailed"), this.ig(), typeof(DateTimeValue)));
			}
		}

		public override IOciStatement GetOracleString(byte[] A_0, int A_1, bool A_2)
		{
			// The handle is two bytes, low byte first: the bytes 0x34 and 0x12 give 0x1234, which
			// is 4660. Two zero bytes produce a statement with no handle.
			if (A_0[A_1] == 0 && A_0[A_1 + 1] == 0)
			{
				return new OracleStatement(this.g());
			}
			return new OracleStatement(this.g(), (short)((int)A_0[A_1 + 1] << 8 | (int)A_0[A_1]), 3, CursorState.c);
		}

		public override void WriteValue(byte[] A_0, int A_1, object A_2)
		{
			try
			{
				int typeCode = this.d();
				switch (typeCode)
				{
					// Only ToString() is stored, so ReadString, GetChar and GetBytes later return
					// the text and not the original object.
					case 1:
					case 5:
					case 9:
					case 96:
					case 97:
						this.EnsureObjectBuffer();
						if (A_2 != null)
						{
							string value = A_2.ToString();
							this.objectBuffer[A_1] = value;
						}
						else
						{
							this.objectBuffer[A_1] = null;
						}
						break;

					case 58:
					case 108:
					case 122:
					case 247:
					case 248:
						this.EnsureObjectBuffer();
						if (A_2 != null && A_2 != DBNull.Value)
						{
							// The serializer is found through g().a(i()) and then a(j()), the same
							// lookup ReadBufferedObject uses to Deserialize, so the two lookups
							// must stay matched.
							CachedStatement statement = (CachedStatement)this.g().a(this.i());
							this.objectBuffer[A_1] = statement.a(this.j()).Serialize(A_2);
						}
						else
						{
							this.objectBuffer[A_1] = null;
						}
						break;

					case 187:
					case 188:
					case 232:
						{
							// Null or DBNull leaves the buffer untouched, so whatever bytes are
							// already at A_1 stay in place.
							if (A_2 == null || A_2 == DBNull.Value)
							{
								return;
							}
							OracleTimeStampValue timeStamp = (OracleTimeStampValue)A_2;
							// The length byte is written before the payload, matching the layout
							// that GetOracleTimeStamp expects.
							A_0[A_1] = OracleBinaryConverter.GetTimeStampLength(timeStamp, this.d());
							OracleBinaryConverter.WriteTimeStamp(A_0, A_1 + 1, timeStamp, this.d(), ((OracleSession)this.g()).WireStream.SupportsLocalTimeZone());
							break;
						}

					case 190:
						{
							if (A_2 == null || A_2 == DBNull.Value)
							{
								return;
							}
							DecimalValue decimalValue = (DecimalValue)A_2;
							OracleBinaryConverter.WriteTimeSpan(A_0, A_1, decimalValue);
							return;
						}

					case 189:
						{
							if (A_2 == null || A_2 == DBNull.Value)
							{
								return;
							}
							DateTimeValue dateTimeValue = (DateTimeValue)A_2;
							OracleBinaryConverter.WriteIntervalYM(A_0, A_1, dateTimeValue);
							return;
						}

					case 102:
					case 116:
						{
							if (A_2 == null || A_2 == DBNull.Value)
							{
								return;
							}
							OracleStatement statement = (OracleStatement)A_2;
							// Handle zero is written as two zero bytes, the marker that
							// GetOracleString treats as "no cursor".
							if (statement.GetHandleId() == 0)
							{
								A_0[A_1] = 0;
								A_0[A_1 + 1] = 0;
								return;
							}
							// Written low byte first to mirror GetOracleString; 4660 is written as
							// 0x34 then 0x12. Handles above 65535 lose their high bits through the
							// byte casts.
							A_0[A_1] = (byte)statement.GetHandleId();
							A_0[A_1 + 1] = (byte)(statement.GetHandleId() >> 8);
							return;
						}

					case 110:
						this.EnsureObjectBuffer();
						if (A_2 == null || A_2 == DBNull.Value)
						{
							this.objectBuffer[A_1] = null;
						}
						else
						{
							// The locator bytes stored here are what GetOracleRef turns back into
							// a RefDereferencer.
							RefDereferencer reference = (RefDereferencer)A_2;
							this.objectBuffer[A_1] = reference.GetRefLocator();
						}
						break;

					case 112:
					case 113:
					case 114:
					case 115:
						{
							if (A_2 == null || A_2 == DBNull.Value)
							{
								return;
							}
							OracleLobLocator locator = (OracleLobLocator)A_2;
							// Writes the same type, length and locator header that GetOracleLob
							// parses.
							Buffer.BlockCopy(EndianBitConverter.GetBytes(locator.GetOracleType()), 0, A_0, A_1, 2);
							byte[] locatorBytes = locator.LoadLocator();
							Buffer.BlockCopy(EndianBitConverter.GetBytes(locatorBytes.Length), 0, A_0, A_1 + 2, 2);
							Buffer.BlockCopy(locator.LoadLocator(), 0, A_0, A_1 + 4, locatorBytes.Length);
							return;
						}

					default:
						base.WriteValue(A_0, A_1, A_2);
						break;
				}
			}
			catch
			{
				// Unlike the read paths, this message puts the source type object first and ig()
				// second.
				throw new InvalidOperationException(string.Format(ResourceLookup.a("ConvertFailed"), typeof(object), this.ig()));
			}
		}

		protected override string ReadEncodedTrimmedString(byte[] A_0, int A_1, int A_2, Encoding A_3)
		{
			// The byte arguments and the encoding are ignored; the text comes only from the
			// Hashtable entry at A_1. Only trailing spaces are removed, so "AB  " becomes "AB",
			// while a null entry becomes "".
			this.EnsureObjectBuffer();
			string value = (string)this.objectBuffer[A_1];
			if (value == null)
			{
				return "";
			}
			return value.TrimEnd(new char[]
			{
				' '
			});
		}

		protected override string ReadTrimmedString(byte[] A_0, int A_1, int A_2)
		{
			this.EnsureObjectBuffer();
			string value = (string)this.objectBuffer[A_1];
			if (value == null)
			{
				return "";
			}
			return value.TrimEnd(new char[]
			{
				' '
			});
		}

		protected override string ReadString(byte[] A_0, int A_1, int A_2)
		{
			this.EnsureObjectBuffer();
			// Same lookup as the trimmed readers, but trailing spaces are kept.
			string value = (string)this.objectBuffer[A_1];
			if (value == null)
			{
				return "";
			}
			return value;
		}

		public override char GetChar(byte[] A_0, int A_1, int A_2)
		{
			DbType dbType = this.brw;
			switch (dbType)
			{
				case DbType.AnsiString:
				case DbType.String:
				case DbType.StringFixedLength:
				case DbType.AnsiStringFixedLength:
					// Returns the first character of the buffered string, or '\0' when the entry
					// is null or empty.
					this.EnsureObjectBuffer();
					{
						string value = (string)this.objectBuffer[A_1];
						if (value != null)
						{
							if (!(value == ""))
							{
								return value[0];
							}
						}
						return '\0';
					}

				default:
					return base.GetChar(A_0, A_1, A_2);
			}
		}

		public override byte[] GetBytes(byte[] A_0, int A_1, int A_2)
		{
			DbType dbType = this.brw;
			switch (dbType)
			{
				case DbType.AnsiString:
				case DbType.String:
				case DbType.AnsiStringFixedLength:
				case DbType.StringFixedLength:
					{
						this.EnsureObjectBuffer();
						string value = (string)this.objectBuffer[A_1];
						if (value == null || value == "")
						{
							return new byte[0];
						}
						// The buffered string is encoded through brx, and a null or empty entry
						// gives an empty array.
						return this.brx.GetBytes(value);
					}

				default:
					return base.GetBytes(A_0, A_1, A_2);
			}
		}

		public override IObjectValue GetOracleObject(byte[] A_0, int A_1, bool A_2, IObjectValue A_3)
		{
			// The object, collection, XML and AnyData getters each check c() and share
			// ReadBufferedObject for their own types.
			OracleDbType oracleDbType = this.c();
			if (oracleDbType == OracleDbType.Object)
			{
				return (IObjectValue)this.ReadBufferedObject(A_0, A_1, A_2);
			}
			return base.GetOracleObject(A_0, A_1, A_2, A_3);
		}

		public override NodeFlags GetOracleCollection(byte[] A_0, int A_1, bool A_2, NodeFlags A_3)
		{
			OracleDbType oracleDbType = this.c();
			if (oracleDbType == OracleDbType.Array || oracleDbType == OracleDbType.Table)
			{
				return (NodeFlags)this.ReadBufferedObject(A_0, A_1, A_2);
			}
			return base.GetOracleCollection(A_0, A_1, A_2, A_3);
		}

		public override global::OracleXmlValue GetOracleXml(byte[] A_0, int A_1, bool A_2, global::OracleXmlValue A_3)
		{
			OracleDbType oracleDbType = this.c();
			if (oracleDbType == OracleDbType.Xml)
			{
				OracleXmlValue value = (OracleXmlValue)this.ReadBufferedObject(A_0, A_1, A_2);
				if (value == null)
				{
					return null;
				}
				// When IntParser.a returns true for the XmlData of the new value and of A_3, the
				// caller's existing instance A_3 is returned in its place.
				if (A_3 != null && IntParser.a(value.XmlData(), ((OracleXmlValue)A_3).XmlData()))
				{
					return A_3;
				}
				return value;
			}
			return base.GetOracleXml(A_0, A_1, A_2, A_3);
		}

		public override AnyDataValueBase GetOracleAnyData(byte[] A_0, int A_1, bool A_2, AnyDataValueBase A_3)
		{
			OracleDbType oracleDbType = this.c();
			if (oracleDbType == OracleDbType.AnyData)
			{
				return (TypedValue)this.ReadBufferedObject(A_0, A_1, A_2);
			}
			return base.GetOracleAnyData(A_0, A_1, A_2, A_3);
		}

		private object ReadBufferedObject(byte[] A_0, int A_1, bool A_2)
		{
			// When i() is null, no cached statement can supply a serializer, so the value is
			// decoded from the bytes by the three-argument d.
			if (this.i() == null)
			{
				return this.d(A_0, A_1, A_2);
			}
			OracleDbType oracleDbType = this.c();
			switch (oracleDbType)
			{
				case OracleDbType.Array:
				case OracleDbType.Object:
				case OracleDbType.Table:
				case OracleDbType.Xml:
				case OracleDbType.AnyData:
					{
						this.EnsureObjectBuffer();
						// A missing entry passes null to Deserialize.
						byte[] data = (byte[])this.objectBuffer[A_1];
						return ((CachedStatement)this.g().a(this.i())).a(this.j()).Deserialize(data);
					}

				default:
					return this.d(A_0, A_1, A_2);
			}
		}

		public override LobHandle GetOracleRef(byte[] A_0, int A_1, bool A_2, LobHandle A_3)
		{
			if (this.d() == 110)
			{
				this.EnsureObjectBuffer();
				// A missing or null entry returns a null ref instead of throwing.
				byte[] locatorBytes = (byte[])this.objectBuffer[A_1];
				if (locatorBytes == null)
				{
					return null;
				}
				return new RefDereferencer(locatorBytes, this.i(), (OracleSession)this.g());
			}
			return base.GetOracleRef(A_0, A_1, A_2, A_3);
		}

		/// <summary>
		/// Called at the start of each buffered path, so a missing Hashtable fails at once with
		/// ArgumentNullException.
		/// </summary>
		private void EnsureObjectBuffer()
		{
			if (this.objectBuffer == null)
			{
				throw new ArgumentNullException("objectBuffer");
			}
		}

		[SpecialName]
		public override void SetOutputValues(Hashtable A_0)
		{
			// Only the reference is stored, so writes made by WriteValue appear in the caller's
			// Hashtable, and a later call replaces the whole buffer.
			this.objectBuffer = A_0;
		}
	}
}
