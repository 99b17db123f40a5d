/*
 * Implements a background service that reacts to each resume reported by the power-change
 * detector. It sends an attach event marked as coming from the PC over the default GNP channel of
 * every connected dongle. The subscription starts in the constructor and ends on Dispose.
 */
using Fenlario.NET.Sdk.ConnectionDetection;
using Fenlario.NET.Sdk.ConnectionDetection.Gnp;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.GNP;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Core;

internal sealed class PowerResumeEventHandler : IBackgroundService
{
    private readonly IDisposable powerModeResumeSubscription;
    private readonly IObservableCollection<IDevice> deviceObservables;
    
    public PowerResumeEventHandler(IObservableCollection<IDevice> deviceObservables, IPowerModeChangeDetector powerChangeDetector)
    {
        this.deviceObservables = deviceObservables;
        
        powerModeResumeSubscription = powerChangeDetector.WhenIsResumed.Subscribe(_ =>
        {
            EmitAttachEventOnPowerModeResume();
        });
    }

    private void EmitAttachEventOnPowerModeResume()
    {
        // The device list is read at the moment of resume. Dongles without a default GNP channel
        // are skipped instead of stopping the loop.
        foreach (var dongle in deviceObservables.GetValue().Where(x => x.IsConnected && x.IsDongle()))
        {
            if (!dongle.TryGetChannel<IDefaultGnpChannel>(out var gnpChannel))
                continue;
            
            gnpChannel.SendEvent(DeviceSubcommand.AttachEvent, AttachEvent.FromPc);
        }
    }

    public void Dispose()
    {
        powerModeResumeSubscription.Dispose();
    }
}
