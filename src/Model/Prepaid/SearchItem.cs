namespace PrepaidMini.Model.Prepaid
{
    public class SearchItem
    {
        public string ImagePath { get; set; }
        public object Item { get; set; }

        /// <summary>
        /// The search list shows the item, a product or a country, by its name.
        /// </summary>
        public override string ToString()
        {
            return Item?.ToString();
        }
    }
}
