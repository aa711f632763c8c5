/*
 * Holds one row of a points history: date, action, order number and point values. The two string
 * properties format the nullable point values through the localized "string_delta_points" format
 * string. They yield an empty string when the value is null, so a missing value shows as blank.
 */
using Plugin.SailPlay.App.Helpers;
using System;

namespace Plugin.SailPlay.App.Models
{
    public class PointsHistory
    {
        public int Id { get; set; }

        public DateTime? DateTime { get; set; }

        public string Name { get; set; }

        public string Action { get; set; }

        public string OrderNum { get; set; }

        public int? DeltaPoints { get; set; }
        public string DeltaPointsString => DeltaPoints switch
        {
             null => string.Empty,
             var value => string.Format(CultureHelper.GetCultureString("string_delta_points"), value)
        };

        public string Title { get; set; }

        public string Description { get; set; }

        public int? CurrentPointBalance { get; set; }
        public string CurrentPointBalanceString => CurrentPointBalance switch
        {
            null => string.Empty,
            var value => string.Format(CultureHelper.GetCultureString("string_delta_points"), value)
        };
    }
}
