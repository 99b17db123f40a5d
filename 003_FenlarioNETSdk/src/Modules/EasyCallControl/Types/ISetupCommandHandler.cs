/*
 * Gathers the per-feature command handlers into one read-only set: hook, mute, incoming call, hold
 * and swap. The set also carries the shared DeviceState and the teardown handler.
 */
using System.Runtime.CompilerServices;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Commands;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Types
{
    internal interface ISetupCommandHandler
    {
        HookHandler HookHandler { get; }
        MuteHandler MuteHandler { get; }
        IncomingCallHandler IncomingCallHandler { get; }
        HoldHandler HoldHandler { get; }
        SwapHandler SwapHandler { get; }
        DeviceState DeviceState { get; }
        ITeardownHandler TeardownHandler { get; }
    }
}
