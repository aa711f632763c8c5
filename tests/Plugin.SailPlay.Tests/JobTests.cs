/*
 * Drives the plug-in end to end through InMemoryFront events and checks what ends up in the
 * in-memory SailPlay, MTS and delivery stores. Work that a handler does on its own task is awaited
 * with WaitFor. Checks that something did not happen sleep a fixed 300 ms first. Each test gets a
 * fresh front, fresh stores and a started plug-in from PluginTest.
 */
using Clients.MtsCashback.Models;
using Clients.MtsPremium.Enum;
using Clients.MtsPremium.Models;
using Clients.NorvimexDelivery.Models;
using Clients.SailPlay.Models;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Models;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Plugin.SailPlay.Tests
{
    /// <summary>
    /// One test a job, driven through the host's events as iikoFront raises them.
    /// </summary>
    public class JobTests : PluginTest
    {
        [Fact]
        public void Plugin_HandlesEventsUntilDisposed()
        {
            // A plain order with no SailPlay data still becomes a purchase once closed, which
            // shows the plug-in is listening.
            var order = CreateOrder();
            Front.CloseOrder(order);
            Assert.NotNull(WaitFor(() => FindPurchase(order)));

            // After Dispose the handlers must be gone. The sleep gives a handler that is still
            // subscribed time to write a purchase before the null check.
            Plugin.Dispose();
            var late = CreateOrder();
            Front.CloseOrder(late);
            Thread.Sleep(300);

            Assert.Null(FindPurchase(late));
        }

        [Fact]
        public void ClosedOrder_BecomesPurchase_ThenMtsHistoryAndCashbackNotification()
        {
            var premiumClient = Guid.NewGuid();
            var gift = Guid.NewGuid();
            // The test expects an MTS Premium history record for a client whose status in the
            // store is Success.
            MtsPremiumStore.ClientStatuses[premiumClient] = PremiumStatus.Success;
            var order = CreateOrder();
            order.SetCheckinData(new CheckinData { UserPhone = Phone })
                .SetPromocodeData("COFFEE10")
                .SetSailPlayPointsCount(30)
                .SetPremiumClientId(premiumClient)
                .SetCashbackGiftId(gift);

            // The payment screen step comes before closing because it adds the SailPlay discount,
            // and the MTS sending depends on that discount (see OrderRuleTests).
            Front.TryNavigateToPaymentScreen(order);
            Front.CloseOrder(order);

            var purchase = WaitFor(() => FindPurchase(order));
            Assert.Equal(Phone, purchase.Phone);
            Assert.Equal(new[] { "COFFEE10" }, purchase.Promocodes);
            Assert.Equal(30, purchase.PointsSpent);
            Assert.Equal(2, purchase.Cart.Count);
            // The user starts with 100 points and spends 30, so 70 remain.
            Assert.Equal(70, SailPlayStore.Users[0].Points);
            // The cashback notification carries the gift id and the promocode joined as
            // gift&code@, the same shape that CashbackBarcodeValidator accepts.
            Assert.Equal($"{gift}&COFFEE10@", WaitFor(() => MtsCashbackStore.Notifications.FirstOrDefault())?.Promocode);
            Assert.Equal(order.Id, Assert.Single(MtsPremiumStore.History).OrderId);
        }

        [Fact]
        public void StornedOrder_PurchaseIsDeletedAndPointsGivenBack()
        {
            var order = CreateOrder();
            order.SetCheckinData(new CheckinData { UserPhone = Phone }).SetSailPlayPointsCount(30);
            Front.TryNavigateToPaymentScreen(order);
            Front.CloseOrder(order);
            WaitFor(() => FindPurchase(order));

            // The check runs without waiting, so the purchase must already be deleted and the 30
            // points returned, bringing the total back to 100, when StornOrder returns.
            Front.StornOrder(order);

            Assert.Null(FindPurchase(order));
            Assert.Equal(100, SailPlayStore.Users[0].Points);
        }

        [Fact]
        public void ClosedDelivery_BecomesPurchaseWithTheDeliveryServiceCalcId()
        {
            var deliveryId = Guid.NewGuid();
            NorvimexDeliveryStore.CalcIds[deliveryId] = "calc-1";
            // The phone is given with a leading plus, but the purchase is expected to hold it
            // without one.
            var delivery = Front.CreateDeliveryOrder(deliveryId, "+" + Phone);
            Front.AddProductItem(delivery, Coffee, 1);

            Front.CloseOrder(delivery);

            var purchase = WaitFor(() => FindPurchase(delivery));
            // The purchase takes the calc id that the delivery store holds for this delivery id.
            Assert.Equal("calc-1", purchase.CalculationId);
            Assert.Equal(Phone, purchase.Phone);

            // Deleting the closed delivery also removes its purchase.
            Assert.True(Front.TryDeleteOrder(delivery));
            Assert.Null(FindPurchase(delivery));
        }

        [Fact]
        public void PaymentScreen_StartsCheckinAndAddsDiscountAndPointsPayments()
        {
            var order = CreateOrder();
            order.SetCheckinData(new CheckinData { UserPhone = Phone }).SetPromocodeData("COFFEE10").SetSailPlayPointsCount(30);

            Assert.True(Front.TryNavigateToPaymentScreen(order));

            var payments = Front.GetOrderById(order.Id).Payments;
            // Coffee at 200 plus syrup at 50 makes 250, and COFFEE10 gives 10%, so the discount
            // payment is 25. The points payment is the 30 points set on the order.
            Assert.Equal(25m, payments.Single(item => item.Type == DiscountType).Sum);
            Assert.Equal(30m, payments.Single(item => item.Type == PointsType).Sum);
            // Reaching the payment screen also records a non-empty check-in start custom variable
            // on the SailPlay user.
            Assert.NotEmpty(SailPlayStore.Users[0].CustomVars["check-in start"]);
        }

        [Fact]
        public void CafeSessionOpening_LogsWhatThePluginCanAndCannotReach()
        {
            // The first opening finds the pincode user and the discount payment type. Clearing
            // both makes the second opening log both failures.
            Front.OpenCafeSession();
            Front.Users.Clear();
            Front.PaymentTypes.Clear();
            Front.OpenCafeSession();

            // StopAndReadLog disposes the plug-in before it reads the log files.
            var log = StopAndReadLog();
            Assert.Contains("Managed to get plugin account by pincode.", log);
            Assert.Contains("I managed to get the SailPlay discount payment type.", log);
            Assert.Contains("Failed to get plugin account by pincode.", log);
            Assert.Contains("Failed to get discount payment type SailPlay.", log);
        }

        [Fact]
        public void CafeSession_StartsAndStopsCleaningReminders()
        {
            // The session is still open when the second plug-in starts, and the test expects that
            // plug-in to start reminders too, giving two start messages. Closing the session must
            // then stop reminders after the last start.
            Front.OpenCafeSession();
            Plugin.Dispose();
            Plugin = new SailPlayFrontPlugin();
            Front.CloseCafeSession();

            var log = StopAndReadLog();
            Assert.Equal(2, Regex.Matches(log, "Cleaning notifications started.").Count);
            Assert.True(log.LastIndexOf("Cleaning notifications started.") < log.IndexOf("Cleaning notifications stopped."));
        }
    }
}
