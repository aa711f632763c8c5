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

        public static Product Parse(Guid productId)
        {
            try
            {
                var tryGetProductById = PluginContext.Operations.TryGetProductById(productId);
                if (tryGetProductById != null)
                {
                    var prefix = string.Empty;
                    var isStopProduct = PluginContext.Operations.IsProductSellingRestricted(tryGetProductById);
                    if (isStopProduct)
                    {
                        prefix = CultureHelper.GetCultureString("string_stop_list");
                    }

                    return new Product
                    {
                        Id = tryGetProductById.Id,
                        Name = tryGetProductById.Name,
                        Price = tryGetProductById.Price,
                        Prefix = prefix,
                        Size = tryGetProductById.Scale?.DefaultSize?.Name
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
