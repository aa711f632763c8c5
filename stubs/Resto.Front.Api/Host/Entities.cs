// Stand-in for iikoFront itself, the host program that loads the plug-in (not its API): the in-memory host's entities
// (no iikoFront code; plain data).
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;

namespace Resto.Front.Api.Host
{
    public class Product : IProduct, IProductScale, IProductSize
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public decimal Price { get; set; }
        public bool IsActive { get; set; } = true;
        public bool IsSellingRestricted { get; set; }
        /// <summary>Name of the default size; null: the product has no scale.</summary>
        public string SizeName { get; set; }
        public IReadOnlyList<IGroupModifier> GroupModifiers { get; set; } = new IGroupModifier[0];
        IProductScale IProduct.Scale => SizeName == null ? null : this;
        IProductSize IProductScale.DefaultSize => this;
        string IProductSize.Name => SizeName;
    }

    public class ProductGroup : IProductGroup
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
    }

    public class GroupModifier : IGroupModifier
    {
        public IProductGroup ProductGroup { get; set; }
        public int MinimumAmount { get; set; }
        public int MaximumAmount { get; set; }
        public IReadOnlyList<IChildModifier> Items { get; set; } = new IChildModifier[0];
    }

    public class ChildModifier : IChildModifier
    {
        public IProduct Product { get; set; }
        public int DefaultAmount { get; set; }
        public int MaximumAmount { get; set; }
    }

    public class Service : IService
    {
        public Guid Id { get; set; } = Guid.NewGuid();
    }

    public class PaymentType : IPaymentType
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        /// <summary>What <c>GetPaymentSystemKey</c> answers.</summary>
        public string SystemKey { get; set; }
        public bool IsCombinable { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool IsHidden { get; set; }
    }

    public class User : IUser, ICredentials
    {
        public string Name { get; set; }
        public string Pin { get; set; }
    }

    public class Client : IClient
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public IReadOnlyList<IPhone> Phones { get; set; } = new IPhone[0];
    }

    public class Phone : IPhone
    {
        public string Value { get; set; }
        public bool IsMain { get; set; }
    }

    /// <summary>An order. Lists are replaced, never changed in place, so readers on other threads see whole states.</summary>
    public class Order : IOrder
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public int Number { get; set; }
        public OrderStatus Status { get; set; }
        public DateTime OpenTime { get; set; } = DateTime.Now;
        public DateTime? CloseTime { get; set; }
        public IReadOnlyList<IOrderRootItem> Items { get; set; } = new IOrderRootItem[0];
        public IReadOnlyList<IPaymentItem> Payments { get; set; } = new IPaymentItem[0];
        public IReadOnlyList<Guid> CustomerIds { get; set; } = new Guid[0];
        public IReadOnlyDictionary<string, string> ExternalData { get; set; } = new Dictionary<string, string>();

        public decimal ResultSum => Items.Where(item => !item.Deleted).Sum(item => item switch
        {
            ProductItem p => p.ResultSum + p.AssignedModifiers.Sum(m => m.ResultSum),
            CompoundItem c => new[] { c.PrimaryComponent, c.SecondaryComponent }.Where(x => x != null)
                .Sum(x => x.ResultSum + x.Modifiers.Sum(m => m.ResultSum)) + c.CommonModifiers.Sum(m => m.ResultSum),
            ServiceItem s => s.ResultSum,
            _ => 0m
        });
    }

    public class DeliveryOrder : Order, IDeliveryOrder
    {
        public Guid DeliveryId { get; set; } = Guid.NewGuid();
        public IClient Client { get; set; }
    }

    public class ProductItem : IOrderProductItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public bool Deleted { get; set; }
        public IProduct Product { get; set; }
        public decimal Amount { get; set; }
        public decimal ResultSum { get; set; }
        public IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; set; } = new IOrderModifierItem[0];
    }

    public class ModifierItem : IOrderModifierItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public IProduct Product { get; set; }
        public decimal Amount { get; set; }
        public decimal ResultSum { get; set; }
    }

    public class CompoundItem : IOrderCompoundItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public bool Deleted { get; set; }
        public decimal Amount { get; set; }
        public IOrderCompoundItemComponent PrimaryComponent { get; set; }
        public IOrderCompoundItemComponent SecondaryComponent { get; set; }
        public IReadOnlyList<IOrderModifierItem> CommonModifiers { get; set; } = new IOrderModifierItem[0];
    }

    public class CompoundComponent : IOrderCompoundItemComponent
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public IProduct Product { get; set; }
        public decimal ResultSum { get; set; }
        public IReadOnlyList<IOrderModifierItem> Modifiers { get; set; } = new IOrderModifierItem[0];
    }

    public class ServiceItem : IOrderServiceItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public bool Deleted { get; set; }
        public IService Service { get; set; }
        public decimal ResultSum { get; set; }
    }

    public class PaymentItem : IPaymentItem
    {
        public IPaymentType Type { get; set; }
        public bool IsExternal { get; set; }
        public decimal Sum { get; set; }
    }
}
