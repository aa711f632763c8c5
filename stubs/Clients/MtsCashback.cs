// Stand-in for the MTS Cashback client library (Clients.MtsCashback) and its service, in memory,
// written from how Plugin.SailPlay calls it.
using System;
using System.Collections.Generic;
using System.Net;
using Clients.MtsCashback.Enums;
using Clients.MtsCashback.Interfaces;
using Clients.MtsCashback.Models;
using RestSharp;

namespace Clients.MtsCashback.Enums
{
    public enum PromocodeStatus
    {
        GetStatus
    }
}

namespace Clients.MtsCashback.Interfaces
{
    public interface IMtsCashbackConfig
    {
    }

    public interface ICertificateClient
    {
        RestResponse PostNotify(CertificateNotification notification);
    }
}

namespace Clients.MtsCashback.Models
{
    /// <summary>MTS Cashback settings (XML-serialized by the plug-in).</summary>
    public class MtsCashbackConfig : IMtsCashbackConfig
    {
        public string Server { get; set; }

        public string AuthorizationToken { get; set; }
    }

    /// <summary>A certificate used in an order.</summary>
    public class CertificateNotification
    {
        public string PartnerId { get; set; }

        /// <summary>GUID&amp;PROMOCODE@.</summary>
        public string Promocode { get; set; }

        public PromocodeStatus PromocodeStatus { get; set; }

        public DateTime Time { get; set; }
    }

    /// <summary>The in-memory MTS Cashback service shared by every CertificateClient.</summary>
    public static class MtsCashbackStore
    {
        internal static readonly object Sync = new object();

        public static List<CertificateNotification> Notifications { get; } = new List<CertificateNotification>();

        public static void Reset()
        {
            lock (Sync)
            {
                Notifications.Clear();
            }
        }
    }
}

namespace Clients.MtsCashback.Clients
{
    public class CertificateClient : ICertificateClient
    {
        public CertificateClient(IMtsCashbackConfig config)
        {
        }

        public RestResponse PostNotify(CertificateNotification notification)
        {
            lock (MtsCashbackStore.Sync)
            {
                MtsCashbackStore.Notifications.Add(notification);
                return Reply.Status(HttpStatusCode.OK);
            }
        }
    }
}
