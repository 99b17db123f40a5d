/*
 * Makes a detector for the connections that sit behind a parent's connection event.
 */
namespace Fenlario.NET.Sdk.ConnectionDetection;

internal interface IChildConnectionDetectorFactory
{
    IConnectionDetector CreateDetectorForParent(IConnectionEvent parentEvent);
}
