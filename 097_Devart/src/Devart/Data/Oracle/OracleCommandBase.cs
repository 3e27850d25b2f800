/*
 * Serves as the abstract base for a command bound to one connection context, keeping the context,
 * the provider taken from it at construction, the command text and the per-execution state that
 * subclasses fill in: columns, buffer, metadata, position, row count and done/pending flags.
 * Subclasses supply binding, fetching, row access and release, and the base exposes the shared
 * state through plain getters and setters.
 */
using System;
using System.Collections;

namespace Devart.Data.Oracle
{
	internal abstract class OracleCommandBase : IDisposable
	{
		private readonly ConnectionContext2 connection;

		private readonly OracleProviderBase session;

		/// <summary>
		/// Set by SkipNextDispose and cleared by the next Dispose, so it suppresses exactly one
		/// Release call.
		/// </summary>
		private bool skipDispose;

		private string text;

		/// <summary>
		/// Left for subclasses to assign; GetColumns, GetBuffer and GetMetadata return whatever
		/// they stored, null until then.
		/// </summary>
		protected ColumnInfo2[] columns;

		protected byte[] buffer;

		protected Hashtable metadata;

		protected bool isDone;

		protected bool isPending;

		protected string cursorName;

		protected bool hasOutput;

		protected int position;

		protected int rowCount;

		public ConnectionContext2 GetConnection()
		{
			return connection;
		}

		public OracleProviderBase GetSession()
		{
			return session;
		}

		public string GetText()
		{
			return text;
		}

		public abstract void Release();

		public void SkipNextDispose()
		{
			skipDispose = true;
		}

		/// <summary>
		/// Calling SkipNextDispose before Dispose turns that one Dispose into a flag reset with no
		/// Release; a second Dispose then releases as usual.
		/// </summary>
		public void Dispose()
		{
			if (skipDispose)
			{
				skipDispose = false;
			}
			else
			{
				Release();
			}
		}

		public abstract void Reset();

		public virtual void SetText(string value)
		{
			text = value;
		}

		public abstract void BindValues(ColumnInfo2[] parameters, byte[] data, Hashtable values);

		public abstract void UnbindValues(ColumnInfo2[] parameters, byte[] data, Hashtable values);

		public abstract ColumnInfo2[] FetchColumns();

		public abstract bool TryReadRow(int row, BindTarget target);

		public abstract bool IsRowAvailable(int row);

		public abstract void AddParameter(OracleException error);

		protected OracleCommandBase(ConnectionContext2 context)
		{
			connection = context;
			// The provider is captured once here, so GetSession keeps returning it even if the
			// context later reports another one.
			session = context.GetProvider();
			isPending = false;
			cursorName = null;
		}

		/// <summary>
		/// Base versions of GetLongValues and GetChildren return null; callers must handle null
		/// unless a subclass overrides them.
		/// </summary>
		public virtual long[] GetLongValues()
		{
			return null;
		}

		public virtual OracleCommandBase[] GetChildren()
		{
			return null;
		}

		internal bool IsPending()
		{
			return isPending;
		}

		internal string GetCursorName()
		{
			return cursorName;
		}

		public int GetPosition()
		{
			return position;
		}

		public void SetPosition(int value)
		{
			position = value;
		}

		public ColumnInfo2[] GetColumns()
		{
			return columns;
		}

		public byte[] GetBuffer()
		{
			return buffer;
		}

		public Hashtable GetMetadata()
		{
			return metadata;
		}

		public bool HasOutput()
		{
			return hasOutput;
		}

		public bool IsDone()
		{
			return isDone;
		}

		public void SetDone(bool value)
		{
			isDone = value;
		}

		public int GetRowCount()
		{
			return rowCount;
		}

		public void SetRowCount(int value)
		{
			rowCount = value;
		}

		public abstract bool HasMoreRows();

		public abstract int GetAvailableRows();

		public abstract int GetFieldCount();

		public abstract void SetTimeout(int value);

		public abstract CursorState GetCursorState();

		public abstract LexemKind GetSqlInfo();

		public abstract StatementType GetNumberFormat();

		public abstract int GetPrefetchSize();

		public abstract string GetSqlText();
	}
}
