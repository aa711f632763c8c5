// Stand-in for iikoFront itself, the host program that loads the plug-in (not its API): parts of the in-memory host
// (notifications, edit session, view manager).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Host
{
    /// <summary>One notification: handlers are called in turn; what they throw is recorded, as iikoFront does.</summary>
    internal sealed class Notifier<T> : IObservable<T>, INotificationWithResult<T, bool>
    {
        private readonly List<Func<T, bool>> _handlers = new List<Func<T, bool>>();

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return Subscribe(value =>
            {
                observer.OnNext(value);
                return false;
            });
        }

        public IDisposable Subscribe(Func<T, bool> handler)
        {
            lock (_handlers)
            {
                _handlers.Add(handler);
            }

            return Disposable.Create(() =>
            {
                lock (_handlers)
                {
                    _handlers.Remove(handler);
                }
            });
        }

        /// <summary>
        /// True when a handler took the value (returned true) or cancelled the operation (threw OperationCanceledException);
        /// what handlers throw goes to <paramref name="errors"/>.
        /// </summary>
        public bool Raise(T value, List<Exception> errors)
        {
            Func<T, bool>[] handlers;
            lock (_handlers)
            {
                handlers = _handlers.ToArray();
            }

            foreach (var handler in handlers)
            {
                try
                {
                    if (handler(value))
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    lock (errors)
                    {
                        errors.Add(e);
                    }

                    if (e is OperationCanceledException)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>Records changes as actions run by <see cref="InMemoryFront.SubmitChanges"/>.</summary>
    internal sealed class EditSession : IEditSession
    {
        private readonly InMemoryFront _host;

        public EditSession(InMemoryFront host)
        {
            _host = host;
        }

        public List<Action> Changes { get; } = new List<Action>();

        private void Edit(IOrder order, Action<Order> change)
        {
            Changes.Add(() => change(_host.Find(order.Id)));
        }

        public void AddOrderExternalData(string key, string value, bool isPublic, IOrder order)
        {
            Edit(order, o =>
            {
                var data = o.ExternalData.ToDictionary(p => p.Key, p => p.Value);
                data[key] = value;
                o.ExternalData = data;
            });
        }

        public void AddExternalPaymentItem(decimal sum, bool isProcessed, IPaymentType paymentType, IOrder order)
        {
            Edit(order, o => o.Payments = o.Payments.Append(new PaymentItem { Type = paymentType, IsExternal = true, Sum = sum }).ToArray());
        }

        public void DeleteExternalPaymentItem(IPaymentItem paymentItem, IOrder order)
        {
            Edit(order, o => o.Payments = o.Payments.Where(p => p != paymentItem).ToArray());
        }

        public INewOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrder order)
        {
            var stub = new NewItemStub(InMemoryFront.NewProductItem(product, amount));
            Edit(order, o => o.Items = o.Items.Append(stub.Item).ToArray());
            return stub;
        }

        public void AddOrderModifierItem(int amount, IProduct product, IProductGroup productGroup, IOrder order, INewOrderProductItemStub productItem)
        {
            var item = ((NewItemStub)productItem).Item;
            Edit(order, o => item.AssignedModifiers = item.AssignedModifiers.Append(InMemoryFront.NewModifier(product, amount)).ToArray());
        }

        private sealed class NewItemStub : INewOrderProductItemStub
        {
            public NewItemStub(ProductItem item)
            {
                Item = item;
            }

            public ProductItem Item { get; }
        }
    }

    internal sealed class SubmittedEntities : ISubmittedEntities
    {
    }

    /// <summary>Answers popups and keyboards with what the caller set up.</summary>
    public sealed class ViewManager : IViewManager
    {
        public bool YesNoAnswer { get; set; }
        /// <summary>Text the keyboard returns; null: the user cancelled it.</summary>
        public string KeyboardAnswer { get; set; }

        /// <summary>
        /// Shows nothing in this stub; iikoFront shows the message in an error popup.
        /// </summary>
        public void ShowErrorPopup(string message)
        {
        }

        /// <summary>
        /// Returns the preset YesNoAnswer and ignores the title and message. iikoFront shows the
        /// popup and returns the user's choice.
        /// </summary>
        public bool ShowYesNoPopup(string title, string message)
        {
            return YesNoAnswer;
        }

        /// <summary>
        /// Returns KeyboardAnswer whatever the arguments are, initialText and maxTextLength
        /// included. iikoFront shows a keyboard and returns what the user typed.
        /// </summary>
        public string ShowKeyboard(string caption, string initialText, bool isMultiline, int maxTextLength, bool capitalize)
        {
            return KeyboardAnswer;
        }
    }
}
