using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions
{
    /// <summary>
    /// Методы расширения для доставки.
    /// </summary>
    public static class DeliveryOrderExtensions
    {
        /// <summary>
        /// Доставка Cofix: служба доставки хранит для неё расчёт SailPlay.
        /// </summary>
        /// <param name="deliveryOrder">Доставка.</param>
        public static bool IsCofixDelivery(this IDeliveryOrder deliveryOrder)
        {
            return PluginContext.DeliveryClient.GetDeliveryCalcId(deliveryOrder.DeliveryId) != null;
        }
    }
}
