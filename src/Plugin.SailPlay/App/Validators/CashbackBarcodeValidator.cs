/*
 * Accepts a hyphenated 8-4-4-4-12 hex GUID, then "&", then one or more characters other than "&",
 * "@" or whitespace, ending with exactly one "@".
 */
using FluentValidation;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// Проверка штрихкода MTS Cashback вида «GUID&amp;ПРОМОКОД@».
    /// </summary>
    public class CashbackBarcodeValidator : AbstractValidator<string>
    {
        public CashbackBarcodeValidator()
        {
            RuleFor(barcode => barcode)
                .Matches(@"^[0-9a-fA-F]{8}(-[0-9a-fA-F]{4}){3}-[0-9a-fA-F]{12}&[^&@\s]+@$")
                .WithName("CashbackBarcode");
        }
    }
}
