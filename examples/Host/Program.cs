// The host's part: an in-memory iikoFront that starts Plugin.SailPlay and drives an order, a storned order and a
// delivery through its events, then prints what SailPlay, MTS Premium and MTS Cashback received.
using Clients.MtsCashback.Models;
using Clients.MtsPremium.Enum;
using Clients.MtsPremium.Models;
using Clients.NorvimexDelivery.Models;
using Clients.SailPlay.Models;
using Plugin.SailPlay;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using CheckinData = Plugin.SailPlay.App.Models.CheckinData;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Host;
using Product = Resto.Front.Api.Host.Product;
using System;
using System.IO;
using System.Linq;
using System.Threading;

internal static class Program
{
    private static void Main()
    {
        // A fresh folder per run keeps config files and logs from earlier runs out of this one.
        var configs = Path.Combine(Path.GetTempPath(), "sailplay-example-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(configs);

        // iikoFront: the plug-in's user, products and the SailPlay payment types.
        var front = new InMemoryFront(configs);
        front.Users.Add(new User { Name = "SailPlay", Pin = Consts.IikoUserPin });
        front.PaymentTypes.Add(new PaymentType { Name = Consts.SailPlaySystemName, SystemKey = Consts.SailPlaySystemKey });
        front.PaymentTypes.Add(new PaymentType { Name = Consts.SailPlayDiscountSystemName, SystemKey = Consts.SailPlayDiscountSystemKey });
        var cappuccino = new Product { Name = "Cappuccino", Price = 180m };
        var syrup = new Product { Name = "Vanilla syrup", Price = 40m };
        var croissant = new Product { Name = "Croissant", Price = 120m };
        // Zero-priced product; it is the one set below as the MTS Cashback gift.
        var cookie = new Product { Name = "Cookie", Price = 0m };
        front.Products.AddRange(new[] { cappuccino, syrup, croissant, cookie });

        // The services: this terminal's point of sale and location, a guest with points, a promocode, an MTS Premium client
        // and a delivery's calc id; the terminal's SailPlay and MTS config files point at them.
        SailPlayStore.PointsOfSale.Add(new PointOfSale { DepartmentId = "1", DepartmentKey = "2", PinCode = "1234", Address = "Cafe" });
        MtsPremiumStore.Locations.Add("cafe-location");
        File.WriteAllText(Path.Combine(configs, "sail_play_config.xml"),
            new SailPlayConfig { Server = "https://sailplay.example", StoreDepartmentId = "1", StoreDepartmentKey = "2", PinCode = "1234" }.ToXml());
        File.WriteAllText(Path.Combine(configs, "mts_config.xml"), new MtsConfig { LocationId = "cafe-location", AuthorizationToken = "token" }.ToXml());
        const string phone = "79991234567";
        SailPlayStore.Users.Add(new SailPlayUser { Phone = phone, CardNumber = "1234567", FirstName = "Anna", Points = 100 });
        SailPlayStore.Promocodes.Add(new Promocode { Number = "COFFEE10", DiscountPercent = 10, CanBeApplied = true });
        var premiumClient = Guid.NewGuid();
        MtsPremiumStore.ClientStatuses[premiumClient] = PremiumStatus.Success;
        var deliveryId = Guid.NewGuid();
        NorvimexDeliveryStore.CalcIds[deliveryId] = "calc-7001";

        // Created only after the config files and store data exist, so whatever it reads when
        // starting finds them.
        var plugin = new SailPlayFrontPlugin();
        front.OpenCafeSession();

        // An order: the cashier's screens put the guest, the promocode, the points, the MTS pass and the MTS Cashback gift on it.
        var order = front.CreateOrder();
        front.AddProductItem(order, cappuccino, 1, syrup);
        front.AddProductItem(order, croissant, 2);
        front.AddProductItem(order, cookie, 1);
        order.SetCheckinData(new CheckinData { UserPhone = phone })
            .SetPromocodeData("COFFEE10")
            .SetSailPlayPointsCount(30)
            .SetPremiumClientId(premiumClient)
            .SetCashbackGiftId(cookie.Id);
        Console.WriteLine($"Order #{order.Number}: sum {order.ResultSum}");

        front.TryNavigateToPaymentScreen(order);
        foreach (var payment in front.GetOrderById(order.Id).Payments)
        {
            Console.WriteLine($"  payment {payment.Type.Name}: {payment.Sum}");
        }

        // The handler closes the plug-in's window at the end; windows need WPF, which Mono lacks.
        foreach (var error in front.HandlerErrors)
        {
            Console.WriteLine($"  handler failed after its work (no WPF here): {error.GetType().Name}");
        }

        front.CloseOrder(order);
        // Purchases reach SailPlay after CloseOrder returns, so the example polls. The match is on
        // the end of OrderId because only the order id part of it is known here.
        WaitFor(() => SailPlayStore.Purchases.Any(item => item.OrderId.EndsWith(order.Id.ToString())));

        // Another order, closed and then storned.
        var storned = front.CreateOrder();
        front.AddProductItem(storned, croissant, 1);
        front.CloseOrder(storned);
        // Storned only once its purchase is registered in SailPlay.
        WaitFor(() => SailPlayStore.Purchases.Any(item => item.OrderId.EndsWith(storned.Id.ToString())));
        front.StornOrder(storned);
        Console.WriteLine($"Order #{storned.Number} storned.");

        // A delivery with a calc id held by the delivery service.
        var delivery = front.CreateDeliveryOrder(deliveryId, "+" + phone);
        front.AddProductItem(delivery, cappuccino, 2);
        front.CloseOrder(delivery);
        // The delivery purchase is found by the calc id held for deliveryId, not by order id.
        WaitFor(() => SailPlayStore.Purchases.Any(item => item.CalculationId == "calc-7001"));

        front.CloseCafeSession();

        Console.WriteLine("SailPlay purchases:");
        foreach (var purchase in SailPlayStore.Purchases)
        {
            Console.WriteLine($"  {purchase.OrderId}: phone {purchase.Phone ?? "-"}, calc {purchase.CalculationId ?? "-"}, cart {purchase.Cart?.Count ?? 0} positions, promocodes [{string.Join(", ", purchase.Promocodes ?? new string[0])}], points {purchase.PointsSpent}");
        }

        Console.WriteLine($"Guest {phone}: {SailPlayStore.Users[0].Points} points left.");
        Console.WriteLine($"MTS Premium history: {string.Join(", ", MtsPremiumStore.History.Select(item => $"order {item.OrderId} at {item.LocationId}"))}");
        Console.WriteLine($"MTS Cashback notifications: {string.Join(", ", MtsCashbackStore.Notifications.Select(item => item.Promocode))}");

        plugin.Dispose();

        Console.WriteLine("Plug-in log:");
        // Directory.GetFiles throws if no "logs" folder was created.
        foreach (var file in Directory.GetFiles(Path.Combine(configs, "logs")))
        {
            Console.WriteLine(File.ReadAllText(file));
        }
    }

    /// <summary>
    /// Polls up to 100 times at 100 ms, about 10 seconds. On timeout it returns silently, so the
    /// printout simply lacks the item.
    /// </summary>
    private static void WaitFor(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++)
        {
            Thread.Sleep(100);
        }
    }
}
