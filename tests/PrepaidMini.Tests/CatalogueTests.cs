/*
 * These tests check how each catalogue model selects its products, and how RemoveMissingProducts
 * prunes the products of one type. Every product is written through the SaveProduct helper, whose
 * result can be passed back in later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrepaidMini.Model.Prepaid;
using PrepaidMini.ModelServer;
using Xunit;

namespace PrepaidMini.Tests
{
    public class CatalogueTests : TempDatabase
    {
        [Fact]
        public void ModelsListTheProductsOfTheirType()
        {
            SaveProduct("US1", ProductType.DomesticTopup);
            SaveProduct("MX1", ProductType.InternationalTopup);
            SaveProduct("GT1", ProductType.InternationalTopup, "Guatemala", "GT");
            SaveProduct("PIN1", ProductType.Pinless);
            SaveProduct("LD1", ProductType.LongDistance);

            Assert.Equal(new[] { "US1" }, Codes(new DomesticTopUp(Database).Products));
            // The expected order is alphabetical (GT1 before MX1), not the order the products were
            // saved in.
            Assert.Equal(new[] { "GT1", "MX1" }, Codes(new InternationalTopUp(Database).Products));
            // MX1 is saved without naming a country, so this filter passing relies on the helper
            // giving it country code MX.
            Assert.Equal(new[] { "MX1" }, Codes(new InternationalTopUp(Database, "MX").Products));
            Assert.Equal(new[] { "GT1" }, Codes(new CountryProducts(Database, "GT").Products));
            Assert.Equal(new[] { "PIN1" }, Codes(new PinlessTopUp(Database).Products));
            Assert.Equal(new[] { "LD1" }, Codes(new LongDistanceCards(Database).Products));
        }

        [Fact]
        public void TheCountryClassifiesAReloadOnce()
        {
            // The country decides, in any case, whatever the type the product was updated as.
            var domestic = SaveProduct("US2", ProductType.InternationalTopup, "united states", "US");
            SaveProduct("PR1", ProductType.DomesticTopup, "Puerto Rico", "PR");
            // PIN2 has a foreign country but stays in the Pinless list. The country reclassifies
            // only top-ups.
            SaveProduct("PIN2", ProductType.Pinless, "Mexico", "MX");

            Assert.Equal(new[] { "US2" }, Codes(new DomesticTopUp(Database).Products));
            Assert.Equal(new[] { "PR1" }, Codes(new InternationalTopUp(Database).Products));
            Assert.Equal(new[] { "PIN2" }, Codes(new PinlessTopUp(Database).Products));

            // PurchaseDetailsPage reads the amounts from the one reload row of the product.
            var product = Database.GetAllProducts().Single(x => x.Code == "US2");
            var reload = Database.GetReloadProduct(product);
            Assert.Equal((5m, 100m), (reload.MinAmount, reload.MaxAmount));
            // Saving the type again for an existing product returns the id of its existing reload
            // row instead of adding a second row.
            Assert.Equal(reload.ID, Database.SaveProductType(domestic, product.ID, ProductType.DomesticTopup));
            // BillPayment has no reload row, so the call reports -1.
            Assert.Equal(-1, Database.SaveProductType(domestic, product.ID, ProductType.BillPayment));
        }

        [Theory]
        [InlineData(ProductType.LongDistance)]
        [InlineData(ProductType.Pinless)]
        [InlineData(ProductType.DomesticTopup)]
        [InlineData(ProductType.InternationalTopup)]
        [InlineData(ProductType.SunPass)]
        public void RemoveMissingProductsDeletesOnlyTheMissingCodesOfTheType(ProductType type)
        {
            var types = new[] { ProductType.LongDistance, ProductType.Pinless, ProductType.DomesticTopup, ProductType.InternationalTopup, ProductType.SunPass };
            // The kept codes carry a quote, which the query must escape.
            var kept = types.ToDictionary(t => t, t => SaveProduct(t + "'kept", t));
            foreach (var t in types)
            {
                SaveProduct(t + "-gone", t);
            }

            // Only kept[type] is listed. For type Pinless, only "Pinless-gone" should go. The kept
            // codes and the "-gone" codes of the other four types stay.
            Assert.True(Database.RemoveMissingProducts(new List<ProductResponse> { kept[type] }, type));

            var expected = types.Select(t => t + "'kept").Concat(types.Where(t => t != type).Select(t => t + "-gone"));
            // The expected list is sorted ordinally, so the comparison depends on Codes returning
            // its codes in that same order.
            Assert.Equal(expected.OrderBy(x => x, StringComparer.Ordinal), Codes(Database.GetAllProducts()));
        }

        [Fact]
        public void AnEmptyListRemovesEveryProductOfTheTypeWithItsDetailRow()
        {
            SaveProduct("T1", ProductType.SunPass);
            Assert.True(Database.IsTollsEnabled());

            // An empty list means no code of the type is still wanted, so every SunPass product
            // goes. Tolls then read as disabled, which shows the detail row was deleted as well.
            Assert.True(Database.RemoveMissingProducts(new List<ProductResponse>(), ProductType.SunPass));

            Assert.Empty(Database.GetAllProducts());
            Assert.False(Database.IsTollsEnabled());
        }
    }
}
