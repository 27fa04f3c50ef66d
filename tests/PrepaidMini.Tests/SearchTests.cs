/*
 * Checks product and country search through the database's search items, each test starting from
 * an empty temporary database. Product search is expected to match names by substring without
 * regard to case, and country search to skip countries that have no code.
 */
using System.Linq;
using PrepaidMini.Model.Database;
using Xunit;

namespace PrepaidMini.Tests
{
    public class SearchTests : TempDatabase
    {
        [Fact]
        public void ProductSearchMatchesNamesIgnoringCase()
        {
            SaveProduct("1", ProductType.DomesticTopup, name: "Claro Top Up");
            SaveProduct("2", ProductType.InternationalTopup, name: "TELCEL TOP");
            SaveProduct("3", ProductType.LongDistance, name: "Boss Revolution");

            // The lowercase "top" is expected to match "Claro Top Up" and "TELCEL TOP", but not
            // "Boss Revolution", which does not contain it.
            var items = Database.GetSearchItems(SearchType.Products, "top");

            Assert.Equal(new[] { "1", "2" }, items.Select(x => ((Product)x.Item).Code));
        }

        [Fact]
        public void CountrySearchGivesFlagsAndLeavesOutCountriesWithNoCode()
        {
            Database.InsertCountry("PERU", "PE");
            Database.InsertCountry("Mexico", "MX");
            Database.InsertCountry("Atlantis", "");
            Database.InsertCountry("Lemuria", null);

            // SelectCountryPage lists them all with "".
            var items = Database.GetSearchItems(SearchType.Countries, "");

            // "PERU" is expected back as "Peru", with the list in alphabetical order so Mexico
            // comes first. Atlantis (empty code) and Lemuria (null code) are left out.
            Assert.Equal(new[] { "Mexico", "Peru" }, items.Select(x => x.ToString()));
            // Flag paths are expected to come from the lowercased country code, so "MX" gives
            // mx.png.
            Assert.Equal(new[] { "/Resources/Flags/mx.png", "/Resources/Flags/pe.png" }, items.Select(x => x.ImagePath));
            // An unknown search type is expected to give null rather than an empty list.
            Assert.Null(Database.GetSearchItems((SearchType)99, ""));
        }
    }
}
