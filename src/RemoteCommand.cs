/*
 * Sends order, order-execution and report requests to remote endpoints as JSON POSTs. Each
 * instance is built around exactly one request kind, and the matching method throws
 * ArgumentNullException when called on an instance built for another kind. All three methods write
 * their result into the same OrderResponse property. Each success also sets
 * App.Initializer.UpdateDateTime from the reply. Failures become a response with Status -1 and the
 * exception message.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PrepaidMini.ModelServer;

namespace PrepaidMini
{
    public class RemoteCommand
    {
        private readonly AddOrderRequest        addOrderRequest = null;
        private readonly ExecuteOrderRequest    executeOrderRequest = null;
        private readonly ReportRequest          reportRequest = null;

        /// <summary>
        /// Shared by all three methods. It holds an AddOrderResponse, ExecuteOrderResponse or
        /// CommandResponse, depending on which method ran last.
        /// </summary>
        public CommandResponse OrderResponse { get; set; }

        public RemoteCommand(AddOrderRequest orderRequest)
        {
            if (orderRequest == null) throw new ArgumentException();
            addOrderRequest = orderRequest;
            // The order date is stamped with the local time when the command is built, not when it
            // is sent, and it changes the caller's request object.
            addOrderRequest.OrderDate = DateTime.Now.ToString();
        }

        public RemoteCommand(ExecuteOrderRequest orderRequest)
        {
            if (orderRequest == null) throw new ArgumentException();
            executeOrderRequest = orderRequest;
        }

        public RemoteCommand(ReportRequest reportRequest)
        {
            if(reportRequest == null) throw new ArgumentNullException();
            this.reportRequest = reportRequest;
        }


        /// <summary>
        /// Tries to place order remotely for execution.
        /// </summary>
        /// <returns>Awaitable task without a return value</returns>
        public async Task PlaceRemoteOrder()
        {
            if (addOrderRequest == null) throw new ArgumentNullException();
            //stop all actions in demo mode
            if (App.Initializer.IsInDemoMode)
            {
                OrderResponse = new AddOrderResponse { Status = 200 };
                return;
            }

            using (var client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/json");

                    //get data from server
                    client.UploadStringCompleted += (sender, e) => {
                        if (e.Error == null) {
                            OrderResponse = JsonConvert.DeserializeObject<AddOrderResponse>(e.Result);
                            // When the reply has no UpdateNeeded value, DateTime.MaxValue is
                            // stored, which pushes any pending update time to the maximum.
                            App.Initializer.UpdateDateTime = OrderResponse.UpdateNeeded ?? DateTime.MaxValue;
                        }
                    };
                    // If the server rejects the request, the handler is skipped and this await
                    // throws. OrderResponse then gets Status -1 and the exception message from the
                    // catch.
                    await client.UploadStringTaskAsync(new Uri(NetworkConstant.Resolve(NetworkConstant.OrdersAddress)), "POST", 
                        JsonConvert.SerializeObject(addOrderRequest));
                }
                catch (Exception ex) {
                    OrderResponse = new AddOrderResponse { Status = -1, ErrorMessage = ex.Message };
                }
            }
        }

        /// <summary>
        /// Tries to request order execution remotely
        /// </summary>
        /// <returns>Awaitable task without a return value</returns>
        public async Task ExecuteRemoteOrder()
        {
            if (executeOrderRequest == null) throw new ArgumentNullException();
            using (var client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/json");

                    //get data from server
                    client.UploadStringCompleted += (sender, e) =>
                    {
                        if (e.Error == null)
                        {
                            // The reply is deserialized as ExecuteOrderResponse, but it is stored
                            // through the CommandResponse-typed property.
                            OrderResponse = JsonConvert.DeserializeObject<ExecuteOrderResponse>(e.Result);
                            App.Initializer.UpdateDateTime = OrderResponse.UpdateNeeded ?? DateTime.MaxValue;
                        }
                    };
                    await client.UploadStringTaskAsync(new Uri(NetworkConstant.Resolve(NetworkConstant.ExecuteOrdersAddress)), "POST",
                        JsonConvert.SerializeObject(executeOrderRequest));
                }
                catch (Exception ex)
                {
                    // The failure response has the same type as the success reply, so callers can
                    // cast OrderResponse consistently after ExecuteRemoteOrder.
                    OrderResponse = new ExecuteOrderResponse { Status = -1, ErrorMessage = ex.Message };
                }
            }

        }

        /// <summary>
        /// Gets report from remote server
        /// </summary>
        /// <returns>Awaitable task which does not return a value</returns>
        public async Task RequestRemoteReport()
        {
            if (reportRequest == null) throw new ArgumentNullException();
            using (var client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/json");

                    //get data from server
                    client.UploadStringCompleted += (sender, e) =>
                    {
                        if (e.Error == null)
                        {
                            OrderResponse = JsonConvert.DeserializeObject<CommandResponse>(e.Result);
                            // Report replies also update UpdateDateTime, in the same way as the
                            // order methods.
                            App.Initializer.UpdateDateTime = OrderResponse.UpdateNeeded ?? DateTime.MaxValue;
                        }
                    };
                    await client.UploadStringTaskAsync(new Uri(NetworkConstant.Resolve(NetworkConstant.ReportsAddress)), "POST",
                        JsonConvert.SerializeObject(reportRequest));
                }
                catch (Exception ex)
                {
                    OrderResponse = new CommandResponse { Status = -1, ErrorMessage = ex.Message };
                }
            }
        }
    }
}
