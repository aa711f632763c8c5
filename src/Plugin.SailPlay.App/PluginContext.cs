using Awesome.Iiko.ViewSession;
using Clients.MtsCashback.Interfaces;
using Clients.MtsPremium.Interfaces;
using Clients.NorvimexDelivery.Interfaces;
using Clients.SailPlay.Interfaces;
using LazyCache;
using Ninject;
using Plugin.SailPlay.App.DependencyInjection.Controllers;
using Plugin.SailPlay.App.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;

namespace Plugin.SailPlay.App
{
    /// <summary>
    /// Контекст плагина: сервисы Iiko, конфигурации и клиенты из DI-контекста.
    /// </summary>
    public static class PluginContext
    {
        /// <summary>
        /// Контроллер DI-контекста плагина.
        /// </summary>
        internal static NinjectController Controller { get; set; }

        private static T Get<T>() => Controller.Kernel.Get<T>();

        /// <summary>
        /// Операции Iiko.
        /// </summary>
        public static IOperationService Operations => Get<IOperationService>();

        /// <summary>
        /// Уведомления Iiko.
        /// </summary>
        public static INotificationService Notifications => Get<INotificationService>();

        /// <summary>
        /// Интеграция с Iiko.
        /// </summary>
        public static IPluginIntegrationService Integration => Get<IPluginIntegrationService>();

        /// <summary>
        /// Учётные данные плагина.
        /// </summary>
        public static ICredentials Credentials => Get<ICredentials>();

        /// <summary>
        /// Конфигурация плагина.
        /// </summary>
        public static IPluginConfig Config => Get<IPluginConfig>();

        /// <summary>
        /// Конфигурация MTS Premium.
        /// </summary>
        public static IMtsConfig MtsConfig => Get<IMtsConfig>();

        /// <summary>
        /// Кэш плагина.
        /// </summary>
        public static IAppCache AppCache => Get<IAppCache>();

        /// <summary>
        /// Сессия окон плагина.
        /// </summary>
        public static IViewSession ViewSession => Get<IViewSession>();

        /// <summary>
        /// Клиент авторизации SailPlay.
        /// </summary>
        public static ILoginClient LoginClient => Get<ILoginClient>();

        /// <summary>
        /// Клиент пользователей SailPlay.
        /// </summary>
        public static IUserClient UserClient => Get<IUserClient>();

        /// <summary>
        /// Клиент покупок SailPlay.
        /// </summary>
        public static IPurchaseClient PurchaseClient => Get<IPurchaseClient>();

        /// <summary>
        /// Клиент промокодов SailPlay.
        /// </summary>
        public static IPromocodeClient PromocodeClient => Get<IPromocodeClient>();

        /// <summary>
        /// Клиент отправки SMS SailPlay.
        /// </summary>
        public static ISenderClient SenderClient => Get<ISenderClient>();

        /// <summary>
        /// Клиент MTS Premium.
        /// </summary>
        public static IPremiumClient PremiumClient => Get<IPremiumClient>();

        /// <summary>
        /// Клиент сертификатов MTS Cashback.
        /// </summary>
        public static ICertificateClient CertificateClient => Get<ICertificateClient>();

        /// <summary>
        /// Клиент службы доставки.
        /// </summary>
        public static IDeliveryClient DeliveryClient => Get<IDeliveryClient>();
    }
}
