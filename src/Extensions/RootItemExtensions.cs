namespace Plugin.SailPlay.App.Extensions;

using System;
using System.Collections.Generic;
using System.Linq;
using Clients.SailPlay.Extensions;
using Clients.SailPlay.Models;
using Order.Mts;
using Resto.Front.Api.Data.Orders;

/// <summary>
/// Class RootItemExtensions.
/// </summary>
public static class RootItemExtensions
{
    /// <summary>
    /// Gets the current cart.
    /// </summary>
    /// <param name="orderRootItems">The order root items.</param>
    /// <param name="order">The order.</param>
    /// <returns>System.Collections.Generic.Dictionary&lt;System.Int32, Clients.SailPlay.Models.Product&gt;.</returns>
    public static Dictionary<int, Product> GetCart(this IEnumerable<IOrderRootItem> orderRootItems, IOrder order)
    {
        // Read once and compared with the Sku of every product, modifiers included.
        var giftId = order.GetCashbackGiftId();
        // Deleted root items and all their modifiers are left out. ToDictionary throws
        // ArgumentException if two products get the same Id. The synthetic sums below can collide,
        // for example item 5 with modifier 3 and item 4 with modifier 4.
        return orderRootItems.Where(item => !item.Deleted)
                             .GetProducts()
                             .ToDictionary(item => item.Id,
                                           item => new Product
                                                   {
                                                       Sku = item.Sku,
                                                       Quantity = item.Quantity,
                                                       Price = item.Price,
                                                       IsModifer = item.IsModifer,
                                                       ParentPositionNum = item.ParentPositionNum,
                                                       MtsCashback = item.GetMtsCashbackAttrValue(giftId)
                                                   });
    }

    /// <summary>
    /// Checks whether the product's Sku matches the cashback gift id.
    /// </summary>
    /// <param name="product">The product.</param>
    /// <param name="giftId">The cashback gift id.</param>
    /// <returns>Null when there is no gift id, otherwise whether the Sku matches it.</returns>
    private static bool? GetMtsCashbackAttrValue(this Product product, Guid? giftId)
    {
        // With no gift id the flag stays null, not false.
        if (!giftId.HasValue)
        {
            return null;
        }

        // Guid.ToString() gives lower-case hex, so the comparison ignores case and an upper-case
        // Sku still matches.
        return product.Sku.Equals(giftId.Value.ToString(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Gets the products.
    /// </summary>
    /// <param name="orderRootItems">The order root items.</param>
    /// <returns>Clients.SailPlay.Models.Product[].</returns>
    public static IEnumerable<Product> GetProducts(this IEnumerable<IOrderRootItem> orderRootItems)
    {
        // Each root item becomes itself plus its modifiers. Item types not matched below
        // contribute nothing.
        return orderRootItems.SelectMany(item =>
        {
            var result = new List<Product>();

            switch (item)
            {
                case IOrderProductItem productItem:
                    result.Add(new Product
                               {
                                   Id = productItem.Id.ToInt32(),
                                   Sku = productItem.Product?.Id.ToString(),
                                   Quantity = productItem.Amount,
                                   Price = productItem.ResultSum
                               });

                    // A modifier's Id is Math.Abs(item + modifier). For example, item 7 with
                    // modifier 3 gives Id 10 and ParentPositionNum 7. Math.Abs throws
                    // OverflowException when the sum is int.MinValue.
                    productItem.AssignedModifiers?.ToList().ForEach(modifier => result.Add(new Product
                                                                                           {
                                                                                               Id = Math.Abs(productItem.Id.ToInt32() + modifier.Id.ToInt32()),
                                                                                               Sku = modifier.Product?.Id.ToString(),
                                                                                               Quantity = modifier.Amount,
                                                                                               Price = modifier.ResultSum,
                                                                                               IsModifer = true,
                                                                                               ParentPositionNum = productItem.Id.ToInt32()
                                                                                           }));
                    break;
                case IOrderServiceItem serviceItem:
                    // Service items always report quantity 1.
                    result.Add(new Product
                               {
                                   Id = serviceItem.Id.ToInt32(),
                                   Sku = serviceItem.Service?.Id.ToString(),
                                   Quantity = 1,
                                   Price = serviceItem.ResultSum
                               });
                    break;
                case IOrderCompoundItem compoundItem:
                    // Each component is sent as a separate non-modifier product. It takes the
                    // compound's Amount but its own ResultSum. Its parent is the compound's
                    // absolute Id.
                    if (compoundItem.PrimaryComponent != null)
                    {
                        result.Add(new Product
                                   {
                                       Id = Math.Abs(compoundItem.Id.ToInt32() + compoundItem.PrimaryComponent.Id.ToInt32()),
                                       Sku = compoundItem.PrimaryComponent.Product?.Id.ToString(),
                                       Quantity = compoundItem.Amount,
                                       Price = compoundItem.PrimaryComponent.ResultSum,
                                       IsModifer = false,
                                       ParentPositionNum = Math.Abs(compoundItem.Id.ToInt32())
                                   });

                        // Component modifiers point at the component's synthetic Id, abs(compound
                        // + component), not at the compound.
                        compoundItem.PrimaryComponent.Modifiers?.ToList().ForEach(modifier => result.Add(new Product
                                                                                                         {
                                                                                                             Id = Math.Abs(compoundItem.Id.ToInt32() + modifier.Id.ToInt32()),
                                                                                                             Sku = modifier.Product?.Id.ToString(),
                                                                                                             Quantity = modifier.Amount,
                                                                                                             Price = modifier.ResultSum,
                                                                                                             IsModifer = true,
                                                                                                             ParentPositionNum = Math.Abs(compoundItem.Id.ToInt32() + compoundItem.PrimaryComponent.Id.ToInt32())
                                                                                                         }));
                    }

                    if (compoundItem.SecondaryComponent != null)
                    {
                        result.Add(new Product
                                   {
                                       Id = Math.Abs(compoundItem.Id.ToInt32() + compoundItem.SecondaryComponent.Id.ToInt32()),
                                       Sku = compoundItem.SecondaryComponent.Product?.Id.ToString(),
                                       Quantity = compoundItem.Amount,
                                       Price = compoundItem.SecondaryComponent.ResultSum,
                                       IsModifer = false,
                                       ParentPositionNum = Math.Abs(compoundItem.Id.ToInt32())
                                   });

                        compoundItem.SecondaryComponent.Modifiers?.ToList().ForEach(modifier => result.Add(new Product
                                                                                                           {
                                                                                                               Id = Math.Abs(compoundItem.Id.ToInt32() + modifier.Id.ToInt32()),
                                                                                                               Sku = modifier.Product?.Id.ToString(),
                                                                                                               Quantity = modifier.Amount,
                                                                                                               Price = modifier.ResultSum,
                                                                                                               IsModifer = true,
                                                                                                               ParentPositionNum = Math.Abs(compoundItem.Id.ToInt32() + compoundItem.SecondaryComponent.Id.ToInt32())
                                                                                                           }));
                    }

                    // Common modifiers belong to the compound itself, so their parent is the
                    // compound's absolute Id.
                    compoundItem.CommonModifiers?.ToList().ForEach(modifier => result.Add(new Product
                                                                                          {
                                                                                              Id = Math.Abs(compoundItem.Id.ToInt32() + modifier.Id.ToInt32()),
                                                                                              Sku = modifier.Product?.Id.ToString(),
                                                                                              Quantity = modifier.Amount,
                                                                                              Price = modifier.ResultSum,
                                                                                              IsModifer = true,
                                                                                              ParentPositionNum = Math.Abs(compoundItem.Id.ToInt32())
                                                                                          }));
                    break;
            }


            return result;
        }).ToArray();
    }
}
