using System;

namespace PrepaidMini.Model.Demo
{
    public class DemoReportProduct
    {
        public string Name { get; set; }
        public decimal Price { get; set; }
        public DateTime Date { get; set; }
        public int Cashier { get; set; }
    }
}
