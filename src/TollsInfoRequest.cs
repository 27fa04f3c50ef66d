/*
 * Queries a toll service for unpaid documents and for transponder balances, and stores the replies
 * in two properties. Both methods POST the request as JSON with a "text/json" content type. A
 * failure stores a response with Status -1 and the exception message. In demo mode the document
 * query returns a bare Status 200 response and the balance query does nothing at all.
 */
using PrepaidMini.Model.Server.Tolls;
using PrepaidMini.ModelServer;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows;

namespace PrepaidMini
{
    /// <summary>
    /// Provides the methods available on SunPass Module to retrieve data about.
    /// </summary>
    public class TollsInfoRequest
    {
        public SunPassDocsInfoResponse DocInfoResponse { get; set; }
        public SunPassTransInfoResponse TransInfoResponse { get; set; }

        /// <summary>
        /// Takes the non-authenticable request for documents to pay, and simply ignores repeated documents retrieved.
        /// </summary>
        /// <param name="request">request object that contains key info</param>
        /// <returns>awaitable with no return value</returns>
        public async Task GetDocumentsToPay(SunPassDocsInfoRequest request)
        {
            //stop all actions in demo mode
            if (App.Initializer.IsInDemoMode)
            {
                DocInfoResponse = new SunPassDocsInfoResponse { Status = 200 };
                return;
            }

            using (var client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "text/json");

                    //get data from server
                    client.UploadStringCompleted += (sender, e) =>
                    {
                        if (e.Error == null)
                        {
                            DocInfoResponse = JsonConvert.DeserializeObject<SunPassDocsInfoResponse>(e.Result);
                            var docs = DocInfoResponse.Data?.unpaidDocumentListField;
                            // This applies only when exactly one unpaid document exists and its id
                            // equals the requested document's id. With two or more documents, the
                            // list is kept as is, even if one of them is the requested one.
                            if (docs?.Count == 1 && docs[0].documentIdField == DocInfoResponse.Data.requestedDocumentField?.documentIdField)
                                docs.Clear();
                        }
                    };
                    await client.UploadStringTaskAsync(new Uri(NetworkConstant.Resolve(NetworkConstant.SunPassDocumentInfoAddress)), "POST",
                        JsonConvert.SerializeObject(request) );
                }
                catch (Exception ex)
                {
                    DocInfoResponse = new SunPassDocsInfoResponse { Status = -1, ErrorMessage = ex.Message };
                }
            }
        }

        /// <summary>
        /// Takes the transponder number and license that to authenticate automatically.
        /// </summary>
        /// <param name="request">request object that contains key info</param>
        /// <returns>awaitable with no return value</returns>
        public async Task GetTransponderBalance(SunPassTransInfoRequest request)
        {
            //stop all actions in demo mode
            if (App.Initializer.IsInDemoMode)
            {
                return;
            }

            using (var client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "text/json");

                    //get data from server
                    client.UploadStringCompleted += (sender, e) =>
                    {
                        if (e.Error == null)
                        {
                            TransInfoResponse = JsonConvert.DeserializeObject<SunPassTransInfoResponse>(e.Result);
                        }
                    };
                    await client.UploadStringTaskAsync(new Uri(NetworkConstant.Resolve(NetworkConstant.SunpassTransponderInfoAddress)), "POST",
                        JsonConvert.SerializeObject(request));
                }
                catch (Exception ex)
                {
                    TransInfoResponse = new SunPassTransInfoResponse { Status = -1, ErrorMessage = ex.Message };
                }
            }
        }
    }
}
