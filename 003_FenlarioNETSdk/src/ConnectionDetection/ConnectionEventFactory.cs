using System;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GNP;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.GNP.Serialization;
using Fenlario.NET.Sdk.Utilities;

namespace Fenlario.NET.Sdk.ConnectionDetection;

internal class ConnectionEventFactory : IConnectionEventFactory
{
    private readonly IRetryStrategy retryStrategy;
    private readonly ISerialNumberReader serialNumberService;
    private readonly ILogger logger;

    public ConnectionEventFactory(
        ILogger logger,
        ISerialNumberReader serialNumberService,
        IRetryStrategy retryStrategy)
    {
        this.logger = logger;
        this.serialNumberService = serialNumberService;
        this.retryStrategy = retryStrategy;
    }

    public async Task<IConnectionEvent> CreateFrom(IConnectionInternal connection, Address address, int vendorId)
    {
        try
        {
            var gnpChannel = connection.GetChannel<IGnpCommunicationChannel>().WithRetry(retryStrategy);
            var serialNumbers = await serialNumberService.ReadSerialNumbers(gnpChannel, address);

            var productId = await gnpChannel.Read(address, IdentSubcommand.Pid)
                .DeserializeOr(UintSerialization.ParseUint16,
                    () => (ushort)connection.ParentConnection.Device.ProductId);

            var name = await gnpChannel
                .Read(address, IdentSubcommand.DeviceName)
                .Deserialize(GnpDeserializer.StringDeserializer);

            return new ConnectionEvent
            {
                SerialNumbers = serialNumbers,
                Vid = vendorId,
                Pid = productId,
                Name = name,
                Connection = connection
            };
        }
        catch (DeviceDisconnectedException)
        {
            // If connection was removed while we were performing this operation, we accept that this device will not be
            // exposed to the client
            LogDisconnectDuringDiscovery(connection);
        }
        catch (NackException ex) when (ex.Nack == NackSubcommand.TransmitFailed)
        {
            // We highly suspect that this will be the result of a child device being disconnected
            // while discovery was ongoing. In this case, we simply discard this device.
            LogDisconnectDuringDiscovery(connection);
        }
        catch (Exception ex)
        {
            // Exceptions thrown by child device discovery is not a critical error in the context of the dongle
            // discovery process in which this discovery was initiated.
            LogDiscoveryError(ex, connection);
        }

        return null;
    }

    private void LogDisconnectDuringDiscovery(IConnectionInternal connection)
    {
        logger.Info($"The child connection '{connection.Id}' was removed again before it was announced.");
    }

    private void LogDiscoveryError(Exception ex, IConnectionInternal connection)
    {
        logger.Error(ex, $"An error occurred during child device discovery. The connection <{connection.Id}> could not be added.");
    }
}
