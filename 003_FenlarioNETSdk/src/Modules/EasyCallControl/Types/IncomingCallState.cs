/*
 * Lifecycle of an incoming call, from none through awaiting and resolving a response to accepted
 * or rejected.
 */
namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Types
{
    internal enum IncomingCallState
    {
        NoIncoming,
        AwaitingResponse,
        ResolvingResponse,
        Accepted,
        Rejected
    }
}
