/*
 * Registers the plugin's services with Ninject: a singleton cache, the global Serilog logger and a
 * singleton view session, then the iiko Front API accessors, configuration objects and HTTP client
 * bindings, in that order. iiko services are read from the static Resto.Front.Api.PluginContext on
 * each resolution. Three of the configs come from the static PluginContext.AppCache, so a
 * resolution returns the cached object while its one-minute entry lasts. Client types have no
 * scope set, so Ninject builds a new one per request and fills its constructor from the bindings
 * here.
 */
using Awesome.Iiko.ViewSession;
using Awesome.Iiko.ViewSession.Enums;
using Clients.NorvimexDelivery.Interfaces;
using Clients.NorvimexDelivery.Models;
using Clients.MtsPremium.Clients;
using Clients.MtsPremium.Interfaces;
using Clients.MtsPremium.Models;
using Clients.SailPlay.Clients;
using Clients.SailPlay.Interfaces;
using Clients.SailPlay.Models;
using LazyCache;
using Ninject.Modules;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Helpers.Config;
using Plugin.SailPlay.App.Interfaces;
using Plugin.SailPlay.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;
using System;
using Clients.NorvimexDelivery.Clients;
using Clients.MtsCashback.Clients;
using Clients.MtsCashback.Interfaces;
using Clients.MtsCashback.Models;

namespace Plugin.SailPlay.App.DependencyInjection.Modules
{
	public class PluginContextModule : NinjectModule
	{
		public override void Load()
		{
			Bind<IAppCache>().ToMethod(context =>
			{
				return new CachingService();
			}).InSingletonScope();

			// No scope is set, so each resolution reads Log.Logger anew and gets whatever logger
			// is assigned to it at that moment.
			Bind<ILogger>().ToMethod(context =>
			{
				return Log.Logger;
			});

			Kernel.Bind<IViewSession>()
				.ToMethod(context => new ViewSession(ProcessAttachingType.CurrentAppDomainProcess))
				.InSingletonScope();

			IikoLoad();
			ConfigLoad();
			SailPlayClientsLoad();
			MtsClientsLoad();
			MtsCashbackClientsLoad();
			NorvimexDeliveryConfigAndClientsLoad();
		}

		private void IikoLoad()
		{
			Bind<ILog>().ToMethod(context =>
			{
				return Resto.Front.Api.PluginContext.Log;
			});

			// AuthenticateByPin runs with the constant pin every time ICredentials is resolved;
			// nothing here keeps the result.
			Bind<ICredentials>().ToMethod(context =>
			{
				return Resto.Front.Api.PluginContext.Operations.AuthenticateByPin(Consts.IikoUserPin);
			});

			Bind<IServiceProvider>().ToMethod(context =>
			{
				return Resto.Front.Api.PluginContext.Services;
			});

			Bind<IOperationService>().ToMethod(context =>
			{
				return Resto.Front.Api.PluginContext.Operations;
			});

			Bind<INotificationService>().ToMethod(context =>
			{
				return Resto.Front.Api.PluginContext.Notifications;
			});

			Bind<IPluginIntegrationService>().ToMethod(context =>
			{
				return Resto.Front.Api.PluginContext.Integration;
			});
		}

		private void ConfigLoad()
		{
			Kernel.Bind<IPluginConfig>()
				.ToMethod(context =>
				{
					// The expiry is absolute, one minute after the load that filled the entry, so
					// the loader runs again on the first request after that.
					var result = PluginContext.AppCache.GetOrAdd(
						"PluginConfig",
						new PluginConfigLoader().Load,
						DateTimeOffset.Now.AddMinutes(1));

					// Outside the ru-RU UI culture, both MTS features are switched off on the
					// returned config, whatever value was loaded.
					if (CultureHelper.GetUICultureKey() != "ru-RU")
					{
						result.EnabledMtsPremium = false;
						result.EnabledMtsCashback = false;
					}

					return result;
				});

			Kernel.Bind<IMtsConfig>()
				.ToMethod(context =>
				{
					return PluginContext.AppCache.GetOrAdd(
						"MtsConfig",
						new MtsConfigLoader().Load, DateTimeOffset.Now.AddMinutes(1));
				});

			Kernel.Bind<INorvimexClientConfig>()
				.ToMethod(context =>
				{
					// Unlike the plugin, MTS and SailPlay configs, this config and the MTS
					// Cashback config are not cached and are loaded again on every resolution.
					return new CofixClientConfigLoader().Load();
				});

			Kernel.Bind<IMtsCashbackConfig>()
				.ToMethod(context =>
				{
					return new MtsCashbackConfigLoader().Load();
				});

			Kernel.Bind<ISailPlayConfig>()
				.ToMethod(context =>
				{
					return PluginContext.AppCache.GetOrAdd(
						"SailPlayConfig",
						new SailPlayConfigLoader().Load,
						DateTimeOffset.Now.AddMinutes(1));
				});
		}

		private void SailPlayClientsLoad()
		{
			Kernel.Bind<ILoginClient>().To<LoginClient>();
			Kernel.Bind<IUserClient>().To<UserClient>();
			Kernel.Bind<ISenderClient>().To<SenderClient>();
			Kernel.Bind<IPurchaseClient>().To<PurchaseClient>();
			Kernel.Bind<IPromocodeClient>().To<PromocodeClient>();
		}

		private void MtsClientsLoad()
		{
			Kernel.Bind<IPremiumClient>().To<PremiumClient>();
		}

		private void MtsCashbackClientsLoad()
		{
			Kernel.Bind<ICertificateClient>().To<CertificateClient>();
		}

		private void NorvimexDeliveryConfigAndClientsLoad()
		{
			Bind<IDeliveryClient>().To<DeliveryClient>();
		}
	}
}
