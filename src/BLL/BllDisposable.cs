using System;

namespace BLL
{
    /// <summary>Base of the business-logic classes: disposable, and nothing more.</summary>
    public class BllDisposable : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
