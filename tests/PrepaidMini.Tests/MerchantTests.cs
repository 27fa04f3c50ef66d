/*
 * The database keeps a single merchant record. It starts with MerchantId 834, and saving changes
 * updates that same row instead of adding another.
 */
using System;
using Xunit;

namespace PrepaidMini.Tests
{
    public class MerchantTests : TempDatabase
    {
        [Fact]
        public void OneDefaultMerchantIsStoredAndUpdated()
        {
            var merchant = Database.GetMerchantDetails();
            // Repeated reads return the same ID, so reading the merchant does not create a new
            // record each time.
            Assert.Equal((merchant.ID, 834), (Database.GetMerchantDetails().ID, Database.GetMerchantDetails().MerchantId));

            merchant.MerchantId = 900;
            merchant.Tax = 0.07m;
            merchant.LastUpdate = new DateTime(2024, 5, 15, 10, 30, 0);
            // The fixed LastUpdate lets the assertion compare the stored timestamp exactly.
            Database.SaveMerchantDetails(merchant);

            var stored = Database.GetMerchantDetails();
            Assert.Equal((merchant.ID, 900, 0.07m, merchant.LastUpdate), (stored.ID, stored.MerchantId, stored.Tax, stored.LastUpdate));
        }
    }
}
