// Stand-in for the SailPlay client library (Clients.SailPlay): enums, parameters, answers and client interfaces,
// written from how Plugin.SailPlay calls them.
using System;
using System.Collections.Generic;
using Clients.SailPlay.Base;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using Clients.SailPlay.ResponceContent;
using RestSharp;

namespace Clients.SailPlay.Enums
{
    /// <summary>Status of a SailPlay answer; the code spells success three ways.</summary>
    public enum ResponceStatus
    {
        Ok = 0,
        ok = Ok,
        Success = Ok,
        Error = 1
    }

    public enum Gender
    {
        NotSpecified,
        Male,
        Female
    }
}

namespace Clients.SailPlay.Params
{
    /// <summary>How a guest is identified; aliases are one member.</summary>
    public enum UserIdParam
    {
        Phone = 0,
        UserPhone = Phone,
        user_phone = Phone,
        CardNumber = 1,
        UserCardCode = CardNumber
    }

    public enum CalcParam
    {
        UserPhone,
        Certificates,
        Products,
        Verbose,
        PurchaseAttributes
    }

    public enum CreatePurchaseParam
    {
        order_id,
        is_used_points,
        calculation_id,
        attributes,
        promocodes,
        points_vouchers_count,
        cart
    }

    public enum UpdateUserParam
    {
        UserBirthDate,
        UserLastName,
        UserFirstName,
        UserMiddleName,
        UserGender
    }
}

namespace Clients.SailPlay.Base
{
    /// <summary>Common part of every SailPlay answer.</summary>
    public class BaseSailPlayResponceContent
    {
        public const ResponceStatus SuccessStatus = ResponceStatus.Ok;

        public ResponceStatus Status { get; set; }

        public string Message { get; set; }
    }
}

namespace Clients.SailPlay.ResponceContent
{
    public class UserInfoResponceContent : BaseSailPlayResponceContent
    {
        public string Phone { get; set; }

        public string CardNumber { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MiddleName { get; set; }

        public DateTime? BirthDate { get; set; }

        public Gender Sex { get; set; }

        /// <summary>Points balance.</summary>
        public int Points { get; set; }
    }

    public class LoginResponceContent : BaseSailPlayResponceContent
    {
        /// <summary>Address of the point of sale.</summary>
        public string Address { get; set; }
    }

    public class SmsCodeResponceContent : BaseSailPlayResponceContent
    {
        public string SmsCode { get; set; }
    }

    public class CalcResponceContent : BaseSailPlayResponceContent
    {
        public decimal TotalDiscount { get; set; }
    }

    public class DeletedPurchaseResponceContent : BaseSailPlayResponceContent
    {
    }

    public class PromocodesResponceContent : BaseSailPlayResponceContent
    {
        public List<Promocode> Promocodes { get; set; }
    }
}

namespace Clients.SailPlay.Interfaces
{
    public interface ISailPlayConfig
    {
        string PinCode { get; }

        string StoreDepartmentId { get; }

        string StoreDepartmentKey { get; }
    }

    public interface ILoginClient
    {
        /// <summary>Checks the point of sale's credentials; answers its address.</summary>
        RestResponse<LoginResponceContent> Login(ISailPlayConfig config);
    }

    public interface IUserClient
    {
        RestResponse<UserInfoResponceContent> GetUserInfo(KeyValuePair<UserIdParam, object> user);

        RestResponse<UserInfoResponceContent> UpdateUser(KeyValuePair<UserIdParam, object> user, Dictionary<UpdateUserParam, object> values);

        RestResponse<BaseSailPlayResponceContent> AddCustomVar(string phone, string name, string value);

        RestResponse<UserInfoResponceContent> AddUser(string phone, string cardNumber);

        RestResponse<UserInfoResponceContent> AddCard(string phone, string cardNumber);
    }

    public interface ISenderClient
    {
        RestResponse<SmsCodeResponceContent> SendSmsCode(string phone);
    }

    public interface IPurchaseClient
    {
        RestResponse<CalcResponceContent> Calc(Dictionary<CalcParam, object> parameters);

        RestResponse<BaseSailPlayResponceContent> CreatePurchase(Dictionary<CreatePurchaseParam, object> parameters, KeyValuePair<UserIdParam, object>? user = null);

        RestResponse<DeletedPurchaseResponceContent> DeletePurchase(string orderId);
    }

    public interface IPromocodeClient
    {
        RestResponse<PromocodesResponceContent> SearchPromocode(string number, KeyValuePair<UserIdParam, object> user);
    }
}

namespace Clients.SailPlay.Extensions
{
    public static class GuidExtensions
    {
        /// <summary>A stable number for the Guid (its four 32-bit parts xor-ed).</summary>
        public static int ToInt32(this Guid guid)
        {
            var bytes = guid.ToByteArray();
            return BitConverter.ToInt32(bytes, 0) ^ BitConverter.ToInt32(bytes, 4) ^ BitConverter.ToInt32(bytes, 8) ^ BitConverter.ToInt32(bytes, 12);
        }
    }
}
