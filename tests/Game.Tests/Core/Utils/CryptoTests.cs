/*
 * Checks that Crypto.GetHMAC gives a known HMAC-SHA256 result as Base64, and that non-ASCII
 * characters are signed as question marks.
 */
using Core.Utils;
using Xunit;

namespace Game.Tests.Core.Utils
{
    public class CryptoTests
    {
        [Fact]
        public void SignsWithHmacSha256AsBase64()
        {
            // RFC 4231, test case 2.
            Assert.Equal("W9zBRr9gdU5qBCQmCJV1x1oAPwidJzmDnexYuWTsOEM=", Crypto.GetHMAC("Jefe", "what do ya want for nothing?"));
        }

        [Fact]
        public void NonAsciiCharactersSignAsQuestionMarks()
        {
            Assert.Equal("9Kf552kXYG4H1v+ouKIAfkJkk9XdY9P6TEBJ75kmyy0=", Crypto.GetHMAC("key", "a\u00e9c"));
        }
    }
}
