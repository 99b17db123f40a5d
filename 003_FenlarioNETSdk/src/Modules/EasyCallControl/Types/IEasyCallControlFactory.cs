/*
 * Builds single or multi call control for a device. A null initial state is allowed and is the
 * default. SupportsEasyCallControl checks a device synchronously beforehand.
 */
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Types
{
    public interface IEasyCallControlFactory
    {
        Task<IMultiCallControl> CreateMultiCallControl(IDevice device, MultiInitialState initialState = null);
        Task<ISingleCallControl> CreateSingleCallControl(IDevice device, SingleInitialState initialState = null);
        bool SupportsEasyCallControl(IDevice potentialDevice);
    }
}
