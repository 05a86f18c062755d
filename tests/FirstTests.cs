/*
 * Checks that a cart entry added through Closet comes back after a second Closet.Read, so the cart
 * is rebuilt from the user's file that PersistenceManager.Init selects by email.
 */
using Welridor;
using Welridor.Avatar;
using Xunit;

namespace Welridor.Tests
{
    public class ClosetTests : AppTest
    {
        public ClosetTests(ServerFixture server) : base(server)
        {
        }

        [Fact]
        public void CartEntryIsReadBackFromItsFile()
        {
            User.Current.email = Email;
            PersistenceManager.Instance.Init(Email);
            Closet.Read();
            Closet.AddToCart(new CartEntry { clothId = "female_tops_top_tank", genId = "g1", material = "cotton" });

            Closet.Read();

            var entry = Assert.Single(Closet.Cart);
            Assert.Equal("g1", entry.genId);
        }
    }
}
