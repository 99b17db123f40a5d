/*
 * Creates call control for a device. SupportsCallControl answers synchronously before creation.
 */
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.Modules.CallControl
{
    public interface ICallControlFactory
    {
        Task<ICallControl> CreateCallControl(IDevice device);
        bool SupportsCallControl(IDevice device);
    }
}
