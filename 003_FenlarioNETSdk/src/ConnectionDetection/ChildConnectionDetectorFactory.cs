/*
 * Creates a ChildConnectionDetector for a given parent event, passing along the logger and both
 * factories it holds, so every detector shares them.
 */
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.ConnectionDetection;

internal class ChildConnectionDetectorFactory : IChildConnectionDetectorFactory
{
    private readonly IConnectionEventFactory connectionEventFactory;
    private readonly IConnectionFactory connectionFactory;
    private readonly ILogger logger;

    public ChildConnectionDetectorFactory(ILogger logger,
        IConnectionEventFactory connectionEventFactory,
        IConnectionFactory connectionFactory)
    {
        this.logger = logger;
        this.connectionEventFactory = connectionEventFactory;
        this.connectionFactory = connectionFactory;
    }

    /// <summary>
    /// Each call builds a new detector, which subscribes to the parent's GNP events and starts its
    /// scan in its constructor.
    /// </summary>
    public IConnectionDetector CreateDetectorForParent(IConnectionEvent parentEvent)
    {
        return new ChildConnectionDetector(parentEvent, logger, connectionEventFactory, connectionFactory);
    }
}
