/*
 * Creates the IFdi implementation matching a requested FdiType value.
 */
using Fdi.Interface;

namespace Maps.Analytics.Plugin.Services.FdiService
{
    public interface IFdiProviderFactory
    {
        IFdi Create(Common.FdiType fdiType);
    }
}
