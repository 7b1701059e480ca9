/*
 * Pins Application's version helpers: GetApplicationVersion cuts the version to a number of parts
 * or pads it with zero parts, and PrecedesVersion compares dotted versions part by part as
 * integers.
 */
using System;
using Xunit;
using Application = Core.Utils.Application;

namespace Game.Tests.Core.Utils
{
    public class ApplicationTests
    {
        [Fact]
        public void VersionIsCutOrPaddedToTheDepth()
        {
            Assert.Equal("1.1.8.3542", Application.GetApplicationVersion());
            Assert.Equal("1.1", Application.GetApplicationVersion(2));
            // Six parts: the four of 1.1.8.3542, then two zero parts.
            Assert.Equal("1.1.8.3542.0.0", Application.GetApplicationVersion(6));
            // The depth check runs after the first part is added.
            Assert.Equal("1", Application.GetApplicationVersion(0));
        }

        [Fact]
        public void FirstDifferingPartDecidesNumerically()
        {
            Assert.True(Application.PrecedesVersion("1.2.3.4", "1.3.3.4"));
            // Compared as numbers: 9 < 10, though "9" sorts after "10" as text.
            Assert.True(Application.PrecedesVersion("1.9", "1.10"));
            Assert.False(Application.PrecedesVersion("1.3", "1.2"));
        }

        [Fact]
        public void EqualVersionsAndExtraPartsDoNotPrecede()
        {
            Assert.False(Application.PrecedesVersion("1.1.8.3542", "1.1.8.3542"));
            // Equal up to 1.2, and the first version's extra part does not make it precede.
            Assert.False(Application.PrecedesVersion("1.2.3", "1.2"));
        }

        [Fact]
        public void AShorterVersionsMissingPartsCountAsZeroAndANonNumberThrows()
        {
            Assert.True(Application.PrecedesVersion("1.2", "1.2.3"));
            // The missing third part counts as 0, equal to 1.2.0, so it does not precede.
            Assert.False(Application.PrecedesVersion("1.2", "1.2.0"));
            // "x" is not an integer, so parsing throws.
            Assert.Throws<FormatException>(() => Application.PrecedesVersion("1.x", "1.2"));
        }
    }
}
