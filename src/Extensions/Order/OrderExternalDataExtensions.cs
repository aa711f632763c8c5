using System;
using System.Threading.Tasks;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;
using Serilog;
using System.Runtime.Remoting;
using Polly;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Models;
using Clients.SailPlay.ResponceContent;
using Newtonsoft.Json;

namespace Plugin.SailPlay.App.Extensions.Order
{
    public static class OrderExternalDataExtensions
    {
        /// <summary>
        /// Попытка установки данных по ключу в заказ.
        /// </summary>
        public static IOrder TrySetExternalData<T>(this IOrder order, string key, T data, IOperationService operationService = null)
        {
            if (order == null)
            {
                return order;
            }

            OrderExternalData<T> externalData = null;

            // Up to 5 retries, 500 ms apart, so at most 6 attempts and about 2.5 s of waiting. The
            // policy is used only after a first RemotingException.
            var policy = Policy.Handle<EntityAlreadyInUseException>()
                               .Or<EntityModifiedException>()
                               .Or<RemotingException>()
                               .WaitAndRetry(5, item => TimeSpan.FromMilliseconds(500), (ex, timeSpan, retryNumber, context) => Log.Information("Set external data failed. ErrorType={ErrorType}. ErrorMessage={ErrorMessage}. Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}.", ex.GetType(), ex.Message, timeSpan, retryNumber));
            try
            {
                // Refetched so the write targets the latest revision, not the caller's possibly
                // stale snapshot.
                order = order.GetCurrentVersion();
                externalData = order.SetExternalData(key, data, operationService);
            }
            catch (RemotingException)
            {
                try
                {
                    // Retries always use the plugin-wide operation service, whatever service the
                    // caller passed.
                    policy.Execute(() => { order = order.GetCurrentVersion(); externalData = order.SetExternalData(key, data, operationService: PluginContext.Operations); });
                }
                catch (RemotingException)
                {
                    // Retries ended on RemotingException: the write moves to a background edit of
                    // the current order. The method returns without waiting, so the returned order
                    // may not carry the data yet. Exceptions rethrown inside the task never reach
                    // the caller.
                    Task.Run(() =>
                    {
                        try
                        {
                            // Item2 is the operation service supplied for this edit and is used
                            // for the write.
                            PluginContext.Operations.TryEditCurrentOrder(arg =>
                            {
                                order = order.GetCurrentVersion();
                                externalData = order.SetExternalData(key, data, arg.Item2);
                            });
                        }
                        catch (NotSupportedException ex)
                        {
                            Log.Information("External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                        }
    #pragma warning disable CA1031
                        catch (Exception ex)
                        {
                            Log.Error(ex, "External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                            throw;
                        }
    #pragma warning restore CA1031
                    });
                }
                catch (EntityAlreadyInUseException)
                {
                    // Retries ended on EntityAlreadyInUseException: same background fallback. An
                    // EntityModifiedException that outlasts the retries is not caught here and
                    // propagates to the caller.
                    Task.Run(() =>
                    {
                        try
                        {
                            PluginContext.Operations.TryEditCurrentOrder(arg =>
                            {
                                order = order.GetCurrentVersion();
                                externalData = order.SetExternalData(key, data, arg.Item2);
                            });
                        }
                        catch (NotSupportedException ex)
                        {
                            Log.Information("External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                        }
    #pragma warning disable CA1031
                        catch (Exception ex)
                        {
                            Log.Error(ex, "External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                            throw;
                        }
    #pragma warning restore CA1031
                    });
                }
            }
            catch (EntityAlreadyInUseException)
            {
                // An order in use on the first attempt skips the retry policy and goes straight to
                // the background edit.
                Task.Run(() =>
                {
                    try
                    {
                        PluginContext.Operations.TryEditCurrentOrder(arg =>
                        {
                            order = order.GetCurrentVersion();
                            externalData = order.SetExternalData(key, data, arg.Item2);
                        });
                    }
                    catch (NotSupportedException ex)
                    {
                        Log.Information("External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                    }
    #pragma warning disable CA1031
                    catch (Exception ex)
                    {
                        Log.Error(ex, "External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                        throw;
                    }
    #pragma warning restore CA1031
                });
            }
    #pragma warning disable CA1031
            catch (Exception ex)
            {
                // externalData is still null here, so the log records no data.
                Log.Error(ex, "External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}", order.Number, order.Id, key, externalData, ex.Message);
                throw;
            }
    #pragma warning restore CA1031

            // Only the revision fetched synchronously is returned; a background write may still be
            // pending.
            return order;
        }

        /// <summary>
        /// Установка данных по ключу в заказ
        /// </summary>
        private static OrderExternalData<T>
            SetExternalData<T>(this IOrder order, string key, T data, IOperationService operationService = null)
        {
            if (order == null)
            {
                return null;
            }

            // A null service falls back to the plugin-wide one.
            operationService= operationService ?? PluginContext.Operations;

            // Stored as JSON wrapped in OrderExternalData, the same shape GetExternalData reads
            // back.
            var orderExternalData = new OrderExternalData<T> { Data = data };
            var serializedOrderExternalData = orderExternalData.ToJson(Formatting.None);
            var editSession = operationService.CreateEditSession();
            // Refetched again so the edit session is built against the newest revision.
            order = order.GetCurrentVersion();
            editSession.AddOrderExternalData(key, serializedOrderExternalData, true, order);
            editSession.SubmitChanges(operationService);
            Log.Information("Set external data to order {OrderNum}:{OrderId} key:{Key} data:{@Data}", order.Number, order.Id, key, orderExternalData);
            return orderExternalData;
        }

        /// <summary>
        /// Получение данных по ключу из заказа.
        /// </summary>
        public static T GetExternalData<T>(this IOrder order, string key)
        {
            // A missing key is read as an empty JSON object, so nothing stored is returned.
            var externalDataString = PluginContext.Operations.TryGetOrderExternalDataByKey(order, key) ?? "{}";
            var externalData = externalDataString.FromJson<OrderExternalData<T>>();
            return externalData.Data;
        }
    }
}
