/*
 * Wraps one server call for an order or a report: the constructor chosen fixes which request is
 * held, and only the matching method can then be used. Each method posts the request as JSON,
 * stores the parsed reply in OrderResponse and copies its UpdateNeeded date into the shared
 * Initializer, where a missing date becomes MaxValue. Network failures never escape; they become a
 * response with Status -1 and the exception message.
 */
using Newtonsoft.Json;
using PrepaidMini.ModelServer;
using System;
using System.Net;
using System.Threading.Tasks;

namespace PrepaidMini
{
    public class RemoteCommand
    {
        readonly AddOrderRequest addOrderRequest;
        readonly ExecuteOrderRequest executeOrderRequest;
        readonly ReportRequest reportRequest;

        /// <summary>
        /// Null until one of the methods completes; its concrete type depends on which method ran.
        /// </summary>
        public CommandResponse OrderResponse { get; set; }

        public RemoteCommand(AddOrderRequest orderRequest)
        {
            if (orderRequest == null)
                throw new ArgumentException();

            executeOrderRequest = null;
            addOrderRequest = orderRequest;
            // Stamps the request with the current local time as a culture-dependent string,
            // overwriting any date the caller set.
            addOrderRequest.OrderDate = DateTime.Now.ToString();
        }

        public RemoteCommand(ExecuteOrderRequest orderRequest)
        {
            if (orderRequest == null)
                throw new ArgumentException();

            addOrderRequest = null;
            executeOrderRequest = orderRequest;
        }

        /// <summary>
        /// Both order requests stay null here, so only RequestRemoteReport works on this instance.
        /// </summary>
        public RemoteCommand(ReportRequest reportRequest)
        {
            if (reportRequest == null)
                throw new ArgumentNullException();

            this.reportRequest = reportRequest;
        }

        public async Task PlaceRemoteOrder()
        {
            // Throws when the instance was built for execute or report.
            if (addOrderRequest == null)
                throw new ArgumentNullException();

            // Demo mode returns a success status of 200 without any network call and without
            // touching UpdateDateTime.
            if (App.Initializer.IsInDemoMode)
            {
                OrderResponse = new AddOrderResponse { Status = 200 };
                return;
            }

            using (WebClient client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    client.UploadStringCompleted += (sender, e) =>
                    {
                        if (e.Error == null)
                        {
                            OrderResponse = JsonConvert.DeserializeObject<AddOrderResponse>(e.Result);
                            // A reply with no UpdateNeeded clears a pending update by storing
                            // MaxValue.
                            App.Initializer.UpdateDateTime = OrderResponse.UpdateNeeded ?? DateTime.MaxValue;
                        }
                    };
                    await client.UploadStringTaskAsync(new Uri("https://api.example/api/orders/addorder"),
                        "POST", JsonConvert.SerializeObject(addOrderRequest));
                }
                catch (Exception exception)
                {
                    // Also reached when the completion handler saw an error, since the awaited
                    // upload then throws; the handler left OrderResponse unset in that case.
                    OrderResponse = new AddOrderResponse {Status = -1, ErrorMessage = exception.Message };
                }
            }
        }

        public async Task ExecuteRemoteOrder()
        {
            // Unlike PlaceRemoteOrder, there is no demo-mode shortcut here, so execution always
            // goes to the server.
            if (executeOrderRequest == null)
                throw new ArgumentNullException();

            using (WebClient client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    client.UploadStringCompleted += (sender, e) =>
                    {
                        if (e.Error == null)
                        {
                            OrderResponse = JsonConvert.DeserializeObject<ExecuteOrderResponse>(e.Result);
                            App.Initializer.UpdateDateTime = OrderResponse.UpdateNeeded ?? DateTime.MaxValue;
                        }
                    };
                    await client.UploadStringTaskAsync(new Uri("https://api.example/api/orders/executeorder"),
                        "POST", JsonConvert.SerializeObject(executeOrderRequest));
                }
                catch (Exception exception)
                {
                    OrderResponse = new ExecuteOrderResponse { Status = -1, ErrorMessage = exception.Message };
                }
            }
        }

        public async Task RequestRemoteReport()
        {
            if (reportRequest == null)
                throw new ArgumentNullException();

            using (WebClient client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    client.UploadStringCompleted += (sender, e) =>
                    {
                        if (e.Error == null)
                        {
                            // Parsed as the base response type, so only its common fields are
                            // filled.
                            OrderResponse = JsonConvert.DeserializeObject<CommandResponse>(e.Result);
                            App.Initializer.UpdateDateTime = OrderResponse.UpdateNeeded ?? DateTime.MaxValue;
                        }
                    };
                    await client.UploadStringTaskAsync(new Uri("https://api.example/api/Sales/GetPaxTerminalSales"),
                        "POST", JsonConvert.SerializeObject(reportRequest));
                }
                catch (Exception exception)
                {
                    OrderResponse = new CommandResponse { Status = -1, ErrorMessage = exception.Message };
                }
            }
        }
    }
}
