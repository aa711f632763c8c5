/*
 * Describes a product of an order and builds one from the host's product catalog by id.
 */
using System;
using Plugin.SailPlay.App.Helpers;
using Resto.Front.Api;
using Serilog;

namespace Plugin.SailPlay.App.Models
{
    /// <summary>
    ///     Товар из заказа.
    /// </summary>
    public class Product
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public string Prefix { get; set; }
        public string Size { get; set; }

        /// <summary>
        /// Looks the product up by id through the host API and returns null when no product has
        /// that id or when the lookup throws; the exception is logged. A product whose sale is
        /// restricted gets the localized "string_stop_list" text as Prefix, others an empty prefix.
        /// Size is null when the product has no scale or the scale has no default size.
        /// </summary>
        public static Product Parse(Guid productId)
        {
            try
            {
                var product = PluginContext.Operations.TryGetProductById(productId);
                if (product != null)
                {
                    var prefix = string.Empty;
                    var isStopProduct = PluginContext.Operations.IsProductSellingRestricted(product);
                    if (isStopProduct)
                    {
                        prefix = CultureHelper.GetCultureString("string_stop_list");
                    }

                    return new Product
                    {
                        Id = product.Id,
                        Name = product.Name,
                        Price = product.Price,
                        Prefix = prefix,
                        Size = product.Scale?.DefaultSize?.Name
                    };
                }
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }

            return null;
        }
    }
}
