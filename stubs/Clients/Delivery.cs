// Stand-in for the Norvimex and Cofix delivery client libraries (Clients.NorvimexDelivery, Clients.CofixDelivery)
// and the delivery service, in memory, written from how Plugin.SailPlay calls them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Clients.CofixDelivery.Models;
using Clients.NorvimexDelivery.Interfaces;
using Clients.NorvimexDelivery.Models;
using RestSharp;
using RestSharp.Authenticators;

namespace Clients.NorvimexDelivery.Interfaces
{
    public interface INorvimexClientConfig
    {
        string ApiUrl { get; }

        string AccessToken { get; }
    }

    public interface IDeliveryClient
    {
        /// <summary>The SailPlay calc id the delivery service holds for the delivery, else null.</summary>
        string GetDeliveryCalcId(Guid deliveryId);
    }
}

namespace Clients.NorvimexDelivery.Models
{
    /// <summary>The in-memory delivery service shared by every DeliveryClient.</summary>
    public static class NorvimexDeliveryStore
    {
        internal static readonly object Sync = new object();

        /// <summary>SailPlay calc id of each delivery.</summary>
        public static Dictionary<Guid, string> CalcIds { get; } = new Dictionary<Guid, string>();

        public static void Reset()
        {
            lock (Sync)
            {
                CalcIds.Clear();
            }
        }
    }
}

namespace Clients.NorvimexDelivery.Clients
{
    public class DeliveryClient : IDeliveryClient
    {
        public DeliveryClient(INorvimexClientConfig config)
        {
        }

        public string GetDeliveryCalcId(Guid deliveryId)
        {
            lock (NorvimexDeliveryStore.Sync)
            {
                return NorvimexDeliveryStore.CalcIds.TryGetValue(deliveryId, out var calcId) ? calcId : null;
            }
        }
    }
}

namespace Clients.CofixDelivery.Models
{
    public interface ICofixClientConfig
    {
        string ApiUrl { get; }

        string AccessToken { get; }
    }

    /// <summary>Delivery service settings (XML-serialized by the plug-in); also the Norvimex client's config.</summary>
    public class CofixClientConfig : ICofixClientConfig, INorvimexClientConfig
    {
        public string ApiUrl { get; set; }

        public string AccessToken { get; set; }
    }

    public class CofixOrder
    {
    }
}

namespace Clients.CofixDelivery.Clients
{
    /// <summary>Puts the access token on each request.</summary>
    public class DeliveryClientAuthenticator : IAuthenticator
    {
        private readonly ICofixClientConfig _config;

        public DeliveryClientAuthenticator(ICofixClientConfig config)
        {
            _config = config;
        }

        public ValueTask Authenticate(RestClient client, RestRequest request)
        {
            request.AddOrUpdateHeader("Authorization", $"Bearer {_config.AccessToken}");
            return default;
        }
    }
}
