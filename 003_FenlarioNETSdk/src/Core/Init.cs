/*
 * Builds the SDK's object graph by hand and returns it as an API. InitManualSdk reads the on-disk
 * SDK configuration and picks a device connector factory from the caller's Config or that
 * configuration. It wraps the transport in a logging layer when transport logging is enabled, then
 * wires power-mode detection, connection detection and the power-resume background service into
 * one Api instance. InitSdk does the same and then starts that instance, while InitManualSdk
 * leaves starting to the caller. A process-exit hook disposes the Api and ignores any exception
 * from that.
 */
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.Configuration;
using Fenlario.NET.Sdk.ConnectionDetection;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.DeviceConnection;
using Fenlario.NET.Sdk.GNP;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.Logging;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Core;

/// <summary>
/// Provides the necessary methods and handlers for the initialization of the SDK.
/// </summary>
public static class Init
{
    /// <summary>
    /// Initializes the Sdk and starts the Api.
    /// </summary>
    /// <param name="config">Configuration. Please use this parameter to provide configuration.</param>
    /// <returns> An <see cref="IApi"/> instance.</returns>
    public static IApi InitSdk(Config config = null)
    {
        IManualApi api = InitManualSdk(config);
        api.Start();
        
        return api;
    }

    public static IManualApi InitManualSdk(Config config = null)
    {
        // Verbose logging needs an explicit DebugLogging of true. A null config or a false value
        // both give Info.
        LogLevel logLevel = config?.DebugLogging == true ? LogLevel.Verbose : LogLevel.Info;
        
        var logger = ApiLogger.Create(logLevel);
        logger.Write(typeof(Init).Assembly.GetName().Name + " is initializing...");
        
        var fileSystem = new FileSystem();

        var configurationService = new ConfigurationService(logger, fileSystem);
        SdkConfiguration sdkConfiguration = configurationService.ReadConfiguration();

        var featureSwitchBoard = new DeviceConnectorFeatureSwitchBoard();
        var deviceConnectorFactory = CreateDeviceConnectorFactory(config, sdkConfiguration);
        
        ITransport transport = new Transport(logger, deviceConnectorFactory);
            
        // The transport is decorated rather than replaced, so everything built below receives the
        // logging wrapper when it is enabled. That includes the power-mode detector, the GNP
        // channel factory and the detectors.
        if (sdkConfiguration.TransportLogging.Enabled)
            transport = new LoggingTransport(sdkConfiguration.TransportLogging, transport, logger, fileSystem);
        
        var powerModeChangeDetector = new PowerModeChangeDetector(transport);
        
        DeviceDetector deviceDetector = CreateDeviceDetector(sdkConfiguration, transport, logger, powerModeChangeDetector, featureSwitchBoard);
        
        var configValidator = new ConfigValidator(logger);
        // Validation runs only after the transport and detectors have been constructed. A null
        // config is handed to the validator as is.
        configValidator.Validate(config);
        
        // The device detector serves as the device collection whose connected dongles are sent an
        // attach event after a power resume.
        var powerResumeEventHandler = new PowerResumeEventHandler(deviceDetector, powerModeChangeDetector);

        // The power-resume handler is the only background service handed to the Api.
        var backgroundServices =  new IBackgroundService[] { powerResumeEventHandler};
        var api = new Api(deviceDetector, transport, backgroundServices, logger, featureSwitchBoard, config);

//The code block below disposes the API on process exit in case the SDK user forgets to dispose the main API instance.
#pragma warning disable RCS1005
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => { try { api.Dispose(); } catch (Exception) { } };
#pragma warning restore RCS1005        
        
        return api;
    }

    private static IDeviceConnectorFactory CreateDeviceConnectorFactory(Config config, SdkConfiguration sdkConfiguration)
    {
        // An explicit connector instance in the caller's Config takes precedence over every
        // path-based option. With a null config, a fresh DeviceDiscoveryConfiguration stands in
        // for the discovery settings below.
        if (config?.DeviceDiscovery.DeviceConnector is not null)
            return new DeviceConnectorInstanceFactory(config.DeviceDiscovery.DeviceConnector);
        
        var deviceConnectorLocator = CreateDeviceConnectorLocator(config?.DeviceDiscovery, sdkConfiguration.DeviceConnector);
        return new DeviceConnectorFactory(deviceConnectorLocator, config?.DeviceDiscovery ?? new DeviceDiscoveryConfiguration());
    }

    /// <summary>
    /// Priority runs as follows: a non-blank connector path from the SDK configuration file, then a
    /// non-blank DeviceConnectorPath with its arguments from the caller's discovery settings, then
    /// the OS-based locator. Example: if the file path is blank and the caller sets
    /// DeviceConnectorPath, the result is a SpecificDeviceConnectorLocator built from the caller's
    /// path.
    /// </summary>
    private static IDeviceConnectorLocator CreateDeviceConnectorLocator(DeviceDiscoveryConfiguration deviceDiscovery,
        DeviceConnectorConfiguration config)
    {
        if (!string.IsNullOrWhiteSpace(config.Path))
            return new SpecificDeviceConnectorLocator(config);
        
        if (!string.IsNullOrWhiteSpace(deviceDiscovery?.DeviceConnectorPath))
            return new SpecificDeviceConnectorLocator(new DeviceConnectorConfiguration
        {
            Path = deviceDiscovery.DeviceConnectorPath,
            Arguments = deviceDiscovery.DeviceConnectorArguments
        });
        
        return new OsDeviceConnectorLocator();
    }

    private static DeviceDetector CreateDeviceDetector(
        SdkConfiguration sdkConfiguration,
        ITransport transport, 
        ILogger logger,
        IPowerModeChangeDetector powerChangeDetector,
        IDeviceConnectorFeatureSwitchBoard featureSwitchBoard)
    {
        // The one address probe is shared by the connection factory and the root detector. The
        // serial number reader likewise serves both root detection and child connection events.
        var addressingProbe = new GnpAddressProbe();
        var gnpChannelFactory = new GnpChannelFactory(sdkConfiguration.Gnp, transport, featureSwitchBoard);

        var connectionFactory = new ConnectionFactory(logger,transport, gnpChannelFactory, powerChangeDetector, addressingProbe);
       
        var serialNumberReader = new SerialNumberReader(); 
        
        var rootConnectionDetector = 
            new RootConnectionDetector(
                transport,
                logger,
                connectionFactory,
                addressingProbe,
                NoReplyRetryStrategy.Default,
                serialNumberReader);
        
        // Child connection events retry after an IllegalAddr NACK, while root detection uses the
        // default no-reply strategy.
        var connectionEventFactory = new ConnectionEventFactory(logger,serialNumberReader, NoReplyRetryStrategy.RetryAfter(NackSubcommand.IllegalAddr));
        var childConnectionDetectorFactory = new ChildConnectionDetectorFactory(logger, connectionEventFactory, connectionFactory);

        // Root detection and the child detector factory are combined here, and the DeviceDetector
        // wraps the result as the object that the Api and the power-resume handler work with.
        var connectionDetector = new ConnectionDetector(rootConnectionDetector, childConnectionDetectorFactory);
        var deviceDetector = new DeviceDetector(connectionDetector, logger);
        return deviceDetector;
    }
}
