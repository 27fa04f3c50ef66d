/*
 * Holds a product list loaded from a PrepaidDatabase for the selection pages. Each replacement of
 * the list is announced through BaseClass change notification.
 */
using System.Collections.Generic;
using PrepaidMini.Database;
using PrepaidMini.Model.Database;

namespace PrepaidMini.Model
{
    public class BaseProduct : BaseClass
    {
        private IEnumerable<Product> products;

        private PrepaidDatabase productsDatabase;

        public IEnumerable<Product> Products
        {
            get => products;

            set
            {
                products = value;
                // Only Products notifies; replacing ProductsDatabase raises no event.
                OnPropertyChanged(nameof(Products));
            }
        }

        public PrepaidDatabase ProductsDatabase
        {
            get => productsDatabase;

            set => productsDatabase = value;
        }

        public BaseProduct(PrepaidDatabase productsDatabase)
        {
            this.productsDatabase = productsDatabase;
        }
    }
}
