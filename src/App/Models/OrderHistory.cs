/*
 * Plain holder for one past order's id, date, time, number and price, each kept as a string except
 * the id.
 */
using Clients.SailPlay.Base;
using Newtonsoft.Json;

namespace Plugin.SailPlay.App.Models
{
    public class OrderHistory
    {
        public int Id { get; set; }
        public string Date { get; set; }

        public string Time { get; set; }
        public string OrderNum { get; set; }

        public string OrderPrice { get; set; }
    }
}
