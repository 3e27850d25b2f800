/*
 * Holds progress state for an operation and pushes changes out through the ProgressChanged event.
 * Setting CurrentValue, FinishProgress, SetMessage and StartProgress all lead to Invoke, which
 * sends the current value and the last stored message together. MaxValue and StartValue are plain
 * stored numbers that raise nothing and are not part of the event data.
 */
namespace ProgressReporting
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using Devart.SytaTor;
    using Devart.SytaTor.Repository;

    internal class ProgressTracker : IProgress
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProgressTracker()
        {
            // A default CancellationToken can never be cancelled, so work that watches it runs to
            // the end unless a caller assigns another token.
            this.CancellationToken = new CancellationToken();
            this.MaxValue = 100;
            this.StartValue = 0;
        }

        public CancellationToken CancellationToken {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return cancellationToken; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { cancellationToken = value; }
        }

        public int CurrentValue {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return currentValue; }
            // Every set raises the event, even when the value has not changed.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { currentValue = value; Invoke(); }
        }

        public int MaxValue {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return maxValue; }
                        [MethodImpl(MethodImplOptions.NoInlining)]
            set { maxValue = value; }
        }

        public int StartValue {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return startValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { startValue = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FinishProgress()
        {
           // Goes through the property so that reaching MaxValue raises the event; with the
           // defaults, listeners see 100.
           this.CurrentValue = this.MaxValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMessage(string message)
        {            
            this.message = message;
            this.Invoke();        
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMessage(Exception error)
        {
            this.message = error.Message;
            this.Invoke();              
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartProgress(string message)
        {
            // Only stores the message and reports it; CurrentValue keeps whatever it had, so a
            // restarted operation must reset it itself.
            this.message = message;
            this.Invoke();                        
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Invoke()
        {
            // Copies the delegate to a local first, so a handler removed on another thread between
            // the null check and the call cannot leave a null to invoke.
            EventHandler<ProgressEventArgs> handler = this.progressChanged;
            if (handler != null) {
                // The value is widened to long and the message is passed as an object; with no
                // subscribers the update is dropped.
                handler((object) this, new ProgressEventArgs((long) this.CurrentValue, (object) this.message));
            }
        }

        public event EventHandler<ProgressEventArgs> ProgressChanged {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add {
                EventHandler<ProgressEventArgs> oldHandlers;
                EventHandler<ProgressEventArgs> progress = this.progressChanged;
                // Lock-free subscribe: combine against a snapshot and publish with CompareExchange
                // only if the field still holds that snapshot, otherwise retry with the value
                // another thread wrote.
                do {
                    oldHandlers = progress;
                    EventHandler<ProgressEventArgs> newHandlers = (EventHandler<ProgressEventArgs>) Delegate.Combine(oldHandlers, value);
                    progress = Interlocked.CompareExchange<EventHandler<ProgressEventArgs>>(ref this.progressChanged, newHandlers, oldHandlers);
                }
                while (progress != oldHandlers);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove {
                EventHandler<ProgressEventArgs> oldHandlers;
                EventHandler<ProgressEventArgs> progress = this.progressChanged;
                do {
                    oldHandlers = progress;
                    // Removal mirrors add; Delegate.Remove leaves the list unchanged when the
                    // handler is not subscribed.
                    EventHandler<ProgressEventArgs> newHandlers = (EventHandler<ProgressEventArgs>) Delegate.Remove(oldHandlers, value);
                    progress = Interlocked.CompareExchange<EventHandler<ProgressEventArgs>>(ref this.progressChanged, newHandlers, oldHandlers);
                }
                while (progress != oldHandlers);
            }
        }

        private int currentValue;

        private string message;

        private CancellationToken cancellationToken;

        private int maxValue;

        private int startValue;

        private EventHandler<ProgressEventArgs> progressChanged;
    }
}
