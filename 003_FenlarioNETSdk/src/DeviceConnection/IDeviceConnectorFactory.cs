namespace Fenlario.NET.Sdk.DeviceConnection
{
    /// <summary>
    /// Builds a new connector process each time Create is called.
    /// </summary>
    internal interface IDeviceConnectorFactory
    {
        IDeviceConnectorProcess Create();
    }
}
