/*
 * Looks up model parameters for a device asynchronously.
 */
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.DeviceModeling
{
    public interface IDeviceModelParametersProvider
    {
        Task<IDeviceModelParameters> GetDeviceModelParameters(IDevice device);
    }
}
