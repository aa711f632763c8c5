using System;
using System.Globalization;
using Clients.SailPlay.Interfaces;

namespace Plugin.SailPlay.App.Extensions
{
    public static class UserClientExtensions
    {
        private const string CheckinStartKey = "check-in start";

        public static void CheckinStart(this IUserClient userClient, string phone)
        {
            // Stores the current UTC time in round-trip "O" format, independent of the machine
            // culture.
            userClient.AddCustomVar(phone, CheckinStartKey, DateTimeOffset.UtcNow.ToString("O", CultureInfo.InvariantCulture));
        }

        public static void CheckinStop(this IUserClient userClient, string phone)
        {
           // Stopping overwrites the same variable with an empty string instead of removing it.
           userClient.AddCustomVar(phone, CheckinStartKey, string.Empty);
        }
    }
}
