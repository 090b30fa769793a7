using System;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Base of the disposable classes: Dispose() runs Dispose(true) once; the finalizer runs
    /// Dispose(false), when only unmanaged resources may be released.
    /// </summary>
    public abstract class DisposableObject : IDisposable
    {
        ~DisposableObject()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
        }
    }
}
