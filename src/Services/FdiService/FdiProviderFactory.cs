/*
 * Turns a provider type into a new provider instance, passing each one the logger service that is
 * looked up from the shared service registry on every call.
 */
using System;
using Fdi.Interface;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Services.FdiLoggerService;

namespace Maps.Analytics.Plugin.Services.FdiService
{
    public class FdiProviderFactory : IFdiProviderFactory
    {
        private IFdiLoggerService loggingService => AnalyticsServices.Get<IFdiLoggerService>();

        public IFdi Create(FdiType fdiType)
        {
            switch (fdiType)
            {
                case FdiType.Bruker:
                    return new Fdi.Bruker.FdiModel.Fdi(loggingService);
                case FdiType.Velox:
                    return new Fdi.Velox.FdiModel.Fdi(loggingService);
                case FdiType.Simulator:
                    return new Fdi.Simulator.FdiModel.Fdi.Fdi(loggingService);
                case FdiType.None:
                    // None yields null rather than an instance, so callers must treat a null
                    // provider as meaning no selection.
                    return null;
                default:
                    // Any enum value without a case here fails with an exception instead of
                    // quietly returning null.
                    throw new NotImplementedException(string.Format("No supported fdi provider implemented for type {0}", fdiType));
            }
        }
    }
}
