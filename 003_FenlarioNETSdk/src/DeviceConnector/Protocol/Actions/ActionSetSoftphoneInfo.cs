/*
 * Gives the connector the softphone id and the app name, under the tag "setSoftphoneInfo"; both
 * values are fixed at construction.
 */
namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;

public class ActionSetSoftphoneInfo : ActionBase
{
    public ActionSetSoftphoneInfo(string softphoneId, string appName)
    {
        SoftphoneId = softphoneId;
        AppName = appName;
    }

    public string SoftphoneId { get; }
    public string AppName { get; }
}
