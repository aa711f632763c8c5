using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using System;
using System.Collections.Generic;
using System.Linq;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Params;
using Clients.SailPlay.ResponceContent;
using Serilog;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    public static class OrderCalcDataExtensions
    {
        /// <summary>
        /// Sent as the Verbose parameter on every calc request.
        /// </summary>
        private const int VerboseDefaultValue = 1;

        private const string MarketingActionCalcDataKey = "MarketingActionCalcData";

        public static IOrder SetMarketingActionCalcData(this IOrder order, CalcResponceContent calcData,
            IOperationService operationService = null)
        {
            return order.TrySetExternalData(MarketingActionCalcDataKey, calcData, operationService);
        }

        public static CalcResponceContent GetMarketingActionCalcData(this IOrder order)
        {
            return order.GetExternalData<CalcResponceContent>(MarketingActionCalcDataKey);
        }

        public static IOrder MarketingActionCalc(this IOrder order, IOperationService operationService = null)
        {
            try
            {
                // A null order, or one that no longer resolves, returns null without calling the
                // service.
                order = order?.GetCurrentVersion();

                if (order == null)
                {
                    return null;
                }

                var purchaseAttributes = order.GetOrderAttributes();
                var checkinData = order.GetCheckinData();
                // A blank phone is sent as null, never as an empty string.
                var telephone = !string.IsNullOrWhiteSpace(checkinData?.UserPhone) ? checkinData?.UserPhone : null;

                // The promo code becomes a list of zero or one certificate; a missing or blank
                // code sends an empty array.
                var certificates = new List<string> { order.GetPromocodeData() ?? string.Empty }
                                   .Where(item => !string.IsNullOrWhiteSpace(item)).ToList();
                var result = PluginContext.PurchaseClient.Calc(new Dictionary<CalcParam, object>
                                                        {
                                                            {CalcParam.UserPhone, telephone},
                                                            {CalcParam.Certificates, certificates.ToArray()},
                                                            {CalcParam.Products, order.Items.GetCart(order)},
                                                            {CalcParam.Verbose, VerboseDefaultValue},
                                                            {CalcParam.PurchaseAttributes, purchaseAttributes},
                                                        });

                // Timeout data is true only when StatusCode is 0; any other status stores null.
                order = order.SetTimeoutData(result.StatusCode == 0 ? true : default(bool?), operationService);

                var calc = result.Data;

                if (calc != null && calc.Status == ResponceStatus.Success)
                {
                    order = order.SetMarketingActionCalcData(calc, operationService);
                }
                else
                {
                    // A failed or missing calc stores null, so an earlier result is not left in
                    // the order.
                    order = order.SetMarketingActionCalcData(null, operationService);
                }


                return order;
            }
            catch (Exception ex)
            {
                // Logged here and rethrown to the caller.
                Log.Error(ex, ex.Message);
                throw;
            }
        }
    }
}
