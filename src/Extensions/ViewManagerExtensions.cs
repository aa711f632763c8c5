using System;
using Clients.SailPlay.ResponceContent;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Polly;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.SailPlay.App.Extensions
{
    /// <summary>
    /// ViewManagerExtensions.
    /// </summary>
    public static class ViewManagerExtensions
    {
        /// <summary>
        /// Offers the user the recalculation if there was an error in the intermediate calculation.
        /// </summary>
        public static void ShowRetryCalcIfError(
            this IViewManager viewManager,
            IOperationService operationService,
            IOrder order)
        {
            try
            {
                if (viewManager != null)
                {
                    // A result counts as failed when Status is non-zero or the result is null. The
                    // calc repeats only if the user answers Yes, up to 20 retries. The popup
                    // appears on every evaluation of a failed result.
                    Policy
                        .HandleResult<CalcResponceContent>(item => item?.Status != 0 && viewManager.ShowYesNoPopup(CultureHelper.GetCultureString("string_share_calculation_error"), CultureHelper.GetCultureString("string_failed_to_calculate_shares_for_this_order")))
                        .Retry(20, (restResponse, retryNumber, context) => Log.Information("The request for the calculation of shares was unsuccessful, the user was prompted to repeat."))
                        .Execute(() => order.MarketingActionCalc(operationService).GetMarketingActionCalcData());
                }
                else
                {
                    // Without a view manager the calc runs once, with no prompt.
                    Log.Information("To re-request the calc, _viewManager was needed, it was empty, the re-request was skipped.");
                    order.MarketingActionCalc(operationService);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed and never reach the caller.
                Log.Error(ex, ex.Message);
            }
        }
    }
}
