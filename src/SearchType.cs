/*
 * Numbers the search modes 0 to 2: countries, products, and products in a country.
 */
namespace PrepaidMini
{
    public enum SearchType
    {
        Countries = 0,
        Products = 1,
        ProductsInCountry = 2,
    }
}
