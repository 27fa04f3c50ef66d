/*
 * Produces a printable sample sales report from random data instead of stored sales. The
 * constructor builds one fixed list of fake sales from product names in the database.
 * GenerateDemoReport turns a request into a date window with GetReportDates, filters that list,
 * and groups it by cashier. It then joins the header, one section per cashier from
 * BuildCashierSection, and a grand total. Because the list is built once, repeated requests on one
 * instance read the same data.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using PrepaidMini.Database;
using PrepaidMini.Extensions;
using PrepaidMini.ModelServer;

namespace PrepaidMini.Model.Demo
{
    public class DemoReport
    {
        /// <summary>
        /// Also used as the exclusive upper bound for random prices, so each price is a whole
        /// amount from 0 to 49.
        /// </summary>
        private const int MaxReportItems = 50;//Static demo report

        private readonly List<DemoReportProduct> Report = new List<DemoReportProduct>();

        public DemoReport(PrepaidDatabase database)
        {
            var rnd = new Random(DateTime.Now.Millisecond);
            // An empty product table makes the product index throw.
            var products = database.GetAllProducts().ToList();

            //Build some static demo data
            for (var i = 0; i < MaxReportItems; i++)
            {
                // Each fake sale takes a random product name, a date 0 to 29 days back at the
                // current time of day, and cashier 0, 1 or 2.
                this.Report.Add(new DemoReportProduct
                {
                    Name = products[rnd.Next(products.Count)].Name,
                    Price = rnd.Next(MaxReportItems),
                    Date = DateTime.Now.AddDays(-rnd.Next(30)),
                    Cashier = rnd.Next(3)
                });
            }
        }

        private string GetReportHeader()
        {
            return $@"
*****************
** DEMO REPORT **
*****************
{App.Initializer.Merchant.MerchantId}
DEMO MERCHANT INC
MAIN STREET USA
Printed:{DateTime.Now:g} 
--------------------";
        }

        /// <summary>
        /// Lists the group's entries in the order it receives them, which is date order because
        /// GenerateDemoReport sorts before grouping. Each entry ends with '^'.
        /// </summary>
        private string BuildCashierSection(IGrouping<int, DemoReportProduct> cashierSales)
        {
            var result = new StringBuilder();

            result.Append($"^Cashier: {cashierSales.Key}^");
            foreach (var product in cashierSales)
            {
                result.Append($"{product.Date:g}^");
                result.Append($"{product.Name} {product.Price:C2}^");
                result.Append("--------------------^");
            }

            return result.ToString();
        }

        /// <summary>
        /// Builds a window with an inclusive start and an exclusive end. Week starts on the most
        /// recent Sunday and Month on the 1st, and both end after today. Day and Range take both
        /// ends from the request strings, and DateTime.Parse throws if either one cannot be parsed.
        /// Any other type leaves both ends at now, so only today's sales are counted.
        /// </summary>
        private Tuple<DateTime, DateTime> GetReportDates(ReportRequest reportRequest)
        {
            var fromDate = DateTime.Now;
            var toDate = DateTime.Now;
            switch ((ReportType) reportRequest.DateType)
            {
                case ReportType.Week:
                    fromDate = DateTime.Now.StartOfWeek(DayOfWeek.Sunday);
                    break;
                case ReportType.Month:
                    fromDate = new DateTime(fromDate.Year, fromDate.Month, 1);
                    break;
                case ReportType.Range:
                case ReportType.Day:
                    fromDate = DateTime.Parse(reportRequest.StartDate);
                    toDate = DateTime.Parse(reportRequest.EndDate);
                    break;
            }

            // Moving the end one day forward and truncating it makes the whole end day count: an
            // end of day D at any time becomes midnight of D+1, and the filter keeps dates
            // strictly before it.
            return new Tuple<DateTime, DateTime>(fromDate.Date, toDate.AddDays(1.00).Date);
        }

        public string GenerateDemoReport(ReportRequest reportRequest)
        {
            var total = 0m;

            var result = new StringBuilder();

            var dates = this.GetReportDates(reportRequest);

            // GroupBy keeps the order from the sort, so cashiers appear in ascending order and
            // each group's sales stay in date order.
            var report = this.Report.Where(x => x.Date >= dates.Item1 && x.Date < dates.Item2)
                .OrderBy(x => x.Cashier).ThenBy(x => x.Date).GroupBy(x => x.Cashier);

            foreach (var cashierSales in report)
            {
                var subTotal = cashierSales.Sum(x => x.Price);

                result.Append(this.BuildCashierSection(cashierSales));
                result.Append($"SubTotal: {subTotal:C2}^");
                result.Append("--------------------");

                total += subTotal;
            }
            // If no sale falls in the window, the result is just the header and a zero total,
            // formatted in the current culture's currency.
            return $"{this.GetReportHeader()}^{result}^Total:    {total:C2}";
        }
    }
}
