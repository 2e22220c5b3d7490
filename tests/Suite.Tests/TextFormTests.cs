/*
 * Checks TextForm's currency, percent and integer formatting and parsing, and NumberToText's
 * spelling of numbers in English and French. The formatting test sets the thread culture to the
 * invariant culture and restores it in finally. That keeps expected strings such as "$1,234.50"
 * independent of the machine's locale, and later tests see the original culture.
 */
using System.Globalization;
using System.Threading;
using Library;
using Xunit;

namespace Suite.Tests
{
    public class TextFormTests
    {
        [Fact]
        public void AmountsFormatAndParseBackThroughCurrencyInfo()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // The padded lower-case code is expected to resolve like "USD"; an unknown code
                // such as XYZ must throw.
                NumberFormatInfo usd = TextForm.GetCurrencyInfo(" usd ");
                Assert.Equal("$1,234.50", TextForm.SetDollar(1234.5m, 2, usd));
                // With zero decimals, -1234.5 must show as ($1,235): the half rounds away from
                // zero, and a negative amount takes parentheses.
                Assert.Equal("($1,235)", TextForm.SetDollar(-1234.5m, 0, usd));
                Assert.Equal(-1234.5m, TextForm.GetDecimal("($1,234.50)", usd));

                NumberFormatInfo eur = TextForm.GetCurrencyInfo("EUR");
                Assert.Equal("12.00 \u20AC", TextForm.SetDollar(12m, 2, eur));
                Assert.Equal("(12.00 \u20AC)", TextForm.SetDollar(-12m, 2, eur));

                Assert.Equal("4.250 %", TextForm.SetPercent(4.25m, 3));
                Assert.Equal("1,235", TextForm.SetInteger(1234.5m));
                // Text that cannot be parsed gives 0 instead of an exception.
                Assert.Equal(0m, TextForm.GetDecimal("abc", usd));
                Assert.Throws<System.Exception>(() => TextForm.GetCurrencyInfo("XYZ"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Theory]
        [InlineData("en-us", 2500071, "Two Million Five Hundred Thousand Seventy One")]
        [InlineData("fr", 71, "soixante et onze")]
        [InlineData("fr-ca", 80, "quatre-vingts")]
        [InlineData("fr", 81, "quatre-vingt-un")]
        [InlineData("fr", 97, "quatre-vingt-dix-sept")]
        [InlineData("fr", 200, "deux cents")]
        [InlineData("fr", 280000, "deux cent quatre-vingt mille")]
        [InlineData("fr", 1021, "mille vingt et un")]
        [InlineData("fr", 2000000, "deux millions")]
        [InlineData("en-us", -5, "Minus Five")]
        [InlineData("fr", -2000071, "moins deux millions soixante et onze")]
        public void NumbersBecomeWordsInTheKeysLanguage(string key, int value, string words)
        {
            // The French cases cover "et" in 21 and 71, the plural s on quatre-vingts, cents and
            // millions only where the rules call for it, and "mille" without "un".
            Assert.Equal(words, NumberToText.FromLangKey(key).Integer(value));
        }

        [Fact]
        public void AmountsInWordsCarryCentsAsAFraction()
        {
            Assert.Equal("Twelve and 07/100", NumberToText.FromLangKey("en").Dollar(12.07m));
            // Cents become a /100 fraction after the spelled whole part, joined by "and" or "et".
            Assert.Equal("z\u00E9ro et 50/100", NumberToText.FromLangKey("fr").Dollar(0.5m));
        }
    }
}
