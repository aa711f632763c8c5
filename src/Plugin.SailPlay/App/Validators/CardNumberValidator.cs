/*
 * Accepts one to ten digits with nothing else: "1234567890" passes, while an eleven-digit or empty
 * string fails.
 */
using FluentValidation;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// Проверка номера карты: до 10 цифр.
    /// </summary>
    public class CardNumberValidator : AbstractValidator<string>
    {
        public CardNumberValidator()
        {
            RuleFor(cardNumber => cardNumber)
                .Matches(@"^\d{1,10}$")
                .WithName("CardNumber");
        }
    }
}
