/*
 * Checks that the two SunPass products are found by their fixed codes, and only when a product is
 * stored with the SunPass type under the SUNPASS carrier.
 */
using PrepaidMini.Database;
using Xunit;

namespace PrepaidMini.Tests
{
    public class SunPassTests : TempDatabase
    {
        /// <summary>
        /// The codes come from the database's own constants, so the saved rows carry exactly the
        /// codes that GetSunPassProduct looks for.
        /// </summary>
        private static readonly string Replenish = PrepaidDatabase.SunPassReplenish.ToString();
        private static readonly string Document = PrepaidDatabase.SunPassDocument.ToString();

        [Fact]
        public void SunPassProductsAreFoundByCode()
        {
            SaveProduct(Replenish, ProductType.SunPass, carrier: "SUNPASS");
            SaveProduct(Document, ProductType.SunPass, carrier: "SUNPASS");

            var replenish = Database.GetSunPassProduct(PrepaidDatabase.SunPassReplenish);
            // The 1.5 fee and the 5 to 100 range are the defaults that SaveProduct writes for
            // every product.
            Assert.Equal((Replenish, 1.5m, 5m, 100m), (replenish.Code, replenish.Fee, replenish.MinAmount, replenish.MaxAmount));
            Assert.Equal(Document, Database.GetSunPassProduct(PrepaidDatabase.SunPassDocument)?.Code);
        }

        [Fact]
        public void SunPassNeedsATollRowAndTheSunPassCarrier()
        {
            // Each row breaks one condition: replenish has the right carrier but the LongDistance
            // type, and document has the right type but the EPASS carrier, so neither should be
            // found.
            SaveProduct(Replenish, ProductType.LongDistance, carrier: "SUNPASS");
            SaveProduct(Document, ProductType.SunPass, carrier: "EPASS");

            Assert.Null(Database.GetSunPassProduct(PrepaidDatabase.SunPassReplenish));
            Assert.Null(Database.GetSunPassProduct(PrepaidDatabase.SunPassDocument));
        }
    }
}
