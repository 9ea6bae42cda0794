using System;

namespace eltero.core
{
    /// <summary>
    /// A block of registrations whose objects are injected when it is disposed.
    /// </summary>
    public interface IInjectScope : IDisposable
    {
    }
}
