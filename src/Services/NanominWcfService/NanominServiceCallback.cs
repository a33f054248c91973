/*
 * Receives calls from the duplex WCF service. Log messages are forwarded to the logging service,
 * and a notice that the mre database changed is logged and then starts a sync of the mre database.
 * Both services are looked up on every access instead of being held in fields.
 */
using System;
using System.ServiceModel;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.NanominWcfService;
using Maps.Common.Services.Logging;
using Maps.Common.Services;
using NanominService.Interface;

namespace Maps.Analytics.Plugin.Services.NanominWcfService
{
	/// <summary>
	/// Callbacks are not posted to a synchronization context and may run on several threads at
	/// once, so a handler cannot assume it is on the UI thread.
	/// </summary>
	[CallbackBehaviorAttribute(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
	public class NanominServiceCallback : INanominServiceCallback, ILogCallback
	{
		private static ILoggingService LoggingService
		{
			get
			{
				return MapsServices.GetService<ILoggingService>();
			}
		}

		private static IMreDatabaseSyncService mreDatabaseSyncService
		{
			get
			{
				return AnalyticsServices.Get<IMreDatabaseSyncService>();
			}
		}

		public void OnInfo(string message, string originator)
		{
			LoggingService.LogInfo(message, originator);
		}

		public void OnWarn(string message, Exception exception, string originator)
		{
			LoggingService.LogWarning(message, originator, exception);
		}

		public void OnError(string message, Exception exception, string originator)
		{
			LoggingService.LogError(message, originator, exception);
		}

		public void OnMreDatabaseChange()
		{
			LoggingService.LogInfo("New mre db recieved", nameof(NanominServiceCallback));
			mreDatabaseSyncService.SyncMreDatabase();
		}
	}

	/// <summary>
	/// Duplex proxy: the callback instance given here receives calls sent from the server to the
	/// client over the given binding and address.
	/// </summary>
	public class NanominServiceClient : DuplexClientBase<INanominService>
	{
		public NanominServiceClient(object callbackInstance, System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress)
			: base(callbackInstance, binding, remoteAddress)
		{
		}
	}
}
