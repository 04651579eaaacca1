/*
 * Gives subclasses the dispose pattern. The public Dispose runs Dispose(true) at most once, under
 * a lock, then marks the object disposed and suppresses finalization. If Dispose is never called,
 * the finalizer calls Dispose(false) instead.
 */
using System;

namespace Tobii.EyeTracking.Common
{
    /// <summary> A base class for disposables handles all the mundane details of the Dispose method. </summary>
    [CLSCompliant( true )]
    public abstract class DisposableBase : IDisposable
    {
        private readonly object _lockObject = new object();
        private bool _isDisposed;

        ~DisposableBase()
        {
            Dispose( false );
        }

        /// <summary>
        /// When disposeManaged is false the call comes from the finalizer, so only unmanaged
        /// resources should be released.
        /// </summary>
        protected abstract void Dispose( bool disposeManaged );

        public bool IsDisposed
        {
            get
            {
                lock( _lockObject )
                {
                    return _isDisposed;
                }
            }
        }

        public void Dispose()
        {
            lock( _lockObject )
            {
                if( !_isDisposed )
                {
                    Dispose( true );
                    // This is set only after Dispose(true) returns, so if it throws, the flag
                    // stays false and a later call tries again.
                    _isDisposed = true;
                    GC.SuppressFinalize( this );
                }
            }
        }
    }
}
