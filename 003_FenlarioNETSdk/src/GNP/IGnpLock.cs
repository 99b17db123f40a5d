/*
 * Per-transport lock. Acquire yields a token, and Release needs that same token and transport id;
 * a context returns an IDisposable.
 */
using System;
using System.Threading.Tasks;

namespace Fenlario.NET.Sdk.GNP
{
    internal interface IGnpLock
    {
        Task<string> AcquireGnpLock(string transportId);
        void ReleaseGnpLock(string transportId, string token);
        Task<IDisposable> CreateGnpLockContext(string transportId);
    }
}
