using FluentValidation;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// Проверка номера мобильного телефона: 11 цифр, начиная с 7, с необязательным «+».
    /// </summary>
    public class PhoneValidator : AbstractValidator<string>
    {
        public PhoneValidator()
        {
            RuleFor(phone => phone)
                .Matches(@"^\+?7\d{10}$")
                .WithName("Phone");
        }
    }
}
