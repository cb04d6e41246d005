/*
 * Checks three PelvatraCommon.Utilities helpers: reversible password encryption keyed by its first
 * argument, wildcard patterns turned into regular expressions, and masking of connection strings.
 */
using PelvatraCommon;
using Xunit;

namespace Pelvatra.Tests
{
    public class PelvatraCommonTests
    {
        [Fact]
        public void PasswordRoundTripAndPlainTextPassesThrough()
        {
            string encrypted = Utilities.EncryptOrDecryptPassword("sa", "Secret;Pwd", true);
            Assert.NotEqual("Secret;Pwd", encrypted);
            Assert.Equal("Secret;Pwd", Utilities.EncryptOrDecryptPassword("sa", encrypted, false));
            // Another key cannot read it, and a stored plain text password comes back as it is.
            Assert.Equal(encrypted, Utilities.EncryptOrDecryptPassword("other", encrypted, false));
            Assert.Equal("plain", Utilities.EncryptOrDecryptPassword("sa", "plain", false));
        }

        [Fact]
        public void LikePatternMatchesWholeNameWithoutCase()
        {
            // The match ignores case and covers the whole name: Web matches WEB, * takes -SRV, 0
            // matches 0, and ? takes the final 1.
            Assert.Matches(Utilities.IsLikeRegEx("Web*0?"), "WEB-SRV01");
            // The leading x makes this fail, so the pattern is anchored at the start of the name.
            Assert.DoesNotMatch(Utilities.IsLikeRegEx("Web*0?"), "xWEB01");
            // A dot in the pattern is a literal character, not the regex any-character.
            Assert.DoesNotMatch(Utilities.IsLikeRegEx("a.b"), "aXb");
        }

        [Fact]
        public void MaskConnectionStringHidesPasswordOnly()
        {
            string masked = Utilities.MaskConnectionString("Data Source=db1;User ID=sa;Password=Top$ecret");
            Assert.DoesNotContain("Top", masked);
            Assert.Contains("db1", masked);
            Assert.Contains("sa", masked);
        }
    }
}
