/*
 * A saved cashier can be looked up by its number, and deleting it removes it again.
 * CashiersAvailable is true only while at least one cashier is stored.
 */
using PrepaidMini.Model.Database;
using Xunit;

namespace PrepaidMini.Tests
{
    public class CashierTests : TempDatabase
    {
        [Fact]
        public void SavedCashierIsFoundAndDeleted()
        {
            Assert.False(Database.CashiersAvailable());

            Database.SaveCashier(new Cashier { Number = "12", Name = "ANN LEE" });

            Assert.True(Database.CashiersAvailable());
            Assert.Equal("ANN LEE", Database.GetCashier("12").Name);

            Database.DeleteCashier("12");
            Assert.Null(Database.GetCashier("12"));
            Assert.False(Database.CashiersAvailable());
        }
    }
}
