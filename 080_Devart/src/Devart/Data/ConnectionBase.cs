/*
 * Base for connections that talk to a remote service through a session and keep data in a local
 * store. Prepare resets the connection under the retry loop, builds an optional metadata client
 * from the MetadataServer URL, asks the subclass for a session, and then opens the local store; if
 * any step fails, it tears everything down and rethrows the error wrapped by the subclass. Execute
 * sends parsed statements to custom or information-schema handlers. ExecuteWithRetry runs an
 * action, resets once when the subclass reports a lost session, and backs off exponentially on
 * transient network errors, up to FetchSize retries.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Devart.Data.Expressions;

namespace Devart.Data
{
	internal abstract class ConnectionBase : IDataCommand, IDisposable
	{
		/// <summary>
		/// Created once by the static constructor, shared by every instance and exposed as
		/// Connection.
		/// </summary>
		protected static IColumnCollection defaultFactory;

		private ConnectionOptions options;

		private string name;

		private string sessionId;

		/// <summary>
		/// Guards canReset so that only one thread at a time resets a lost session.
		/// </summary>
		private readonly object syncRoot;

		/// <summary>
		/// False while a reset is running; another thread that hits a lost session during that time
		/// sees false and throws instead of starting a second reset.
		/// </summary>
		private bool canReset;

		private int commandTimeout = 60;

		/// <summary>
		/// Serves as the retry limit in ExecuteWithRetry; the constructor overwrites it from
		/// FailoverRetries.
		/// </summary>
		private int fetchSize = 7;

		private IDataLoader loader;

		private IColumnCollection parameters;

		protected ConnectionOptions Options => options;

		public IColumnCollection Parameters => parameters;

		public IColumnCollection Connection => defaultFactory;

		public IDataLoader Transaction => loader;

		public virtual int CommandTimeout
		{
			get { return commandTimeout; }
			set { commandTimeout = value; }
		}

		public virtual int FetchSize
		{
			get { return fetchSize; }
			set { fetchSize = value; }
		}

		public bool IsPrepared => options.UtcDates;

		static ConnectionBase() => defaultFactory = new SystemSchemaProvider();

		internal ConnectionBase(ConnectionOptions connectionOptions, string connectionName)
		{
			if (string.IsNullOrEmpty(connectionName))
			{
				throw new ArgumentNullException(connectionName);
			}
			syncRoot = new object();
			canReset = true;
			name = connectionName;
			// Format "N" gives 32 hex digits with no dashes, so each instance gets its own id for
			// its local store.
			sessionId = Guid.NewGuid().ToString("N");
			options = connectionOptions;
			// With the default FailoverRetries of 7, a transient error can be retried up to 7
			// times.
			fetchSize = connectionOptions.FailoverRetries;
		}

		public void Prepare()
		{
			try
			{
				// Passes false, so a lost session during this reset is not met with yet another
				// reset; transient errors are still retried.
				ExecuteWithRetry<int>(false, () => ResetForPrepare());
				INameMapper metadataClient = CreateMetadataClient(options.MetadataServer);
				parameters = this.CreateSession(metadataClient);
				// Opened last, so if an earlier step fails, loader is still null and the catch has
				// nothing to dispose.
				loader = new SqliteTempDatabase(options.CacheFolder, name, sessionId);
			}
			catch (Exception exception)
			{
				// Undoes the steps so that a failed Prepare leaves the object as if it had never
				// been prepared.
				this.Disconnect();
				if (loader != null)
				{
					loader.Dispose();
					loader = null;
				}
				parameters = null;
				throw this.WrapException(exception);
			}
		}

		private int ResetForPrepare()
		{
			this.ResetConnection();
			return 1;
		}

		public virtual IDataReaderCore Execute(Devart.Data.Expressions.SqlNode node, bool flag = false)
		{
			switch (node.Type)
			{
				case SqlNodeType.Custom:
				{
					SqlCustomStatement sqlCustomStatement = (SqlCustomStatement)node;
					object tag = sqlCustomStatement.Tag;
					// The statement's Tag names the operation; a tag that is not a string arrives
					// as null, which the base ExecuteCustom rejects.
					return this.ExecuteCustom(sqlCustomStatement, tag as string);
				}
				case SqlNodeType.InformationSchema:
				{
					SqlInformationSchemaStatement sqlInformationSchemaStatement = (SqlInformationSchemaStatement)node;
					// A UNION and a single SELECT use different InformationSchemaQuery
					// constructors.
					if (sqlInformationSchemaStatement.Statement.Type != SqlNodeType.Union)
					{
						return new InformationSchemaQuery<IDataCommand>(this, (SqlSelect)sqlInformationSchemaStatement.Statement);
					}
					return new InformationSchemaQuery<IDataCommand>(this, (SqlUnion)sqlInformationSchemaStatement.Statement);
				}
				default:
				{
					break;
				}
			}
			throw new NotSupportedException(string.Format("Statement type '{0}' is not supported.", node.Type));
		}

		protected virtual IDataReaderCore ExecuteCustom(SqlCustomStatement statement, string operation)
		{
			if (operation == "local")
			{
				// Only "local" is handled here, and it is served from the local store that Prepare
				// opened.
				return this.Transaction.Load(statement, null);
			}
			throw new NotSupportedException(string.Format("Unknown type of custom operation: '{0}'.", operation));
		}

		public void Dispose()
		{
			this.Unprepare();
		}

		public void Unprepare()
		{
			this.Disconnect();
			// Clearing depends on the loader, so calling Unprepare a second time, or before
			// Prepare, only calls Disconnect.
			if (loader != null)
			{
				loader.Dispose();
				loader = null;
				parameters = null;
			}
		}

		protected T ExecuteWithRetry<T>(Func<T> action) => ExecuteWithRetry<T>(true, action);

		protected virtual bool IsTransientError(Exception exception)
		{
			// Walks the whole inner-exception chain, so a network error wrapped by other layers
			// still counts as transient.
			for (Exception ex = exception; ex != null; ex = ex.InnerException)
			{
				WebException webException = ex as WebException;
				if (webException != null)
				{
					// When there is an HTTP response, only 502, 503 and 504 are transient; any
					// other status returns false at once, without looking at deeper inner
					// exceptions.
					if (webException.Response != null)
					{
						HttpWebResponse httpWebResponse = webException.Response as HttpWebResponse;
						if (httpWebResponse != null)
						{
							int statusCode = (int)httpWebResponse.StatusCode;
							switch (statusCode)
							{
								case 502:
								case 503:
								{
									return true;
								}
							}
							return statusCode == 504;
						}
					}
					else
					{
						// Without a response, the connection-level failures listed here are
						// transient; any other status returns false at once.
						switch (webException.Status)
						{
							case WebExceptionStatus.NameResolutionFailure:
							case WebExceptionStatus.ConnectFailure:
							case WebExceptionStatus.ConnectionClosed:
							case WebExceptionStatus.KeepAliveFailure:
							case WebExceptionStatus.Timeout:
							case WebExceptionStatus.SendFailure:
							case WebExceptionStatus.PipelineFailure:
							case WebExceptionStatus.RequestCanceled:
							case WebExceptionStatus.UnknownError:
							{
								return true;
							}
							default:
							{
								return false;
							}
						}
					}
				}
				// Matches the exact message text only.
				if (ex.Message.Equals("The request was aborted: Could not create SSL/TLS secure channel."))
				{
					return true;
				}
			}
			return false;
		}

		protected virtual bool ValidateOptions(Dictionary<string, string> values) => false;

		protected virtual Dictionary<string, string> GetHeaders() => null;

		/// <summary>
		/// Milliseconds; jitter is also drawn from a range of min(BaseRetryDelay, 1000).
		/// </summary>
		protected virtual int BaseRetryDelay => 300;

		protected T ExecuteWithRetry<T>(bool retryOnSessionLoss, Func<T> action) => ExecuteWithRetry<T>(retryOnSessionLoss, this.FetchSize, action);

		protected T ExecuteWithRetry<T>(bool retryOnSessionLoss, int maxRetries, Func<T> action)
		{
			T result;
			int attempt = 0;
			// Five minutes in milliseconds, the longest any single delay may be.
			int maxDelay = 300000;
			while (true)
			{
				try
				{
					result = action();
				}
				catch (Exception exception)
				{
					// Session loss is checked first, so backoff never retries it.
					if (this.IsSessionLost(exception))
					{
						if (retryOnSessionLoss)
						{
							// Resets at most once per call, because retryOnSessionLoss is cleared.
							// If another thread is already resetting, this call falls through and
							// throws. The finally block restores canReset even when
							// ResetConnection throws, and that exception propagates unwrapped.
							// After a reset, continue runs the action again.
							lock (syncRoot)
							{
								if (canReset)
								{
									canReset = false;
									retryOnSessionLoss = false;
									try
									{
										this.ResetConnection();
									}
									finally
									{
										canReset = true;
									}
									continue;
								}
							}
						}
						throw this.WrapException(exception);
					}
					if (this.IsTransientError(exception) && attempt < maxRetries)
					{
						// The delay doubles with each attempt, plus jitter of TickCount modulo
						// min(base, 1000). With a base of 300, attempt 0 waits 300..599 ms and
						// attempt 3 waits 2400..2699 ms.
						int delay = (1 << attempt) * this.BaseRetryDelay + Math.Abs(Environment.TickCount % ((this.BaseRetryDelay >= 1000) ? 1000 : this.BaseRetryDelay));
						if (delay > maxDelay)
						{
							delay = maxDelay;
						}
						// If the shifted product wrapped negative at a large attempt count, it is
						// raised back to the base delay.
						if (delay < this.BaseRetryDelay)
						{
							delay = this.BaseRetryDelay;
						}
						Thread.Sleep(delay);
						attempt++;
						continue;
					}
					// Non-transient errors, and transient ones after maxRetries attempts, are
					// wrapped by the subclass.
					throw this.WrapException(exception);
				}
				break;
			}
			return result;
		}

		private static INameMapper CreateMetadataClient(string metadataServer)
		{
			// Returns null for an empty setting or a scheme other than http or https; a relative
			// or malformed URL makes the Uri constructor throw, and Prepare catches that.
			if (!string.IsNullOrEmpty(metadataServer))
			{
				Uri uri = new Uri(metadataServer);
				if (uri.Scheme == "http" || uri.Scheme == "https")
				{
					return new CloudHttpClient(metadataServer);
				}
			}
			return null;
		}

		/// <summary>
		/// Rewinds to position 0 so that readers start at the first byte; the caller owns the
		/// returned stream.
		/// </summary>
		protected Stream ToMemoryStream(string text)
		{
			MemoryStream memoryStream = new MemoryStream();
			Encoding utF = Encoding.UTF8;
			byte[] bytes = utF.GetBytes(text);
			memoryStream.Write(bytes, 0, bytes.Length);
			memoryStream.Position = 0L;
			return memoryStream;
		}

		/// <summary>
		/// Prepare calls ResetConnection directly, and ExecuteWithRetry calls it after a lost
		/// session; Unprepare and a failed Prepare call Disconnect.
		/// </summary>
		protected abstract void ResetConnection();

		protected abstract void Disconnect();

		protected abstract IColumnCollection CreateSession(INameMapper metadataClient);

		protected abstract int GetRetryLimit(ConnectionOptions connectionOptions);

		/// <summary>
		/// Decides which failures lead to one reset-and-retry in ExecuteWithRetry.
		/// </summary>
		protected abstract bool IsSessionLost(Exception exception);

		/// <summary>
		/// Turns any failure into the provider's DbException before it leaves Prepare or
		/// ExecuteWithRetry.
		/// </summary>
		protected abstract DbException WrapException(Exception exception);
	}
}
