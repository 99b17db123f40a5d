namespace Fenlario.NET.Sdk.DeviceConnection
{
    /// <summary>
    /// This class is to wrap a IDeviceConnector instance into a IDeviceConnectorProcess for internal use only
    /// </summary>
    internal class DeviceConnectorInstanceFactory : IDeviceConnectorFactory
    {

        private readonly IDeviceConnector deviceConnector;

        public DeviceConnectorInstanceFactory(IDeviceConnector deviceConnector)
        {
            this.deviceConnector = deviceConnector;
        }
        public IDeviceConnectorProcess Create()
        {
            return new DeviceConnectorWrapper(deviceConnector);
        }
    }
}
