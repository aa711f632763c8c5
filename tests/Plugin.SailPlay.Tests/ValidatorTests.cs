/*
 * Feeds sample scanned codes through the validators one after another and names the first one that
 * accepts each code. A code that would also match a later format counts as the earlier one. A
 * result of none means every validator rejected it.
 */
using Plugin.SailPlay.App.Validators;
using Xunit;

namespace Plugin.SailPlay.Tests
{
    /// <summary>
    /// The scanned-code formats, tried in the order BarcodeScannedHelper tries them.
    /// </summary>
    public class ValidatorTests
    {
        [Theory]
        [InlineData("https://premium.mts.ru/client/6f9619ff-8b86-d011-b42d-00cf4fc964ff", "link")]
        [InlineData("ftp://premium.mts.ru/client/6f9619ff-8b86-d011-b42d-00cf4fc964ff", "none")]
        [InlineData("https://premium.mts.ru/client/without-a-client-guid", "none")]
        [InlineData("6f9619ff-8b86-d011-b42d-00cf4fc964ff&PROMO1@", "cashback")]
        [InlineData("6f9619ff-8b86-d011-b42d-00cf4fc964ff&PROMO1", "none")]
        [InlineData("+79991234567", "phone")]
        [InlineData("79991234567", "phone")]
        [InlineData("1234567890", "card")]
        [InlineData("1234567890123", "none")]
        [InlineData("PROMOCODE-TOO-LONG", "none")]
        public void Barcode_IsTakenByTheFirstFormatItMatches(string barcode, string expected)
        {
            // The order of checks matters. The MTS link must be https with a GUID, and the
            // cashback code needs its trailing @. A phone is accepted with or without the plus.
            // Ten digits count as a card number, while thirteen match nothing.
            var kind = new BonusLinkValidator().Validate(barcode).IsValid ? "link"
                : new CashbackBarcodeValidator().Validate(barcode).IsValid ? "cashback"
                : new PhoneValidator().Validate(barcode).IsValid ? "phone"
                : new CardNumberValidator().Validate(barcode).IsValid ? "card"
                : new PromocodeValidator(null).Validate(barcode).IsValid ? "promocode"
                : "none";

            Assert.Equal(expected, kind);
        }
    }
}
