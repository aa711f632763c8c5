/*
 * Accepts a string only when it is an absolute http or https URI from which BonusLinkHelper
 * extracts a non-empty GUID; CascadeMode.Stop skips the GUID check once the URI check has failed.
 */
using Clients.MtsPremium.Helpers;
using FluentValidation;
using System;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// Проверка ссылки MTS Premium: http(s)-ссылка с идентификатором клиента.
    /// </summary>
    public class BonusLinkValidator : AbstractValidator<string>
    {
        public BonusLinkValidator()
        {
            RuleFor(link => link)
                .Cascade(CascadeMode.Stop)
                .Must(link => Uri.TryCreate(link, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                .Must(link => BonusLinkHelper.GetGuidFromLink(link) != Guid.Empty)
                .WithName("BonusLink");
        }
    }
}
