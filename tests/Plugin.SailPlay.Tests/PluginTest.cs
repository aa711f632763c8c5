/*
 * Gives each test its own in-memory iikoFront, emptied service stores, config files in a unique
 * temporary folder and a started SailPlayFrontPlugin. It also provides helpers to build orders,
 * find purchases, wait on handler tasks and read the log. xUnit builds a new instance for each
 * test, so the constructor acts as setup and Dispose as teardown.
 */
using Clients.MtsCashback.Models;
using Clients.MtsPremium.Models;
using Clients.NorvimexDelivery.Models;
using Clients.SailPlay.Models;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Host;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using Product = Resto.Front.Api.Host.Product;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.SailPlay.Tests
{
    /// <summary>
    /// A fresh in-memory iikoFront, fresh service stores and a started plug-in for each test.
    /// </summary>
    public abstract class PluginTest : IDisposable
    {
        protected const string Phone = "79991234567";
        protected const string MtsLocation = "location-1";

        /// <summary>
        /// A fresh folder for each instance keeps one test's config and log files apart from
        /// another's.
        /// </summary>
        protected readonly string ConfigsDirectory = Path.Combine(Path.GetTempPath(), "sailplay-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly InMemoryFront Front;
        protected readonly PaymentType PointsType = new PaymentType { Name = Consts.SailPlaySystemName, SystemKey = Consts.SailPlaySystemKey };
        protected readonly PaymentType DiscountType = new PaymentType { Name = Consts.SailPlayDiscountSystemName, SystemKey = Consts.SailPlayDiscountSystemKey };
        protected readonly Product Coffee = new Product { Name = "Coffee", Price = 200m };
        protected readonly Product Syrup = new Product { Name = "Syrup", Price = 50m };
        protected SailPlayFrontPlugin Plugin;

        protected PluginTest()
        {
            Directory.CreateDirectory(ConfigsDirectory);
            SailPlayStore.Reset();
            MtsPremiumStore.Reset();
            MtsCashbackStore.Reset();
            NorvimexDeliveryStore.Reset();

            Front = new InMemoryFront(ConfigsDirectory);
            // When a cafe session opens, the plug-in looks for a user with this pincode and for
            // these two payment types (see JobTests).
            Front.Users.Add(new User { Name = "SailPlay", Pin = Consts.IikoUserPin });
            Front.PaymentTypes.AddRange(new[] { PointsType, DiscountType });
            Front.Products.AddRange(new[] { Coffee, Syrup });
            // One SailPlay user with 100 points and one 10% promocode are the base for the point
            // and discount numbers the tests expect.
            SailPlayStore.Users.Add(new SailPlayUser { Phone = Phone, CardNumber = "1234567", Points = 100 });
            SailPlayStore.Promocodes.Add(new Promocode { Number = "COFFEE10", DiscountPercent = 10, CanBeApplied = true });

            // What a configured terminal has: its SailPlay point of sale and MTS location, and their config files.
            SailPlayStore.PointsOfSale.Add(new PointOfSale { DepartmentId = "1", DepartmentKey = "2", PinCode = "1234" });
            MtsPremiumStore.Locations.Add(MtsLocation);
            File.WriteAllText(Path.Combine(ConfigsDirectory, "sail_play_config.xml"),
                new SailPlayConfig { Server = "https://sailplay.test", StoreDepartmentId = "1", StoreDepartmentKey = "2", PinCode = "1234" }.ToXml());
            File.WriteAllText(Path.Combine(ConfigsDirectory, "mts_config.xml"), new MtsConfig { LocationId = MtsLocation, AuthorizationToken = "token" }.ToXml());

            // The plug-in is created only after the stores and config files are ready. Tests that
            // restart it assign a new instance, and Dispose below disposes whichever instance is
            // current.
            Plugin = new SailPlayFrontPlugin();
        }

        /// <summary>An order of a coffee (200) with syrup (50).</summary>
        protected Order CreateOrder()
        {
            var order = Front.CreateOrder();
            Front.AddProductItem(order, Coffee, 1, Syrup);
            return order;
        }

        protected static SailPlayPurchase FindPurchase(IOrder order)
        {
            // Matches on the SailPlay order number that the plug-in derives from the order. It
            // works over a ToArray snapshot, so a list that a handler is adding to on its own task
            // is not enumerated live. Null entries are skipped.
            return SailPlayStore.Purchases.ToArray().FirstOrDefault(item => item?.OrderId == order.GetSailPlayOrderNum());
        }

        /// <summary>Waits for what a handler does on a task of its own.</summary>
        protected static T WaitFor<T>(Func<T> probe)
        {
            // Polls every 50 ms up to 200 times, about 10 seconds. If the probe never gives a
            // non-default value it returns default, and the caller's own assertions then fail.
            var result = probe();
            for (var i = 0; i < 200 && Equals(result, default(T)); i++)
            {
                Thread.Sleep(50);
                result = probe();
            }

            return result;
        }

        protected string StopAndReadLog()
        {
            Plugin.Dispose();
            // After the plug-in is disposed, the contents of every file in the logs folder are
            // joined into one string.
            return string.Concat(Directory.GetFiles(Path.Combine(ConfigsDirectory, "logs")).Select(File.ReadAllText));
        }

        public void Dispose()
        {
            Plugin.Dispose();
            try
            {
                // An IOException is ignored so that a folder still in use does not fail the test;
                // in that case the folder is left behind.
                Directory.Delete(ConfigsDirectory, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
