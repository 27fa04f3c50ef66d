/*
 * Queries the toll service for documents awaiting payment and for a transponder's balance, storing
 * each parsed reply in its own property. Failures become responses with Status -1 and the
 * exception message.
 */
using Newtonsoft.Json;
using PrepaidMini.Model.Server.Tolls;
using PrepaidMini.ModelServer;
using System;
using System.Net;
using System.Threading.Tasks;

namespace PrepaidMini
{
    public class TollsInfoRequest
    {
        public SunPassDocsInfoResponse DocInfoResponse { get; set; }
        public SunPassTransInfoResponse TransInfoResponse { get; set; }

        public async Task GetDocumentsToPay(SunPassDocsInfoRequest request)
        {
            if (App.Initializer.IsInDemoMode)
            {
                // Demo mode fakes only the document lookup, with status 200 and no data.
                DocInfoResponse = new SunPassDocsInfoResponse { Status = 200 };
                return;
            }

            using (WebClient client = new WebClient())
            {
                try
                {
                    // Unlike the order calls, these requests are labelled text/json.
                    client.Headers.Add(HttpRequestHeader.ContentType, "text/json");
                    client.UploadStringCompleted += (sender, e) =>
                    {
                        if (e.Error == null)
                        {
                            // Data may be null; the null-conditional reads below then leave
                            // nothing to clear.
                            DocInfoResponse = JsonConvert.DeserializeObject<SunPassDocsInfoResponse>(e.Result);

                            //Sometimes SunPass returns the document ID we ask for in the returned
                            //list of unpaid documents, duplicating info
                            var listOfUnpaidDocs = DocInfoResponse.Data?.unpaidDocumentListField;
                            // Clears the list only when it holds exactly one entry equal to the
                            // requested document: a single match leaves an empty list, while two
                            // entries, one of them the requested one, are kept as they are.
                            if (listOfUnpaidDocs?.Count == 1 &&
                                listOfUnpaidDocs[0].documentIdField == DocInfoResponse.Data.requestedDocumentField?.documentIdField)
                            {
                                listOfUnpaidDocs.Clear();
                            }
                        }
                    };
                    await client.UploadStringTaskAsync(
                        new Uri("https://api.example/api/sunpass/getsunpassdocumentsinfo"),
                        "POST", JsonConvert.SerializeObject(request));
                }
                catch (Exception exception)
                {
                    DocInfoResponse = new SunPassDocsInfoResponse { Status = -1, ErrorMessage = exception.Message };
                }
            }
        }

        public async Task GetTransponderBalance(SunPassTransInfoRequest request)
        {
            // In demo mode the transponder lookup returns at once and TransInfoResponse keeps its
            // previous value, which is null on a new instance.
            if (App.Initializer.IsInDemoMode)
                return;

            using (WebClient client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "text/json");
                    client.UploadStringCompleted += (sender, e) =>
                    {
                        if (e.Error == null)
                        {
                            TransInfoResponse = JsonConvert.DeserializeObject<SunPassTransInfoResponse>(e.Result);
                        }
                    };
                    await client.UploadStringTaskAsync(
                        new Uri("https://api.example/api/sunpass/getsunpasstransporderinfonoauth"),
                        "POST", JsonConvert.SerializeObject(request));
                }
                catch (Exception exception)
                {
                    // The handler left TransInfoResponse unset when it saw an error, because the
                    // awaited upload then throws into here.
                    TransInfoResponse = new SunPassTransInfoResponse { Status = -1, ErrorMessage = exception.Message };
                }
            }
        }
    }
}
