// Stand-in for iikoFront itself, the host program that loads the plug-in (not its API): a plain in-memory host (no screens)
// that the example and the tests drive.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Host
{
    /// <summary>
    /// iikoFront in memory: catalog, orders, edit sessions, events. Creating one makes it the source of <see cref="PluginContext"/>.
    /// </summary>
    public sealed class InMemoryFront : IOperationService, INotificationService, IPluginIntegrationService, ILog, IServiceProvider
    {
        private readonly List<Order> _orders = new List<Order>();
        private bool _cafeSessionOpen;
        private int _lastNumber;

        public InMemoryFront(string configsDirectoryPath)
        {
            ConfigsDirectoryPath = configsDirectoryPath;
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            PluginContext.Integration = this;
            PluginContext.Log = this;
            PluginContext.Services = this;
        }

        public string ConfigsDirectoryPath { get; }
        public List<Product> Products { get; } = new List<Product>();
        public List<ProductGroup> ProductGroups { get; } = new List<ProductGroup>();
        public List<PaymentType> PaymentTypes { get; } = new List<PaymentType>();
        public List<Client> Clients { get; } = new List<Client>();
        /// <summary>Users; <see cref="AuthenticateByPin"/> looks their pins up.</summary>
        public List<User> Users { get; } = new List<User>();
        public Guid TerminalId { get; set; } = Guid.NewGuid();
        public Guid TerminalsGroupId { get; set; } = Guid.NewGuid();
        public CultureInfo UICulture { get; set; } = new CultureInfo("ru-RU");
        public ViewManager ViewManager { get; } = new ViewManager();
        /// <summary>What event handlers threw (iikoFront catches it).</summary>
        public List<Exception> HandlerErrors { get; } = new List<Exception>();

        #region Builders

        public Order CreateOrder()
        {
            return AddOrder(new Order());
        }

        public DeliveryOrder CreateDeliveryOrder(Guid deliveryId, string mainPhone)
        {
            var client = new Client { Phones = new[] { new Phone { Value = mainPhone, IsMain = true } } };
            Clients.Add(client);
            return AddOrder(new DeliveryOrder { DeliveryId = deliveryId, Client = client, CustomerIds = new[] { client.Id } });
        }

        private T AddOrder<T>(T order) where T : Order
        {
            lock (_orders)
            {
                order.Number = ++_lastNumber;
                _orders.Add(order);
            }

            return order;
        }

        public ProductItem AddProductItem(IOrder order, IProduct product, decimal amount, params IProduct[] modifiers)
        {
            var item = NewProductItem(product, amount);
            item.AssignedModifiers = modifiers.Select(m => NewModifier(m, 1)).ToArray();
            return AddItem(order, item);
        }

        public CompoundItem AddCompoundItem(IOrder order, decimal amount, IProduct primary, IProduct[] primaryModifiers, IProduct secondary, IProduct[] secondaryModifiers, params IProduct[] commonModifiers)
        {
            CompoundComponent Component(IProduct product, IProduct[] modifiers) => product == null ? null : new CompoundComponent
            {
                Product = product,
                ResultSum = product.Price * amount,
                Modifiers = modifiers.Select(m => NewModifier(m, 1)).ToArray()
            };

            return AddItem(order, new CompoundItem
            {
                Amount = amount,
                PrimaryComponent = Component(primary, primaryModifiers),
                SecondaryComponent = Component(secondary, secondaryModifiers),
                CommonModifiers = commonModifiers.Select(m => NewModifier(m, 1)).ToArray()
            });
        }

        public ServiceItem AddServiceItem(IOrder order, decimal sum)
        {
            return AddItem(order, new ServiceItem { Service = new Service(), ResultSum = sum });
        }

        public PaymentItem AddPayment(IOrder order, IPaymentType type, decimal sum, bool isExternal)
        {
            var payment = new PaymentItem { Type = type, Sum = sum, IsExternal = isExternal };
            lock (_orders)
            {
                var o = Find(order.Id);
                o.Payments = o.Payments.Append(payment).ToArray();
            }

            return payment;
        }

        private T AddItem<T>(IOrder order, T item) where T : IOrderRootItem
        {
            lock (_orders)
            {
                var o = Find(order.Id);
                o.Items = o.Items.Append(item).ToArray();
            }

            return item;
        }

        internal static ProductItem NewProductItem(IProduct product, decimal amount)
        {
            return new ProductItem { Product = product, Amount = amount, ResultSum = product.Price * amount };
        }

        internal static ModifierItem NewModifier(IProduct product, decimal amount)
        {
            return new ModifierItem { Product = product, Amount = amount, ResultSum = product.Price * amount };
        }

        internal Order Find(Guid orderId)
        {
            lock (_orders)
            {
                return _orders.FirstOrDefault(o => o.Id == orderId) ?? throw new EntityNotFoundException($"Order {orderId} not found.");
            }
        }

        #endregion

        #region Events

        /// <summary>Raises OrderChanged (Updated), and DeliveryOrderChanged for a delivery order.</summary>
        public void RaiseOrderChanged(IOrder order)
        {
            Raise(OrderChanged, new EntityChangedEventArgs<IOrder>(order, EntityEventType.Updated));
            if (order is IDeliveryOrder delivery)
            {
                Raise(DeliveryOrderChanged, new EntityChangedEventArgs<IDeliveryOrder>(delivery, EntityEventType.Updated));
            }
        }

        /// <summary>Closes the order (status, close time) and raises its change.</summary>
        public void CloseOrder(IOrder order)
        {
            var o = Find(order.Id);
            o.Status = OrderStatus.Closed;
            o.CloseTime = DateTime.Now;
            RaiseOrderChanged(o);
        }

        /// <summary>Storns the closed order (status Deleted) and raises OrderStorned.</summary>
        public void StornOrder(IOrder order, User user = null)
        {
            var o = Find(order.Id);
            o.Status = OrderStatus.Deleted;
            Raise(OrderStorned, (o, Guid.Empty, user));
        }

        /// <summary>Raises BeforeDeleteOrder; unless a handler cancelled, deletes the order. False: cancelled.</summary>
        public bool TryDeleteOrder(IOrder order, User user = null)
        {
            var o = Find(order.Id);
            if (Raise(BeforeDeleteOrder, (o, user, ViewManager)))
            {
                return false;
            }

            o.Status = OrderStatus.Deleted;
            RaiseOrderChanged(o);
            return true;
        }

        /// <summary>Raises NavigatingToPaymentScreen for the order. False: a handler cancelled the navigation.</summary>
        public bool TryNavigateToPaymentScreen(IOrder order)
        {
            return !Raise(NavigatingToPaymentScreen, (Find(order.Id), null, this, ViewManager, null));
        }

        public void OpenCafeSession()
        {
            _cafeSessionOpen = true;
            Raise(CafeSessionOpening, (null, ViewManager));
        }

        public void CloseCafeSession()
        {
            Raise(CafeSessionClosing, (null, ViewManager));
            _cafeSessionOpen = false;
        }

        /// <summary>Raises the notification; what its handlers throw goes to <see cref="HandlerErrors"/>. True: a handler took the value or cancelled.</summary>
        private bool Raise<T>(IObservable<T> notification, T value)
        {
            return ((Notifier<T>)notification).Raise(value, HandlerErrors);
        }

        #endregion

        #region IOperationService

        public ICredentials AuthenticateByPin(string pin)
        {
            return Users.FirstOrDefault(u => u.Pin == pin);
        }

        public IOrder GetOrderById(Guid orderId)
        {
            return Find(orderId);
        }

        /// <summary>All orders belong to the current session here.</summary>
        public IReadOnlyList<IOrder> GetOrders(bool includeDeleted, bool includeClosedBeforeCurrentSession)
        {
            lock (_orders)
            {
                // includeClosedBeforeCurrentSession is ignored in this stub; only includeDeleted
                // decides which orders are left out.
                return _orders.Where(o => includeDeleted || o.Status != OrderStatus.Deleted).ToArray();
            }
        }

        public string TryGetOrderExternalDataByKey(IOrder order, string key)
        {
            return Find(order.Id).ExternalData.TryGetValue(key, out var value) ? value : null;
        }

        public IEditSession CreateEditSession()
        {
            return new EditSession(this);
        }

        public ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession editSession)
        {
            if (credentials == null)
            {
                throw new ArgumentNullException(nameof(credentials));
            }

            lock (_orders)
            {
                ((EditSession)editSession).Changes.ForEach(change => change());
            }

            return new SubmittedEntities();
        }

        public void TryEditCurrentOrder(Action<(IOrder Order, IOperationService OperationService, IViewManager ViewManager)> action)
        {
            // Always throws in this stub. In iikoFront, the action runs for the order that is open
            // in the order editor.
            throw new NotSupportedException("No order is open in the order editor: this host has no screens.");
        }

        public IReadOnlyList<IPaymentType> GetPaymentTypes()
        {
            return PaymentTypes.ToArray();
        }

        public string GetPaymentSystemKey(IPaymentType paymentType)
        {
            return (paymentType as PaymentType)?.SystemKey;
        }

        public IProduct TryGetProductById(Guid productId)
        {
            return Products.FirstOrDefault(p => p.Id == productId);
        }

        public IProduct GetProductById(Guid productId)
        {
            return TryGetProductById(productId) ?? throw new EntityNotFoundException($"Product {productId} not found.");
        }

        public IProductGroup GetProductGroupById(Guid productGroupId)
        {
            return ProductGroups.FirstOrDefault(g => g.Id == productGroupId) ?? throw new EntityNotFoundException($"Product group {productGroupId} not found.");
        }

        public bool IsProductSellingRestricted(IProduct product)
        {
            return (product as Product)?.IsSellingRestricted == true;
        }

        public IClient TryGetClientById(Guid clientId)
        {
            return Clients.FirstOrDefault(c => c.Id == clientId);
        }

        public void RemoveOrderClient(ICredentials credentials, IOrder order, IClient client)
        {
            lock (_orders)
            {
                var o = Find(order.Id);
                o.CustomerIds = o.CustomerIds.Where(id => id != client.Id).ToArray();
            }
        }

        /// <summary>No screens here: messages and buttons are not shown.</summary>
        public void AddErrorMessage(string message, string sender, TimeSpan? timeout)
        {
        }

        public void AddNotificationMessage(string message, string sender, TimeSpan? timeout)
        {
        }

        public void AddWarningMessage(string message, string sender, TimeSpan? timeout)
        {
        }

        public IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder Order, IOperationService OperationService, IViewManager ViewManager)> callback)
        {
            // No button is added and the callback is not kept, so it never runs. In iikoFront, a
            // button on the order edit screen calls it when pressed.
            return Disposable.Empty;
        }

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager ViewManager, IReceiptPrinter ReceiptPrinter)> callback)
        {
            // As above, no plugins-menu button is added and the callback never runs.
            return Disposable.Empty;
        }

        public ITerminal GetHostTerminal()
        {
            return new Terminal { Id = TerminalId };
        }

        public ITerminalsGroup GetHostTerminalsGroup()
        {
            return new Terminal { Id = TerminalsGroupId };
        }

        public ITerminalSettings GetHostTerminalSettings()
        {
            return new Terminal { UICulture = UICulture };
        }

        public bool IsAllCafeSessionsClosed()
        {
            return !_cafeSessionOpen;
        }

        #endregion

        #region INotificationService, IPluginIntegrationService, IServiceProvider

        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; } = new Notifier<EntityChangedEventArgs<IOrder>>();
        public IObservable<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged { get; } = new Notifier<EntityChangedEventArgs<IDeliveryOrder>>();
        public IObservable<(IOrder Order, Guid UserId, IUser User)> OrderStorned { get; } = new Notifier<(IOrder, Guid, IUser)>();
        public IObservable<(IOrder Order, IUser User, IViewManager ViewManager)> BeforeDeleteOrder { get; } = new Notifier<(IOrder, IUser, IViewManager)>();
        public IObservable<(IOrder Order, IPointOfSale PosConfig, IOperationService OperationService, IViewManager ViewManager, INavigatingToPaymentScreenOperationContext Payload)> NavigatingToPaymentScreen { get; }
            = new Notifier<(IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext)>();
        public IObservable<(IReceiptPrinter Printer, IViewManager ViewManager)> CafeSessionOpening { get; } = new Notifier<(IReceiptPrinter, IViewManager)>();
        public IObservable<(IReceiptPrinter Printer, IViewManager ViewManager)> CafeSessionClosing { get; } = new Notifier<(IReceiptPrinter, IViewManager)>();
        /// <summary>Not raised here: their handlers need screens (WPF).</summary>
        public IObservable<IScreen> ScreenChanged { get; } = new Notifier<IScreen>();
        public IObservable<(CultureInfo OldValue, CultureInfo NewValue)> CurrentCultureChanged { get; } = new Notifier<(CultureInfo, CultureInfo)>();
        public INotificationWithResult<(string Barcode, IOrder Order, IOperationService OperationService, IViewManager ViewManager), bool> OrderEditBarcodeScanned { get; }
            = new Notifier<(string, IOrder, IOperationService, IViewManager)>();

        public string GetConfigsDirectoryPath()
        {
            return ConfigsDirectoryPath;
        }

        public object GetService(Type serviceType)
        {
            return serviceType.IsInstanceOfType(this) ? this : null;
        }

        #endregion

        private sealed class Terminal : ITerminal, ITerminalsGroup, ITerminalSettings
        {
            public Guid Id { get; set; }
            public CultureInfo UICulture { get; set; }
        }
    }
}
