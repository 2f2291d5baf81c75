/*
 * Checks two helpers that need no window. CryptoService must round-trip a password without the
 * clear text appearing in its output, and must map null or empty input to empty.
 * LightWeakEventManager must deliver a message to every callback registered under it and to no
 * other.
 */
using Xunit;

namespace FenmeTor.Tests
{
    public class CryptoServiceTests
    {
        [Fact]
        public void PasswordRoundTripsAndIsNotStoredInClear()
        {
            string stored = CryptoService.Crypt("s3cret");

            Assert.DoesNotContain("s3cret", stored);
            Assert.Equal("s3cret", CryptoService.Decrypt(stored));
        }

        [Fact]
        public void NullOrEmptyGivesEmpty()
        {
            Assert.Equal(string.Empty, CryptoService.Crypt(null));
            Assert.Equal(string.Empty, CryptoService.Crypt(string.Empty));
            Assert.Equal(string.Empty, CryptoService.Decrypt(null));
            Assert.Equal(string.Empty, CryptoService.Decrypt(string.Empty));
        }
    }

    public class LightWeakEventManagerTests
    {
        [Fact]
        public void MessageReachesOnlyItsOwnCallbacks()
        {
            var eventManager = new LightWeakEventManager();
            int closing = 0, connected = 0;
            eventManager.Register(ApplicationMessages.ApplicationClosing, () => closing++);
            eventManager.Register(ApplicationMessages.ApplicationClosing, () => closing += 10);
            eventManager.Register(ApplicationMessages.Connected, () => connected++);

            eventManager.Send(ApplicationMessages.ApplicationClosing);

            // Each closing callback runs once, so 1 + 10 gives 11, and a skipped or doubled call
            // changes the sum.
            Assert.Equal(11, closing);
            Assert.Equal(0, connected);
        }
    }
}
