/*
 * Builds ICallControl instances for devices, sharing one transport, logger, softphone focus
 * tracker and direct-install check across every instance it creates. The constructor reads the
 * transport and logger from the internal API view and publishes shared softphone info from the
 * config. CreateCallControl rejects devices without a call-control connection, then waits for the
 * first instance the direct-install check leads to.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.Modules.CallControl
{
    public class CallControlFactory : ICallControlFactory
    {
        private readonly ITransport transport;
        private readonly Softphone softphone;
        private readonly ILogger logger;
        private readonly IObservable<bool> isFenlarioDirectInstalled;

        public CallControlFactory(IApi coreApi)
        {
            logger = ((IApiInternal)coreApi).Logger;
            transport = ((IApiInternal)coreApi).Transport;
            isFenlarioDirectInstalled = IsFenlarioDirectInstalled.Verify(coreApi.ReadyEvents);
            softphone = new Softphone(transport, isFenlarioDirectInstalled, this.logger);
            softphone.SetSharedSoftphoneInfo(coreApi.Config);
        }
        
        public async Task<ICallControl> CreateCallControl(IDevice device)
        {
            logger.Write("Creating ICallControl for " + device.Name);

            if ( !SupportsCallControl(device) )
            {
                throw new FeatureNotSupportedException($"Device {device.Name} does not support call control");
            }
            
            // SelectMany feeds each direct-install result into CallControl.Create; FirstAsync
            // completes with the first instance produced.
            return await isFenlarioDirectInstalled.SelectMany(installed =>
                CallControl.Create(device, installed, softphone.SoftphoneInFocus, transport, logger)).FirstAsync();
        }
        
        public bool SupportsCallControl(IDevice device)
        {
            logger.Write("Checking if " + device.Name + " has call control functionalities.");
            return DeviceInit.FindCallControlConnection.FindBestCallControlConnection(device) != null;
        }
    }
}
