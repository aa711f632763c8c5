/*
 * Describes a subscription as a JSON object and builds one from a marketing action and a user tag,
 * deriving its end time and remaining days.
 */
using Clients.MtsPremium.Enum;
using Clients.SailPlay.Models;
using Newtonsoft.Json;
using System;

namespace Plugin.SailPlay.App.Models
{
    public class SubscriptionItem
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("period")]
        public int Period { get; set; }
        [JsonProperty("start_time")]
        public DateTimeOffset StartTime { get; set; }
        [JsonProperty("days_left")]
        public int DaysLeft { get; set; }
        [JsonProperty("end_time")]
        public DateTimeOffset EndTime { get; set; }

        /// <summary>
        /// Takes the name and description from the action, the period in days from its "period"
        /// attribute, and the start from the tag's creation date. int.Parse throws if the attribute
        /// is not an integer.
        /// </summary>
        public static SubscriptionItem Create(Clients.SailPlay.Models.MarketingAction action, UserTag tag)
        {
            return Create(
                action.Name,
                action.Description,
                int.Parse(action.Attributes["period"]),
                tag.CreateDate
            );
        }
        public static SubscriptionItem Create(
            string name,
            string description,
            int period,
            DateTimeOffset startTime)
        {
            // The end is the start plus the period in days. Days left counts whole days from now
            // to the end and drops the fraction: with 10.7 days to go it is 10. Past the end it
            // turns zero or negative, for example -2 when the end was two and a half days ago.
            var endTime = startTime.AddDays(period);
            var daysLeft = (endTime - DateTimeOffset.Now).Days;
            return new SubscriptionItem
            {
                Name = name,
                Description = description,
                Period = period,
                StartTime = startTime,
                EndTime = endTime,
                DaysLeft = daysLeft
            };
        }
    }
}
