using FluentValidation;
using Plugin.SailPlay.App.Helpers;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// Проверка промокода: до 12 символов, найден в SailPlay и доступен гостю.
    /// </summary>
    public class PromocodeValidator : AbstractValidator<string>
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="phone">Телефон гостя или null.</param>
        public PromocodeValidator(string phone)
        {
            RuleFor(promocode => promocode)
                .Cascade(CascadeMode.Stop)
                .NotEmpty()
                .MaximumLength(12)
                .Must(promocode => PromocodeHelper.CheckPromocode(promocode, phone) == PromocodeHelper.PromocodeStatus.Default)
                .WithName("Promocode");
        }
    }
}
