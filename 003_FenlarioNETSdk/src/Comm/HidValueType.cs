namespace Fenlario.NET.Sdk.Comm;

/// <summary>Absolute usages report a state; relative usages report a press.</summary>
public enum HidValueType
{
    Absolute,
    Relative
}
