/*
 * Pairs a bindable product list with the database it was read from. Subclasses fill Products in
 * their constructors, and each assignment raises a change notification so bound views refresh.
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
            get { return this.products; }
            set { this.products = value; this.OnPropertyChanged("Products"); }
        }

        public PrepaidDatabase ProductsDatabase
        {
            get { return this.productsDatabase; }
            // Unlike Products, replacing the database raises no change notification.
            set { this.productsDatabase = value; }
        }

        public BaseProduct(PrepaidDatabase productsDatabase)
        {
            this.productsDatabase = productsDatabase;
        }
    }
}
