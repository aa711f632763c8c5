/*
 * Checks the rules the order handlers rely on, one per test: how an order's items become a
 * SailPlay cart, how plug-in data is kept on the order, and how the payment screen adds and
 * replaces SailPlay payments. It also checks when a closed, changed or storned order reaches
 * SailPlay and the two MTS services. Tests that expect nothing to happen wait a fixed 300 ms
 * before asserting, because handlers work on tasks of their own.
 */
using Clients.MtsCashback.Models;
using Clients.MtsPremium.Enum;
using Clients.MtsPremium.Models;
using Clients.NorvimexDelivery.Models;
using Clients.SailPlay.Extensions;
using Clients.SailPlay.Models;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Models;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Host;
using System;
using System.Linq;
using System.Threading;
using Xunit;
using Product = Resto.Front.Api.Host.Product;

namespace Plugin.SailPlay.Tests
{
    /// <summary>
    /// The rules the order jobs rest on: the cart, the order data, the payments, what is sent where and when.
    /// </summary>
    public class OrderRuleTests : PluginTest
    {
        [Fact]
        public void Cart_HoldsLiveItemsWithModifiersAndComponents_AndMarksTheCashbackGift()
        {
            // This free product is the second half of the compound item and is marked as the
            // cashback gift.
            var gift = new Product { Name = "Gift", Price = 0m };
            var order = Front.CreateOrder();
            var coffee = Front.AddProductItem(order, Coffee, 2, Syrup);
            var compound = Front.AddCompoundItem(order, 1, Coffee, new[] { Syrup }, gift, new Product[0], Syrup);
            Front.AddServiceItem(order, 30m);
            // This syrup is marked deleted, so it is expected not to reach the cart.
            Front.AddProductItem(order, Syrup, 1).Deleted = true;
            order.SetCashbackGiftId(gift.Id);

            // GetCart reads the items together with the order as the front returns it now. The
            // result is keyed by the item id turned into an int, as the indexer below shows.
            var cart = order.Items.GetCart(Front.GetOrderById(order.Id));

            // Seven entries are expected: the coffee and its syrup, the compound's parts and
            // modifiers, and the service item. The deleted syrup is left out.
            Assert.Equal(7, cart.Count);
            // A modifier points at its parent item through ParentPositionNum, which holds the
            // parent's id turned into an int.
            Assert.Equal(coffee.Id.ToInt32(), cart.Values.Single(item => item.IsModifer && item.ParentPositionNum == coffee.Id.ToInt32()).ParentPositionNum);
            // Both halves of the compound point at the absolute value of the compound item's id as
            // their parent.
            Assert.Equal(2, cart.Values.Count(item => !item.IsModifer && item.ParentPositionNum == Math.Abs(compound.Id.ToInt32())));
            // Only the gift's entry is flagged MtsCashback; the ordinary coffee is not.
            Assert.True(cart.Values.Single(item => item.Sku == gift.Id.ToString()).MtsCashback);
            Assert.False(cart[coffee.Id.ToInt32()].MtsCashback);

            // This compound has no second half to hold the gift, so setting a gift id alone does
            // not count as the gift being added.
            var unsplit = Front.CreateOrder();
            Front.AddCompoundItem(unsplit, 1, Coffee, new Product[0], null, new Product[0]);
            Assert.False(unsplit.SetCashbackGiftId(gift.Id).CashbackGiftAdded());
        }

        [Fact]
        public void OrderData_RoundTripsThroughExternalData_AndClears()
        {
            var order = CreateOrder();
            // The setters return the order, so the values chain here and are then read back
            // unchanged.
            order.SetCheckinData(new CheckinData { UserPhone = Phone, OriginId = "1234567" })
                .SetPromocodeData("COFFEE10")
                .SetSailPlayPointsCount(30);

            Assert.Equal("1234567", order.GetCheckinData().OriginId);
            Assert.Equal("COFFEE10", order.GetPromocodeData());
            Assert.Equal(30, order.GetSailPlayPointsCount());

            // The clear calls also return the order for chaining.
            order.ClearCheckinData().ClearPromocodeData();

            Assert.Null(order.GetCheckinData());
            Assert.Null(order.GetPromocodeData());
            // A new order with no points set reads as 0.
            Assert.Equal(0, CreateOrder().GetSailPlayPointsCount());
        }

        [Fact]
        public void PaymentScreen_ReplacesEarlierSailPlayPayments_AndDropsThemWhenTheCalcFails()
        {
            var cash = new PaymentType { Name = "Cash" };
            Front.PaymentTypes.Add(cash);
            var order = CreateOrder();
            order.SetCheckinData(new CheckinData { UserPhone = Phone }).SetPromocodeData("COFFEE10").SetSailPlayPointsCount(30);

            Front.TryNavigateToPaymentScreen(order);
            // Navigating twice still leaves two payments, the discount and the points. The second
            // pass therefore replaces the first pass's SailPlay payments rather than adding more.
            Front.TryNavigateToPaymentScreen(order);
            Assert.Equal(2, Front.GetOrderById(order.Id).Payments.Count);

            // A cash payment that is not from SailPlay, which must survive the failed calc.
            Front.AddPayment(order, cash, 100m, false);
            // An unknown promocode makes the SailPlay calc fail.
            order.SetPromocodeData("UNKNOWN");
            Front.TryNavigateToPaymentScreen(order);

            var current = Front.GetOrderById(order.Id);
            // When the calc fails, the calc data is cleared, the SailPlay payments are removed and
            // the NotDiscount attribute is set.
            Assert.Null(current.GetMarketingActionCalcData());
            Assert.Same(cash, Assert.Single(current.Payments).Type);
            Assert.NotNull(current.GetOrderAttributes().NotDiscount);
        }

        [Fact]
        public void DiscountedOrder_IsSentToSailPlayAndMtsOnce()
        {
            var premiumClient = Guid.NewGuid();
            MtsPremiumStore.ClientStatuses[premiumClient] = PremiumStatus.Success;
            var order = CreateOrder();
            order.SetPremiumClientId(premiumClient).SetCashbackGiftId(Guid.NewGuid());
            Front.TryNavigateToPaymentScreen(order);

            Front.CloseOrder(order);
            // Once the cashback notification exists the close has been handled. Raising another
            // change afterwards must not send the order a second time.
            WaitFor(() => MtsCashbackStore.Notifications.FirstOrDefault());
            Front.RaiseOrderChanged(order);
            Thread.Sleep(300);

            Assert.Single(SailPlayStore.Purchases);
            Assert.Single(MtsPremiumStore.History);
            Assert.Single(MtsCashbackStore.Notifications);
        }

        [Fact]
        public void MtsHistoryNeedsAPremiumClient_AndMtsGetsNothingWithoutTheSailPlayDiscount()
        {
            // This order has the discount but no premium client, so it is expected to give a
            // cashback notification but no MTS history.
            var discounted = CreateOrder();
            discounted.SetCashbackGiftId(Guid.NewGuid());
            Front.TryNavigateToPaymentScreen(discounted);
            // This order has a premium client and a gift but skips the payment screen. It carries
            // no SailPlay discount, so it is expected to give MTS nothing.
            var undiscounted = CreateOrder();
            undiscounted.SetPremiumClientId(Guid.NewGuid()).SetCashbackGiftId(Guid.NewGuid());

            Front.CloseOrder(discounted);
            Front.CloseOrder(undiscounted);
            // Waits until both closes have reached SailPlay, then sleeps so any MTS sending has
            // time to show.
            WaitFor(() => SailPlayStore.Purchases.Count == 2 ? SailPlayStore.Purchases : null);
            Thread.Sleep(300);

            Assert.Empty(MtsPremiumStore.History);
            Assert.Single(MtsCashbackStore.Notifications);
        }

        [Fact]
        public void Storn_LeavesDeliveriesAlone_AndOutlivesAnUnknownPurchase()
        {
            var deliveryId = Guid.NewGuid();
            NorvimexDeliveryStore.CalcIds[deliveryId] = "calc-1";
            var delivery = Front.CreateDeliveryOrder(deliveryId, Phone);
            Front.CloseOrder(delivery);
            WaitFor(() => FindPurchase(delivery));

            // Storning a delivery keeps its purchase. Storning an order that was never closed,
            // with no purchase to delete, must raise no handler error.
            Front.StornOrder(delivery);
            Front.StornOrder(CreateOrder());

            Assert.NotNull(FindPurchase(delivery));
            Assert.Empty(Front.HandlerErrors);
        }

        [Fact]
        public void ClosedDelivery_IsSkippedWhenClosedBeforeStart_OrWithoutCalcId()
        {
            var deliveryId = Guid.NewGuid();
            NorvimexDeliveryStore.CalcIds[deliveryId] = "calc-1";
            var closedBefore = Front.CreateDeliveryOrder(deliveryId, Phone);
            // The order is set to closed directly, before the new plug-in starts. Raising a change
            // on it afterwards must not send it.
            closedBefore.Status = OrderStatus.Closed;
            Plugin.Dispose();
            Plugin = new SailPlayFrontPlugin();
            // No calc id is stored for this delivery, so closing it is expected to send nothing.
            var withoutCalc = Front.CreateDeliveryOrder(Guid.NewGuid(), Phone);

            Front.RaiseOrderChanged(closedBefore);
            Front.CloseOrder(withoutCalc);
            Thread.Sleep(300);

            Assert.Empty(SailPlayStore.Purchases);
        }
    }
}
