/*
 * Checks a promo code with the SailPlay promo code service, optionally for a phone, and maps the
 * answer to a status. For some failures it shows the cashier an error message.
 */
using System;
using Clients.SailPlay.Enums;
using RestSharp;
using System.Linq;
using Serilog;

namespace Plugin.SailPlay.App.Helpers
{
    /// <summary>
    /// Помощник для работы с промокодами.
    /// </summary>
    public static class PromocodeHelper
    {
        /// <summary>
        /// Статус промокода.
        /// </summary>
        public enum PromocodeStatus
        {
            /// <summary>
            /// Применен.
            /// </summary>
            Applied,
            /// <summary>
            /// Не найден.
            /// </summary>
            NotFound,
            /// <summary>
            /// Не доступен.
            /// </summary>
            NotAvailable,
            /// <summary>
            /// По умолчанию.
            /// </summary>
            Default,
            /// <summary>
            /// Отключен.
            /// </summary>
            Disabled
        }

        /// <summary>
        /// Проверить промокод.
        /// </summary>
        /// <param name="promocodeString">Строка с промокодом.</param>
        /// <param name="phone"></param>
        public static PromocodeStatus CheckPromocode(string promocodeString, string phone = null)
        {
            // The search carries a phone parameter in every case, with a null value when the
            // caller passes none.
            var promocodeResponce = PluginContext.PromocodeClient.SearchPromocode(promocodeString, new(Clients.SailPlay.Params.UserIdParam.Phone, phone));
            // A null response or a zero status code skips every check below and ends as NotFound
            // with no message.
            if (promocodeResponce is not null && promocodeResponce.StatusCode != 0)
            {
                var promocodeData = promocodeResponce.Data;
                // No response data or a non-Ok status is shown to the cashier as not found.
                if (promocodeData is null || promocodeData.Status != ResponceStatus.Ok)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_promo_code_was_not_found"));
                    return PromocodeStatus.NotFound;
                }
                
                // Among the returned codes, the first whose number equals the input ignoring case
                // is used, so "abc1" matches "ABC1".
                var promocode = promocodeData.Promocodes
                    .FirstOrDefault(item => item.Number.Equals(promocodeString, StringComparison.OrdinalIgnoreCase));

                // No matching number gives NotFound without a message, unlike the failed-status
                // case above.
                if (promocode is null)
                {
                    return PromocodeStatus.NotFound;
                }

                // A found code that cannot be applied shows a message and gives NotAvailable.
                if (!promocode.CanBeApplied)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_promo_code_not_available_for_use"));
                    return PromocodeStatus.NotAvailable;
                }

                // A usable code yields Default. None of the return paths here give Applied or
                // Disabled.
                return PromocodeStatus.Default;
            }

            return PromocodeStatus.NotFound;
        }
    }
}
