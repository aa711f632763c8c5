// Stand-in for the iikoFront API (Resto.Front.Api): data types, written from how Plugin.SailPlay calls them.
using System;
using System.Collections.Generic;
using System.Globalization;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Payments;

namespace Resto.Front.Api.Data.Common
{
    public enum EntityEventType
    {
        Updated
    }

    public class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(T entity, EntityEventType eventType)
        {
            Entity = entity;
            EventType = eventType;
        }

        public T Entity { get; }
        public EntityEventType EventType { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus
    {
        New,
        Bill,
        Closed,
        Deleted
    }

    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        OrderStatus Status { get; }
        DateTime OpenTime { get; }
        DateTime? CloseTime { get; }
        /// <summary>Sum of the items that are not deleted, modifiers included.</summary>
        decimal ResultSum { get; }
        IReadOnlyList<IOrderRootItem> Items { get; }
        IReadOnlyList<IPaymentItem> Payments { get; }
        IReadOnlyList<Guid> CustomerIds { get; }
    }

    public interface IDeliveryOrder : IOrder
    {
        Guid DeliveryId { get; }
        IClient Client { get; }
    }

    public interface IClient
    {
        Guid Id { get; }
        IReadOnlyList<IPhone> Phones { get; }
    }

    public interface IPhone
    {
        string Value { get; }
        bool IsMain { get; }
    }

    public interface IOrderRootItem
    {
        Guid Id { get; }
        bool Deleted { get; }
    }

    public interface IOrderProductItem : IOrderRootItem
    {
        IProduct Product { get; }
        decimal Amount { get; }
        decimal ResultSum { get; }
        IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; }
    }

    public interface IOrderModifierItem
    {
        Guid Id { get; }
        IProduct Product { get; }
        decimal Amount { get; }
        decimal ResultSum { get; }
    }

    public interface IOrderCompoundItem : IOrderRootItem
    {
        decimal Amount { get; }
        IOrderCompoundItemComponent PrimaryComponent { get; }
        IOrderCompoundItemComponent SecondaryComponent { get; }
        IReadOnlyList<IOrderModifierItem> CommonModifiers { get; }
    }

    public interface IOrderCompoundItemComponent
    {
        Guid Id { get; }
        IProduct Product { get; }
        decimal ResultSum { get; }
        IReadOnlyList<IOrderModifierItem> Modifiers { get; }
    }

    public interface IOrderServiceItem : IOrderRootItem
    {
        IService Service { get; }
        decimal ResultSum { get; }
    }

    public interface IPaymentItem
    {
        IPaymentType Type { get; }
        bool IsExternal { get; }
        decimal Sum { get; }
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentType
    {
        Guid Id { get; }
        string Name { get; }
        bool IsCombinable { get; }
        bool IsEnabled { get; }
        bool IsHidden { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials
    {
    }

    public interface IUser
    {
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProduct
    {
        Guid Id { get; }
        string Name { get; }
        decimal Price { get; }
        bool IsActive { get; }
        IProductScale Scale { get; }
        IReadOnlyList<IGroupModifier> GroupModifiers { get; }
    }

    public interface IProductScale
    {
        IProductSize DefaultSize { get; }
    }

    public interface IProductSize
    {
        string Name { get; }
    }

    public interface IProductGroup
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IGroupModifier
    {
        IProductGroup ProductGroup { get; }
        int MinimumAmount { get; }
        int MaximumAmount { get; }
        IReadOnlyList<IChildModifier> Items { get; }
    }

    public interface IChildModifier
    {
        IProduct Product { get; }
        int DefaultAmount { get; }
        int MaximumAmount { get; }
    }

    public interface IService
    {
        Guid Id { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface IPointOfSale
    {
    }

    public interface ITerminal
    {
        Guid Id { get; }
    }

    public interface ITerminalsGroup
    {
        Guid Id { get; }
    }

    public interface ITerminalSettings
    {
        CultureInfo UICulture { get; }
    }
}

namespace Resto.Front.Api.Data.Screens
{
    public interface IScreen
    {
    }

    public interface IOrderEditScreen : IScreen
    {
        Orders.IOrder Order { get; }
    }
}

namespace Resto.Front.Api.OperationContexts
{
    public interface INavigatingToPaymentScreenOperationContext
    {
    }
}
