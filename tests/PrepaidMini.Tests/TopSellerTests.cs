/*
 * Checks how sales indexes from the server are stored and matched to local products by code. An
 * index is kept even when its product is not stored, but only indexes with a stored product show
 * up among the top sellers.
 */
using System.Collections.Generic;
using System.Linq;
using PrepaidMini.ModelServer;
using Xunit;

namespace PrepaidMini.Tests
{
    public class TopSellerTests : TempDatabase
    {
        /// <summary>
        /// The name joins the code and the index, so ("A", 5) gives "A 5", which lets a test see
        /// which update a stored row came from.
        /// </summary>
        private static SalesIndexResponse Index(string code, int index) => new SalesIndexResponse { ProductCode = code, ProductName = code + " " + index, Index = index };

        [Fact]
        public void TopSellersAreTheStoredProductsOfTheIndex()
        {
            SaveProduct("A", ProductType.DomesticTopup);
            SaveProduct("B", ProductType.InternationalTopup);
            SaveProduct("C", ProductType.Pinless);

            // C is stored but not indexed, and ELSEWHERE is indexed but not stored, so both are
            // expected to drop out of the top sellers.
            Assert.True(Database.UpdateSalesIndexes(new List<SalesIndexResponse> { Index("A", 1), Index("B", 2), Index("ELSEWHERE", 3) }));

            Assert.Equal(new[] { "A", "B" }, Codes(Database.GetSalesIndexProduct()));
        }

        [Fact]
        public void UpdateSalesIndexesInsertsThenUpdatesByCode()
        {
            SaveProduct("A", ProductType.DomesticTopup);
            Database.UpdateSalesIndexes(new List<SalesIndexResponse> { Index("A", 1), Index("ELSEWHERE", 3) });

            // A second update for code A is expected to change the existing row rather than add a
            // new one, and to leave ELSEWHERE as it was.
            Assert.True(Database.UpdateSalesIndexes(new List<SalesIndexResponse> { Index("A", 5) }));

            var indexes = Database.GetSalesIndexes().ToList();
            Assert.Equal(new[] { "A 5", "ELSEWHERE 3" }, indexes.Select(x => x.ProductName));
            // The index's ProductId is expected to resolve to the id of the only stored product.
            Assert.Equal(Database.GetAllProducts().Single().ID, indexes[0].ProductId);
            // An index whose product is not stored is kept, with no product.
            Assert.Equal(0, indexes[1].ProductId);
        }
    }
}
