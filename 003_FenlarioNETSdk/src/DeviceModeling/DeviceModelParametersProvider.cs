using Fenlario.NET.Sdk.Core.Types;
using System;
using System.Threading.Tasks;

namespace Fenlario.NET.Sdk.DeviceModeling
{
    /// <summary>
    /// A model parameter provider using GNP queries to load device model parameters. 
    /// </summary>
    public class DeviceModelParametersProvider : IDeviceModelParametersProvider
    {
        public async Task<IDeviceModelParameters> GetDeviceModelParameters(IDevice device)
        {
            if (device.SupportsGnp())
            {
                var deviceParameters = await GnpDeviceModelParameters.Create(device);
                return deviceParameters;
            }

            return null;
        }

    }
}
