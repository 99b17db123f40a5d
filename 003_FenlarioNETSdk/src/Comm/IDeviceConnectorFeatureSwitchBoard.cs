namespace Fenlario.NET.Sdk.Comm;

/// <summary>The protocol features the device connector has turned on.</summary>
internal interface IDeviceConnectorFeatureSwitchBoard
{
    void Enable(string featureName);
    bool IsEnabled(string featureName);
}
