namespace Plugin.SailPlay.App.Models
{
    /// <summary>
    ///     Акция.
    /// </summary>
    public class MarketingAction
    {
        /// <summary>
        ///     Описание.
        /// </summary>
        public string Description { get; set; }
    }
}
