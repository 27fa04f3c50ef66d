/*
 * These tests check how the local database stores bill-payment categories and billers. Each test
 * starts from the empty database that TempDatabase provides. Saving a list of categories or
 * billers adds to what is already stored and does not replace it. Saving null clears the
 * categories, and it makes the biller update return false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrepaidMini.ModelServer;
using Xunit;

namespace PrepaidMini.Tests
{
    public class BillPaymentTests : TempDatabase
    {
        /// <summary>
        /// The second save lists only UTIL, but PHONE stays. Saving the same category again does
        /// not create a second row, so the two saves leave exactly PHONE and UTIL.
        /// </summary>
        [Fact]
        public void CategoriesEnableBillPaymentAndNullClearsThem()
        {
            Assert.False(Database.IsBillPaymentEnabled());

            Database.SaveBPCategories(new[] { new BPCategories { ShortName = "UTIL" }, new BPCategories { ShortName = "PHONE" } });
            Database.SaveBPCategories(new[] { new BPCategories { ShortName = "UTIL" } });

            Assert.True(Database.IsBillPaymentEnabled());
            Assert.Equal(new[] { "PHONE", "UTIL" }, Database.GetBPCategories().Select(x => x.ShortName).OrderBy(x => x));

            Database.SaveBPCategories(null);
            Assert.False(Database.IsBillPaymentEnabled());
        }

        [Fact]
        public async Task BillersAreListedByCategoryWithTheirOptionsLowestFeeFirst()
        {
            // FPL's options are declared in fee order 2.5 then 0.99, so the later assertion that
            // P1 comes first proves the query sorts them by fee rather than by insertion order.
            var power = new BPBillerDetail
            {
                ShortName = "FPL",
                CategoryId = "UTIL",
                PaymentOptions = new List<BPBillerPaymentOption>
                {
                    new BPBillerPaymentOption { ProductId = "P2", FeeAmount = 2.5m },
                    new BPBillerPaymentOption { ProductId = "P1", FeeAmount = 0.99m }
                }
            };
            var phone = new BPBillerDetail
            {
                ShortName = "ATT",
                CategoryId = "PHONE",
                PaymentOptions = new List<BPBillerPaymentOption> { new BPBillerPaymentOption { ProductId = "P3", FeeAmount = 1 } }
            };

            Assert.True(await Database.SaveBPBillersList(new[] { power, phone }));
            // A second update of the same list adds nothing.
            Assert.True(await Database.SaveBPBillersList(new[] { power, phone }));

            Assert.Equal(new[] { "FPL" }, Database.GetBillersForCategory("UTIL").Select(x => x.ShortName));
            // An empty category id acts as no filter and returns the billers of every category.
            Assert.Equal(new[] { "ATT", "FPL" }, Database.GetBillersForCategory("").Select(x => x.ShortName).OrderBy(x => x));
            // Single() also checks that the repeated save did not duplicate FPL.
            var billerId = Database.GetBillersForCategory("UTIL").Single().ID;
            Assert.Equal(new[] { "P1", "P2" }, Database.GetPaymentOptionsForBiller(billerId).Select(x => x.ProductId));
            Assert.False(await Database.SaveBPBillersList(null));
        }
    }
}
