namespace Fenlario.NET.Sdk.DeviceModeling
{
    /// <summary>What a device model is: its product id, variant and firmware version.</summary>
    public interface IDeviceModelParameters
    {
    }
}
