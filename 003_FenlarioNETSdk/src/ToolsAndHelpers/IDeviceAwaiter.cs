/*
 * Completes with the first device that satisfies the predicate.
 */
using System;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.ToolsAndHelpers
{
    public interface IDeviceAwaiter
    {
        Task<IDevice> WaitFor(Func<IDevice, bool> predicate);
    }
}
