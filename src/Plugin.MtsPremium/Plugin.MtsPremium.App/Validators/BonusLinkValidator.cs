/*
 * Validates a bonus link: after null becomes an empty string and newlines are removed, the
 * lower-cased text must contain the expected host name and a GUID-shaped token.
 */
using FluentValidation;
using System.Text.RegularExpressions;

namespace Plugin.MtsPremium.App.Validators
{
    public class BonusLinkValidator : AbstractValidator<string>
    {
        /// <summary>
        /// Matches 8-4-4-4-12 groups of lower-case letters or digits anywhere in the text.
        /// </summary>
        public const string GuidPattern = @"([a-z0-9]{8}-([a-z0-9]{4}-){3}[a-z0-9]{12})";

        public BonusLinkValidator()
        {
            RuleFor(item => item)
                .Must(item => BeAValidHost(item))
                .Must(item => BeAValidGuid(item))
                .NotEmpty()
                .NotNull();
        }

        public new FluentValidation.Results.ValidationResult Validate(string link)
        {
            link = link ?? string.Empty;
            link = link.Replace("\n", "");

            return base.Validate(link);
        }

        private bool BeAValidHost(string link) => link.ToLower().Contains("premium.mts.ru");
        private bool BeAValidGuid(string link) => Regex.IsMatch(link.ToLower(), GuidPattern);

    }
}
