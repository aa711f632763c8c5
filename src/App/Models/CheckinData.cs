using Clients.SailPlay.ResponceContent;

namespace Plugin.SailPlay.App.Models
{
    /// <summary>
    /// Данные чекина гостя в заказе.
    /// </summary>
    public class CheckinData
    {
        /// <summary>
        /// Телефон гостя.
        /// </summary>
        public string UserPhone { get; set; }

        /// <summary>
        /// Номер карты гостя.
        /// </summary>
        public string OriginId { get; set; }

        /// <summary>
        /// Создаёт данные чекина из ответа SailPlay о пользователе.
        /// </summary>
        /// <param name="userInfo">Ответ SailPlay о пользователе.</param>
        public static CheckinData Parse(UserInfoResponceContent userInfo)
        {
            return new CheckinData
            {
                UserPhone = userInfo.Phone,
                OriginId = userInfo.CardNumber
            };
        }
    }
}
