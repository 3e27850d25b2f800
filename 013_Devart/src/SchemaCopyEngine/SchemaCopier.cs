/*
 * Copies single database items between a source and a target connection using its own private copy
 * of the option group. The constructor clones the options and then forces two settings, so the
 * caller's group is left unchanged. CopyItemAsync runs IbpQ9RrU7m on the thread pool.
 * ErrorReporter adapts the shell's error-provider interface so that each error is forwarded to an
 * ErrorSink, tagged with the item it came from. The fields are set only in the constructor.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using Evqj4yu2Sgi5UmPKeV;
using dUQm0ZFc9aonLxM1Di;

namespace SchemaCopyEngine
{
    internal partial class SchemaCopier
    {
        private readonly Devart.Shell.IOptionGroup options;
        private readonly Devart.SytaTor.IDataConnectionSupport sourceConnection;
        private readonly Devart.SytaTor.IDataConnectionSupport targetConnection;

        public SchemaCopier(Devart.Shell.IOptionGroup options, Devart.SytaTor.IDataConnectionSupport sourceConnection, Devart.SytaTor.IDataConnectionSupport targetConnection)
        {
            // The clone keeps the forced values below out of the caller's option group.
            this.options = (Devart.Shell.IOptionGroup)options.Clone();
            // This overrides whatever error handling mode the caller chose.
            this.options.SetValue("ErrorHandlingMode", Devart.SytaTor.ErrorHandlingMode.Stop);

            this.options.SetValue("ScriptCreateDatabase", true);

            this.sourceConnection = sourceConnection;
            this.targetConnection = targetConnection;
        }

        public Task CopyItemAsync(CancellationToken token, IProgress<int> progressListener, ErrorSink errorListener, DatabaseItemModel item)
        {
            // Passing the token to Task.Run means a token cancelled before the work starts yields
            // a canceled task without running IbpQ9RrU7m.
            return Task.Run(() => IbpQ9RrU7m(token, progressListener, errorListener, item), token);
        }

        private class ErrorReporter : Devart.Shell.IErrorProvider
        {
            public readonly ErrorSink errorSink;
            public readonly DatabaseItemModel errorItem;

            public ErrorReporter(ErrorSink errorListener, DatabaseItemModel item)
            {
                errorSink = errorListener;
                errorItem = item;
            }

            /// <summary>
            /// Only the category and status-bar text reach the sink; the full message is kept only
            /// in the returned Error, which has a null first argument and an empty span.
            /// </summary>
            public Devart.Shell.IError AddError(Devart.Shell.ErrorCategory errorCategory, string statusBarMessage, string errorMessage, object value)
            {
                errorSink.ReportError(errorItem, errorCategory, statusBarMessage);
                return new Devart.Shell.Common.Error(null, errorCategory, statusBarMessage, errorMessage, Devart.Shell.TextSpan.Empty);
            }

            /// <summary>
            /// Returning false means navigation is never offered, so the two methods below, which
            /// throw NotSupportedException, should not be reached through navigation.
            /// </summary>
            public bool CanNavigate(Devart.Shell.IError error)
            {
                return false;
            }

            public void NavigateToError(Devart.Shell.IError error)
            {
                throw new NotSupportedException();
            }

            public void OnRemoveError(Devart.Shell.IError error)
            {
                throw new NotSupportedException();
            }
        }
    }
}
