/*
 * Abstract base for a provider that chooses text encodings and declares the factory operations
 * each subclass must supply. Every encoding getter branches on the abstract IsUnicodeSupported and
 * falls back to DefaultEncodingProvider.a() when it is false. When it is true, the national
 * encoding also depends on the virtual IsUtf8Enabled, which returns false unless overridden. The
 * Unicode flag is fixed at construction, while the enabled flag starts true and can be changed at
 * any time.
 */
using System.Text;

namespace Devart.Data.Oracle
{
	internal abstract class OracleProviderBase
	{
		#region Fields

		private readonly bool usesUnicode = false;

		#endregion Fields

		#region Constructors

		protected OracleProviderBase(bool bUsesUnicode)
		{
			this.usesUnicode = bUsesUnicode;
		}

		#endregion Constructors

		#region Properties

		public bool UsesUnicode()
		{
			return this.usesUnicode;
		}

		#endregion Properties

		#region Methods
		/// <summary>
		/// With Unicode support this goes through GetNationalEncoding, so it yields
		/// Encoding.Unicode unless a subclass turns IsUtf8Enabled on, in which case it yields
		/// UTF-8.
		/// </summary>
		public Encoding GetDefaultEncoding()
		{
			if (IsUnicodeSupported())
				return this.GetNationalEncoding();
			return DefaultEncodingProvider.a();
		}

		public Encoding GetUtf8Encoding()
		{
			if (IsUnicodeSupported())
				return Encoding.UTF8;
			return DefaultEncodingProvider.a();
		}

		public Encoding GetUnicodeEncoding()
		{
			if (IsUnicodeSupported())
				return Encoding.Unicode;
			return DefaultEncodingProvider.a();
		}

		public Encoding GetNationalEncoding()
		{
			if (IsUtf8Enabled())
				return Encoding.UTF8;
			return Encoding.Unicode;
		}

		/// <summary>
		/// IsUnicodeOnly and IsUtf8 are never both true, and both are false when Unicode is
		/// unsupported.
		/// </summary>
		public bool IsUnicodeOnly()
		{
			return IsUnicodeSupported() && !IsUtf8Enabled();
		}

		public bool IsUtf8()
		{
			return IsUnicodeSupported() && IsUtf8Enabled();
		}


		public abstract void Disconnect();

		public abstract ConnectionContext2 CreateSession();

		public abstract IOciStatement CreateReader(ConnectionContext2 env, bool bCopy);

		public abstract ConvertedValue CreateCommand(ConnectionContext2 env, LobCreateMode mode, bool createV8);

		public abstract ConvertedValue PrepareCommand(ConnectionContext2 env);

		public abstract BindHandle CreateBinding(ConnectionContext2 env, OracleTypeInfo typeInfo);

		public abstract OracleXmlValue CreateTransaction(ConnectionContext2 env, string name);

		public abstract AnyDataValueBase CreateParameter(ConnectionContext2 env, OracleDbType xType, object pData, OracleConnection value);
		
		public abstract LobHandle CreateLob(ConnectionContext2 env, OracleTypeInfo typeInfo, byte[] objNativeHandle);

		public abstract int ComputeBufferSize(int type);

		public abstract int GetMaxCharacterSize();

		public abstract bool IsUnicodeSupported();

		public virtual bool IsUtf8Enabled()
		{
			return false;
		}
		/// <summary>
		/// By default this delegates to SystemCharsetResolver.a().b with the given context, and
		/// subclasses may override it.
		/// </summary>
		public virtual int GetRowSize(ConnectionContext2 env)
		{
			return SystemCharsetResolver.a().b(env);
		}

		public virtual void OnSessionOpened(ConnectionContext2 env)
		{
		}

		#endregion Methods

		#region Implementation

		private bool enabled = true;

		public bool IsEnabled() { return enabled; }
		public void SetEnabled(bool bEnabled) { enabled = bEnabled; }

		#endregion
	}
}
