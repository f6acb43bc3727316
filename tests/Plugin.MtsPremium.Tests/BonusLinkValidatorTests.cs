/*
 * Checks that BonusLinkValidator accepts a pass link on the MTS Pass host that ends in a GUID,
 * even with a trailing newline. It rejects another host, a link without a GUID, an empty string
 * and null.
 */
using Plugin.MtsPremium.App.Validators;
using Xunit;

namespace Plugin.MtsPremium.Tests
{
    public class BonusLinkValidatorTests
    {
        [Theory]
        [InlineData("https://premium.mts.ru/pass/0f8fad5b-d9cb-469f-a165-70867728950e\n", true)]
        [InlineData("https://example.com/pass/0f8fad5b-d9cb-469f-a165-70867728950e", false)]
        [InlineData("https://premium.mts.ru/pass/", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void AcceptsOnlyPremiumLinkWithGuid(string link, bool isValid)
        {
            Assert.Equal(isValid, new BonusLinkValidator().Validate(link).IsValid);
        }
    }
}
