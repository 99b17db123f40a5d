/*
 * Extends IApi with an explicit Start and disposal, so the caller controls its lifetime.
 */
using System;
using System.Threading.Tasks;

namespace Fenlario.NET.Sdk.Core.Types
{
    public interface IManualApi : IApi, IDisposable
    {
        Task Start();
    }
}
