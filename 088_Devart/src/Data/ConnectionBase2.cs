/*
 * Wraps a remote data source in a connection that logs in, builds a session and a handle on Open,
 * and turns SQL nodes into commands. Open runs the abstract Authenticate through ExecuteWithRetry,
 * then builds proxy credentials, asks the subclass for a session and creates a ConnectionHandle
 * from the settings, prefix and instance id. Any failure there undoes the state and rethrows
 * through TranslateException. ExecuteWithRetry is the shared retry loop: on authorization errors
 * it logs in again once under syncRoot, and on transient network errors it backs off
 * exponentially. Subclasses supply login, reset, session creation and error classification.
 */
namespace Devart.Data {
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Net.NetworkInformation;
	using System.Threading;
	using System.Data.Common;
	using System.Net;
	using Devart.Data.Expressions;

	internal abstract class ConnectionBase2 : IConnection, IDisposable {
		// Used for the reauthorization expired/revoked credentials
		private readonly object syncRoot;
		/// <summary>
		/// Cleared only while Authenticate runs under syncRoot in ExecuteWithRetry. A nested
		/// authorization failure on that same thread, which the reentrant lock lets in, sees false
		/// and throws instead of starting a second login.
		/// </summary>
		private bool isAuthorized;
		private string connectionClassPrefix;
		private string instanceId;
		private ConnectionParameters scope;
		private ConnectionSession metadata;
		private ISessionHandle connectionPool;

		internal ConnectionBase2(ConnectionParameters scope, string connectionClassPrefix) {
			if (string.IsNullOrEmpty(connectionClassPrefix))
				throw new ArgumentNullException(connectionClassPrefix);
			
			this.syncRoot = new object();
			this.isAuthorized = true;

			this.connectionClassPrefix = connectionClassPrefix;
			// The "N" format gives 32 hex digits with no hyphens. The value is passed to
			// ConnectionHandle to tell this instance apart.
			this.instanceId = Guid.NewGuid().ToString("N");
			this.scope = scope;

			// Replaces the field initializer of 7, so the retry limit always comes from the
			// connection parameters.
			this.maxRetries = scope.MaxRetryNumber;
		}

		protected ConnectionParameters GetOptions() {
			return scope;
		}

		public ConnectionSession GetActiveSession() {
			return metadata;
		}

		public ConnectionSession GetDefaultProvider() {
			return DefaultProvider;
		}

		public ISessionHandle GetConnectionHandle() {
			return connectionPool;
		}

		private int commandTimeout = 60;

		public virtual int GetTimeout() {
			return commandTimeout;
		}

		public virtual void SetTimeout(int value) {
			commandTimeout = value;
		}

		private int maxRetries = 7;

		public virtual int GetMaxRetryCount() {
			return maxRetries;
		}

		public virtual void SetMaxRetryCount(int value) {
			maxRetries = value;
		}

		public bool IsConnected() {
			return scope.IsActive;
		}

		public void Open() {

			try {
				// reauthorize is false, so an authorization error during the first login is
				// translated and thrown at once rather than calling Authenticate again inside
				// itself. Transient errors are still retried.
				ExecuteWithRetry<int>(false, () => {
					Authenticate();
					return 1;
				});

				ICredentials credentials = CreateCredentials(scope.ProxyUrl);
				metadata = CreateSession(credentials);

				connectionPool = new ConnectionHandle(scope.EnvironmentSettings, connectionClassPrefix, instanceId);
			} catch (Exception ex) {
				// Rolls back in reverse: subclass state first, then the handle and the session.
				// The caller therefore never sees a half-open connection, and a later Open starts
				// fresh.
				ResetState();
				if (connectionPool != null) {
					connectionPool.Dispose();
					connectionPool = null;
				}
				metadata = null;
				throw TranslateException(ex);
			}
		}

		/// <summary>
		/// Can be called more than once. After the first call connectionPool is null, so only
		/// ResetState runs again. metadata is cleared only when a handle existed.
		/// </summary>
		public void Close() {
			ResetState();
			if (connectionPool != null) {
				connectionPool.Dispose();
				connectionPool = null;
				metadata = null;
			}
		}

		/// <summary>
		/// Only Custom and InformationSchema nodes are handled here. Any other type throws
		/// NotSupportedException with the node type in the message.
		/// </summary>
		public virtual BaseCommand CreateCommand(SqlNode node, bool nested = false) {
			switch (node.Type) {
				case SqlNodeType.Custom: {
					SqlCustomStatement custom = (SqlCustomStatement)node;
					var tag = (custom.Tag as string);
					return CreateCustomCommand(custom, tag);
				}
				case SqlNodeType.InformationSchema: {
					SqlInformationSchemaStatement objectInfo = (SqlInformationSchemaStatement)node;
					// The inner statement is either a union or a plain select, so it is cast to
					// the matching InformationSchemaCommand constructor.
					if (objectInfo.Statement.Type == SqlNodeType.Union)
						return new InformationSchemaCommand<IConnection>(this, (SqlUnion)objectInfo.Statement);
			
					return new InformationSchemaCommand<IConnection>(this, (SqlSelect)objectInfo.Statement);
				}
				default:
					throw new NotSupportedException(string.Format("Statement type '{0}' is not supported.", node.Type));
			}
		}

		protected virtual BaseCommand CreateCustomCommand(SqlCustomStatement node, string tag) {
			// A Tag that is not a string arrives as null and reaches the exception, as does any
			// tag other than "local". "local" needs an open connection, because
			// GetConnectionHandle is null before Open.
			if (tag == "local")
				return GetConnectionHandle().Execute(node, null);
			throw new NotSupportedException(string.Format("Unknown type of custom operation: '{0}'.", tag));			
		}

		public void Dispose() {
			Close();
		}

		protected abstract void Authenticate();
		protected abstract void ResetState();
		protected abstract ConnectionSession CreateSession(ICredentials credentials);
		protected abstract int GetPoolKey(ConnectionParameters model);
		protected abstract bool IsAuthorizationError(Exception ex);
		protected abstract DbException TranslateException(Exception ex);

		/// <summary>
		/// Walks the exception and its InnerException chain, and the first WebException decides.
		/// With an HttpWebResponse, only 502, 503 and 504 count: 503 gives true, 500 gives false.
		/// With no response, the listed network statuses count. Any link whose message is exactly
		/// the SSL/TLS text also counts.
		/// </summary>
		protected virtual bool IsTransientError(Exception e)
		{
			for (Exception exception = e; exception != null; exception = exception.InnerException)
			{
				WebException webException = exception as WebException;
				if (webException != null)
				{
					if (webException.Response != null)
					{
						HttpWebResponse response = webException.Response as HttpWebResponse;
						if (response != null)
						{
							int statusCode = (int)response.StatusCode;

							// HTTP BadGetaway
							// HTTP Service Unavailable
							// HTTP Gateway Timeout
							switch (statusCode)
							{
								case 502:
								case 503:
								case 504:
									return true;
							}
							return false;
						}
					}
					else
					{
						switch (webException.Status)
						{
							case WebExceptionStatus.NameResolutionFailure:	// The name resolver service could not resolve the host name.
							case WebExceptionStatus.ConnectFailure:
							case WebExceptionStatus.SendFailure:
							case WebExceptionStatus.PipelineFailure:		// The request was a piplined request and the connection was closed before the response was received.
							case WebExceptionStatus.RequestCanceled:		// The request was canceled.
							case WebExceptionStatus.ConnectionClosed:
							case WebExceptionStatus.KeepAliveFailure:		// The connection for a request that specifies the Keep-alive header was closed unexpectedly.
							case WebExceptionStatus.Timeout:				// No response was received during the time-out period for a request.
							case WebExceptionStatus.UnknownError:
								return true;
							default:
								return false;
						}
					}
				}

				// Workaround System exception: "The request was aborted: Could not create SSL/TLS secure channel."
				if (exception.Message.Equals("The request was aborted: Could not create SSL/TLS secure channel."))
				{
					return true;
				}
			}
			return false;
		}

		protected virtual bool HasTransientHeaders(Dictionary<string, string> headers) {
			return false;
		}

		protected virtual Dictionary<string, string> GetExtraHeaders() {
			return null;
		}

		protected T ExecuteWithRetry<T>(Func<T> action) {
			return ExecuteWithRetry<T>(true, action);
		}

		protected virtual int GetRetryBaseDelay() {
			return 300;
		}

		protected T ExecuteWithRetry<T>(bool reauthorize, Func<T> action) {
			return ExecuteWithRetry<T>(reauthorize, GetMaxRetryCount(), action);
		}

		/// <summary>
		/// Loops until action succeeds or an exception escapes as TranslateException. Authorization
		/// errors never use the transient retry budget. Transient errors are retried at most
		/// maxRetries times, so 7 means up to 8 calls in all.
		/// </summary>
		protected T ExecuteWithRetry<T>(bool reauthorize, int maxRetries, Func<T> action) {
			int retryAttempt = 0;
			int retryMaxDelay = 300000;

			while(true) {
				T result;
				try {
					result = action();

					return result;
				} catch (Exception ex) {
					if (IsAuthorizationError(ex)) {
						if (!reauthorize)
							throw TranslateException(ex);

						// The lock makes concurrent callers that hit an expired login run
						// Authenticate one after another, not at the same time. Each thread's
						// reauthorize flag still limits it to one login.
						lock (syncRoot) {
							if (isAuthorized) {
								isAuthorized = false;
								// After one fresh login, a second authorization error from action
								// on this thread is thrown, so bad credentials cannot loop.
								reauthorize = false;

								try {
									Authenticate();
								} catch (Exception authEx) {
									isAuthorized = true;
									throw TranslateException(authEx);
								}
								isAuthorized = true;

								continue;
							}
						}

						throw TranslateException(ex);
					}

					if (IsTransientError(ex) && retryAttempt < maxRetries) {
						// With the default base of 300 ms: attempt 0 gives 300 plus jitter of 0 to
						// 299, so 300 to 599. Attempt 3 gives 2400 plus jitter. From attempt 10,
						// 1024 × 300 = 307200 is cut to the 300000 cap. The lower clamp lifts any
						// value under the base, including a negative one, back to the base.
						int retryDelay = (1 << retryAttempt) * GetRetryBaseDelay() + Math.Abs(Environment.TickCount % (GetRetryBaseDelay() < 1000 ? GetRetryBaseDelay() : 1000));

						if (retryDelay > retryMaxDelay)
							retryDelay = retryMaxDelay;
						if (retryDelay < GetRetryBaseDelay())
							retryDelay = GetRetryBaseDelay();

						Thread.Sleep(retryDelay);
						retryAttempt++;
						continue;
					}

					throw TranslateException(ex);
				}
			}
		}

		/// <summary>
		/// Only http and https proxy URLs produce credentials. Empty or other schemes give null,
		/// and a malformed URL throws from the Uri constructor inside Open's try block.
		/// </summary>
		private static ICredentials CreateCredentials(string url) {
			if (!string.IsNullOrEmpty(url)) {
				Uri uri = new Uri(url);
				if (uri.Scheme == "http" || uri.Scheme == "https")
					return new ProxyCredentials(url);
			}

			return null;
		}

		/// <summary>
		/// Encodes as UTF-8 and rewinds to 0 so the reader starts at the first byte. The caller
		/// owns and disposes the stream.
		/// </summary>
		protected Stream ToStream(string value) {
			MemoryStream stream = new MemoryStream();
			Encoding encoding = Encoding.UTF8;
			byte[] bytes = encoding.GetBytes(value);
			stream.Write(bytes, 0, bytes.Length);
			stream.Position = 0;
			return stream;
		}

		/// <summary>
		/// Creates the shared DefaultProvider once per process, before any instance or static
		/// member is used. GetDefaultProvider returns it.
		/// </summary>
		static ConnectionBase2() {
			DefaultProvider = new DefaultConnectionProvider();
		}
		protected static ConnectionSession DefaultProvider;
	}
}
