// Stand-in for the SailPlay client library (Clients.SailPlay): models, config, and the in-memory SailPlay server's data,
// written from how Plugin.SailPlay calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Interfaces;
using Clients.SailPlay.Params;

namespace Clients.SailPlay.Models
{
    /// <summary>SailPlay connection settings (XML-serialized by the plug-in).</summary>
    public class SailPlayConfig : ISailPlayConfig
    {
        public string Server { get; set; }

        public string PinCode { get; set; }

        public string StoreDepartmentId { get; set; }

        public string StoreDepartmentKey { get; set; }
    }

    /// <summary>A cart position.</summary>
    public class Product
    {
        public int Id { get; set; }

        public string Sku { get; set; }

        public decimal Quantity { get; set; }

        public decimal Price { get; set; }

        public bool IsModifer { get; set; }

        public int? ParentPositionNum { get; set; }

        public bool? MtsCashback { get; set; }
    }

    public class PurchaseAttributes
    {
        public string NotDiscount { get; set; }
    }

    public class MarketingAction
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public Dictionary<string, string> Attributes { get; set; }
    }

    public class UserTag
    {
        public DateTimeOffset CreateDate { get; set; }
    }

    public class Promocode
    {
        public string Number { get; set; }

        public bool CanBeApplied { get; set; }

        /// <summary>Percent off each cart position.</summary>
        public decimal DiscountPercent { get; set; }
    }

    /// <summary>A guest as the SailPlay server holds it.</summary>
    public class SailPlayUser
    {
        public string Phone { get; set; }

        public string CardNumber { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MiddleName { get; set; }

        public DateTime? BirthDate { get; set; }

        public Gender Sex { get; set; }

        public int Points { get; set; }

        public Dictionary<string, string> CustomVars { get; } = new Dictionary<string, string>();
    }

    /// <summary>A point of sale that may log in.</summary>
    public class PointOfSale
    {
        public string DepartmentId { get; set; }

        public string DepartmentKey { get; set; }

        public string PinCode { get; set; }

        public string Address { get; set; }
    }

    /// <summary>A recorded purchase.</summary>
    public class SailPlayPurchase
    {
        public string OrderId { get; set; }

        public string Phone { get; set; }

        public Dictionary<int, Product> Cart { get; set; }

        public string CalculationId { get; set; }

        public string[] Promocodes { get; set; }

        public int PointsSpent { get; set; }
    }

    /// <summary>The in-memory SailPlay server shared by every SailPlay client; fill it before use.</summary>
    public static class SailPlayStore
    {
        internal static readonly object Sync = new object();

        public static List<SailPlayUser> Users { get; } = new List<SailPlayUser>();

        public static List<Promocode> Promocodes { get; } = new List<Promocode>();

        public static List<PointOfSale> PointsOfSale { get; } = new List<PointOfSale>();

        public static List<SailPlayPurchase> Purchases { get; } = new List<SailPlayPurchase>();

        public static void Reset()
        {
            lock (Sync)
            {
                Users.Clear();
                Promocodes.Clear();
                PointsOfSale.Clear();
                Purchases.Clear();
            }
        }

        internal static SailPlayUser FindUser(KeyValuePair<UserIdParam, object> id)
        {
            var value = id.Value?.ToString();
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            return Users.FirstOrDefault(user => (id.Key == UserIdParam.Phone ? user.Phone : user.CardNumber) == value);
        }

        internal static PointOfSale FindPointOfSale(ISailPlayConfig config)
        {
            return PointsOfSale.FirstOrDefault(item => item.DepartmentId == config.StoreDepartmentId
                                                       && item.DepartmentKey == config.StoreDepartmentKey
                                                       && item.PinCode == config.PinCode);
        }

        internal static Promocode FindPromocode(string number)
        {
            return Promocodes.FirstOrDefault(item => string.Equals(item.Number, number, StringComparison.OrdinalIgnoreCase));
        }
    }
}
