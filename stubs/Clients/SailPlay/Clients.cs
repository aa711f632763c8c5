// Stand-in for the SailPlay client library (Clients.SailPlay): the clients, doing SailPlay's work on SailPlayStore,
// written from how Plugin.SailPlay calls them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Clients.SailPlay.Base;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Interfaces;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using Clients.SailPlay.ResponceContent;
using RestSharp;

namespace Clients.SailPlay.Clients
{
    /// <summary>SailPlay answers: a 200 whose content carries the status.</summary>
    internal static class SailPlayReply
    {
        /// <summary>What SailPlay answers to a point of sale that may not log in.</summary>
        public const string WrongPointOfSale = "Wrong store department or pin code";

        public static RestResponse<T> Error<T>(string message) where T : BaseSailPlayResponceContent, new()
        {
            return Reply.Ok(new T { Status = ResponceStatus.Error, Message = message });
        }

        public static RestResponse<UserInfoResponceContent> Info(SailPlayUser user)
        {
            return user == null
                ? Error<UserInfoResponceContent>("User not found")
                : Reply.Ok(new UserInfoResponceContent
                {
                    Phone = user.Phone,
                    CardNumber = user.CardNumber,
                    FirstName = user.FirstName,
                    LastName = user.LastName,
                    MiddleName = user.MiddleName,
                    BirthDate = user.BirthDate,
                    Sex = user.Sex,
                    Points = user.Points
                });
        }

        public static KeyValuePair<UserIdParam, object> ByPhone(string phone)
        {
            return new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, phone);
        }
    }

    /// <summary>A SailPlay client: it answers only the point of sale its config logs in as.</summary>
    public abstract class SailPlayClient
    {
        private readonly ISailPlayConfig _config;

        protected SailPlayClient(ISailPlayConfig config)
        {
            _config = config;
        }

        /// <summary>Does the work on the store, or answers Login's error when the config matches no point of sale.</summary>
        protected RestResponse<T> Answer<T>(Func<RestResponse<T>> work) where T : BaseSailPlayResponceContent, new()
        {
            lock (SailPlayStore.Sync)
            {
                return SailPlayStore.FindPointOfSale(_config) == null ? SailPlayReply.Error<T>(SailPlayReply.WrongPointOfSale) : work();
            }
        }
    }

    public class LoginClient : ILoginClient
    {
        public LoginClient(ISailPlayConfig config)
        {
        }

        public RestResponse<LoginResponceContent> Login(ISailPlayConfig config)
        {
            lock (SailPlayStore.Sync)
            {
                var point = SailPlayStore.FindPointOfSale(config);
                return point == null
                    ? SailPlayReply.Error<LoginResponceContent>(SailPlayReply.WrongPointOfSale)
                    : Reply.Ok(new LoginResponceContent { Address = point.Address });
            }
        }
    }

    public class UserClient : SailPlayClient, IUserClient
    {
        public UserClient(ISailPlayConfig config)
            : base(config)
        {
        }

        public RestResponse<UserInfoResponceContent> GetUserInfo(KeyValuePair<UserIdParam, object> user)
        {
            return Answer(() =>
            {
                return SailPlayReply.Info(SailPlayStore.FindUser(user));
            });
        }

        public RestResponse<UserInfoResponceContent> UpdateUser(KeyValuePair<UserIdParam, object> user, Dictionary<UpdateUserParam, object> values)
        {
            return Answer(() =>
            {
                var found = SailPlayStore.FindUser(user);
                foreach (var item in values.Where(item => found != null && item.Value != null))
                {
                    switch (item.Key)
                    {
                        case UpdateUserParam.UserBirthDate:
                            found.BirthDate = Convert.ToDateTime(item.Value, CultureInfo.InvariantCulture);
                            break;
                        case UpdateUserParam.UserLastName:
                            found.LastName = item.Value.ToString();
                            break;
                        case UpdateUserParam.UserFirstName:
                            found.FirstName = item.Value.ToString();
                            break;
                        case UpdateUserParam.UserMiddleName:
                            found.MiddleName = item.Value.ToString();
                            break;
                        case UpdateUserParam.UserGender:
                            found.Sex = (Gender)item.Value;
                            break;
                    }
                }

                return SailPlayReply.Info(found);
            });
        }

        public RestResponse<BaseSailPlayResponceContent> AddCustomVar(string phone, string name, string value)
        {
            return Answer(() =>
            {
                var found = SailPlayStore.FindUser(SailPlayReply.ByPhone(phone));
                if (found == null)
                {
                    return SailPlayReply.Error<BaseSailPlayResponceContent>("User not found");
                }

                found.CustomVars[name] = value;
                return Reply.Ok(new BaseSailPlayResponceContent());
            });
        }

        public RestResponse<UserInfoResponceContent> AddUser(string phone, string cardNumber)
        {
            return Answer(() =>
            {
                if (string.IsNullOrWhiteSpace(phone) || SailPlayStore.FindUser(SailPlayReply.ByPhone(phone)) != null)
                {
                    return SailPlayReply.Error<UserInfoResponceContent>("Phone is empty or already registered");
                }

                if (SailPlayStore.FindUser(new KeyValuePair<UserIdParam, object>(UserIdParam.CardNumber, cardNumber)) != null)
                {
                    return SailPlayReply.Error<UserInfoResponceContent>("Card is already taken");
                }

                var user = new SailPlayUser { Phone = phone, CardNumber = string.IsNullOrWhiteSpace(cardNumber) ? null : cardNumber };
                SailPlayStore.Users.Add(user);
                return SailPlayReply.Info(user);
            });
        }

        public RestResponse<UserInfoResponceContent> AddCard(string phone, string cardNumber)
        {
            return Answer(() =>
            {
                var user = SailPlayStore.FindUser(SailPlayReply.ByPhone(phone));
                if (user == null)
                {
                    return SailPlayReply.Error<UserInfoResponceContent>("User not found");
                }

                if (string.IsNullOrWhiteSpace(cardNumber) || SailPlayStore.FindUser(new KeyValuePair<UserIdParam, object>(UserIdParam.CardNumber, cardNumber)) != null)
                {
                    return SailPlayReply.Error<UserInfoResponceContent>("Card is empty or already taken");
                }

                user.CardNumber = cardNumber;
                return SailPlayReply.Info(user);
            });
        }
    }

    public class SenderClient : SailPlayClient, ISenderClient
    {
        private static readonly Random Random = new Random();

        public SenderClient(ISailPlayConfig config)
            : base(config)
        {
        }

        public RestResponse<SmsCodeResponceContent> SendSmsCode(string phone)
        {
            return Answer(() =>
            {
                if (string.IsNullOrWhiteSpace(phone))
                {
                    return SailPlayReply.Error<SmsCodeResponceContent>("Phone is empty");
                }

                return Reply.Ok(new SmsCodeResponceContent { SmsCode = Random.Next(10000).ToString("D4", CultureInfo.InvariantCulture) });
            });
        }
    }

    public class PurchaseClient : SailPlayClient, IPurchaseClient
    {
        public PurchaseClient(ISailPlayConfig config)
            : base(config)
        {
        }

        /// <summary>Prices the cart: the applicable promocodes among the certificates give their percent off each position.</summary>
        public RestResponse<CalcResponceContent> Calc(Dictionary<CalcParam, object> parameters)
        {
            return Answer(() =>
            {
                var phone = Get(parameters, CalcParam.UserPhone) as string;
                if (!string.IsNullOrEmpty(phone) && SailPlayStore.FindUser(SailPlayReply.ByPhone(phone)) == null)
                {
                    return SailPlayReply.Error<CalcResponceContent>("User not found");
                }

                var percent = 0m;
                foreach (var number in Get(parameters, CalcParam.Certificates) as IEnumerable<string> ?? Enumerable.Empty<string>())
                {
                    var promocode = SailPlayStore.FindPromocode(number);
                    if (promocode == null || !promocode.CanBeApplied)
                    {
                        return SailPlayReply.Error<CalcResponceContent>($"Promocode {number} can not be applied");
                    }

                    percent += promocode.DiscountPercent;
                }

                percent = Math.Min(percent, 100m);
                var cart = Get(parameters, CalcParam.Products) as Dictionary<int, Product> ?? new Dictionary<int, Product>();
                return Reply.Ok(new CalcResponceContent { TotalDiscount = cart.Values.Sum(item => Math.Round(item.Price * percent / 100m, 2)) });
            });
        }

        /// <summary>Records the purchase and takes the points spent from the guest.</summary>
        public RestResponse<BaseSailPlayResponceContent> CreatePurchase(Dictionary<CreatePurchaseParam, object> parameters, KeyValuePair<UserIdParam, object>? user = null)
        {
            return Answer(() =>
            {
                var orderId = Get(parameters, CreatePurchaseParam.order_id)?.ToString();
                if (string.IsNullOrEmpty(orderId) || SailPlayStore.Purchases.Any(item => item.OrderId == orderId))
                {
                    return SailPlayReply.Error<BaseSailPlayResponceContent>("Order id is empty or already used");
                }

                SailPlayUser found = null;
                if (!string.IsNullOrEmpty(user?.Value?.ToString()))
                {
                    found = SailPlayStore.FindUser(user.Value);
                    if (found == null)
                    {
                        return SailPlayReply.Error<BaseSailPlayResponceContent>("User not found");
                    }
                }

                var points = Convert.ToInt32(Get(parameters, CreatePurchaseParam.points_vouchers_count) ?? 0, CultureInfo.InvariantCulture);
                if (points > 0 && (found?.Points ?? 0) < points)
                {
                    return SailPlayReply.Error<BaseSailPlayResponceContent>("Not enough points");
                }

                if (found != null)
                {
                    found.Points -= points;
                }

                SailPlayStore.Purchases.Add(new SailPlayPurchase
                {
                    OrderId = orderId,
                    Phone = found?.Phone,
                    Cart = Get(parameters, CreatePurchaseParam.cart) as Dictionary<int, Product>,
                    CalculationId = Get(parameters, CreatePurchaseParam.calculation_id) as string,
                    Promocodes = (Get(parameters, CreatePurchaseParam.promocodes) as IEnumerable<string> ?? Enumerable.Empty<string>())
                                 .Where(item => !string.IsNullOrWhiteSpace(item)).ToArray(),
                    PointsSpent = points
                });

                return Reply.Ok(new BaseSailPlayResponceContent());
            });
        }

        /// <summary>Removes the purchase and gives its points back.</summary>
        public RestResponse<DeletedPurchaseResponceContent> DeletePurchase(string orderId)
        {
            return Answer(() =>
            {
                var purchase = SailPlayStore.Purchases.FirstOrDefault(item => item.OrderId == orderId);
                if (purchase == null)
                {
                    return SailPlayReply.Error<DeletedPurchaseResponceContent>("Purchase not found");
                }

                SailPlayStore.Purchases.Remove(purchase);
                var user = SailPlayStore.FindUser(SailPlayReply.ByPhone(purchase.Phone));
                if (user != null)
                {
                    user.Points += purchase.PointsSpent;
                }

                return Reply.Ok(new DeletedPurchaseResponceContent());
            });
        }

        private static object Get<TKey>(Dictionary<TKey, object> parameters, TKey key)
        {
            return parameters.TryGetValue(key, out var value) ? value : null;
        }
    }

    public class PromocodeClient : SailPlayClient, IPromocodeClient
    {
        public PromocodeClient(ISailPlayConfig config)
            : base(config)
        {
        }

        public RestResponse<PromocodesResponceContent> SearchPromocode(string number, KeyValuePair<UserIdParam, object> user)
        {
            return Answer(() =>
            {
                var promocode = SailPlayStore.FindPromocode(number);
                return promocode == null
                    ? SailPlayReply.Error<PromocodesResponceContent>("Promocode not found")
                    : Reply.Ok(new PromocodesResponceContent { Promocodes = new List<Promocode> { promocode } });
            });
        }
    }
}
