// Stand-in for the iikoFront API (Resto.Front.Api): the host's services, written from how Plugin.SailPlay calls them.
using System;
using System.Collections.Generic;
using System.Globalization;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>The plug-in class iikoFront creates.</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>What iikoFront gives the plug-in (set by the running host).</summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; internal set; }
        public static INotificationService Notifications { get; internal set; }
        public static IPluginIntegrationService Integration { get; internal set; }
        public static ILog Log { get; internal set; }
        public static IServiceProvider Services { get; internal set; }
    }

    public interface ILog
    {
    }

    public interface IReceiptPrinter
    {
    }

    public interface IPluginIntegrationService
    {
        string GetConfigsDirectoryPath();
    }

    /// <summary>A notification whose handlers return a result (e.g. whether a barcode was taken).</summary>
    public interface INotificationWithResult<T, TResult>
    {
        IDisposable Subscribe(Func<T, TResult> handler);
    }

    /// <summary>Events; <c>NavigatingToPaymentScreen</c> and <c>BeforeDeleteOrder</c> are cancelled by throwing <see cref="OperationCanceledException"/>.</summary>
    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
        IObservable<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged { get; }
        IObservable<(IOrder Order, Guid UserId, IUser User)> OrderStorned { get; }
        IObservable<(IOrder Order, IUser User, IViewManager ViewManager)> BeforeDeleteOrder { get; }
        IObservable<(IOrder Order, IPointOfSale PosConfig, IOperationService OperationService, IViewManager ViewManager, INavigatingToPaymentScreenOperationContext Payload)> NavigatingToPaymentScreen { get; }
        IObservable<IScreen> ScreenChanged { get; }
        IObservable<(IReceiptPrinter Printer, IViewManager ViewManager)> CafeSessionOpening { get; }
        IObservable<(IReceiptPrinter Printer, IViewManager ViewManager)> CafeSessionClosing { get; }
        IObservable<(CultureInfo OldValue, CultureInfo NewValue)> CurrentCultureChanged { get; }
        INotificationWithResult<(string Barcode, IOrder Order, IOperationService OperationService, IViewManager ViewManager), bool> OrderEditBarcodeScanned { get; }
    }

    public interface IOperationService
    {
        ICredentials AuthenticateByPin(string pin);
        IOrder GetOrderById(Guid orderId);
        IReadOnlyList<IOrder> GetOrders(bool includeDeleted, bool includeClosedBeforeCurrentSession);
        string TryGetOrderExternalDataByKey(IOrder order, string key);
        IEditSession CreateEditSession();
        ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession editSession);
        /// <summary>Runs the action on the order open in the order editor; <see cref="NotSupportedException"/> when none is.</summary>
        void TryEditCurrentOrder(Action<(IOrder Order, IOperationService OperationService, IViewManager ViewManager)> action);
        IReadOnlyList<IPaymentType> GetPaymentTypes();
        string GetPaymentSystemKey(IPaymentType paymentType);
        IProduct TryGetProductById(Guid productId);
        IProduct GetProductById(Guid productId);
        IProductGroup GetProductGroupById(Guid productGroupId);
        bool IsProductSellingRestricted(IProduct product);
        IClient TryGetClientById(Guid clientId);
        void RemoveOrderClient(ICredentials credentials, IOrder order, IClient client);
        void AddErrorMessage(string message, string sender = null, TimeSpan? timeout = null);
        void AddNotificationMessage(string message, string sender = null, TimeSpan? timeout = null);
        void AddWarningMessage(string message, string sender = null, TimeSpan? timeout = null);
        IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder Order, IOperationService OperationService, IViewManager ViewManager)> callback);
        IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager ViewManager, IReceiptPrinter ReceiptPrinter)> callback);
        ITerminal GetHostTerminal();
        ITerminalsGroup GetHostTerminalsGroup();
        ITerminalSettings GetHostTerminalSettings();
        bool IsAllCafeSessionsClosed();
    }
}
