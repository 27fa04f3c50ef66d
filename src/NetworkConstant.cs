/*
 * Holds the service endpoint addresses and rewrites them for a configured server. Callers pass one
 * of these constants to Resolve, which returns it unchanged unless the ServerAddress app setting
 * is non-empty.
 */
using System;
using System.Configuration;

namespace PrepaidMini
{
    public static class NetworkConstant
    {
        public const string BaseAddress = "https://prepaidupdate.example";
        public const string ReportsAddress = "https://salesapi.example/api/Sales/GetPaxTerminalSales";
        public const string OrdersAddress = "https://salesapi.example/api/orders/addorder";
        public const string ExecuteOrdersAddress = "https://salesapi.example/api/orders/executeorder";
        public const string BillPaymentAddress = "https://salesapi.example/api/billpayment";
        public const string SunPassDocumentInfoAddress = "https://salesapi.example/api/sunpass/getsunpassdocumentsinfo";
        public const string PasswordVerification = "https://salesapi.example/api/Merchant/ValidateBySerial";
        public const string EmailSender = "https://salesapi.example/api/ReceiptServices/SendEmail";
        public const string SmsSender = "https://messaging.example/sms/SendSMS/send";
        public const string SunpassTransponderInfoAddress = "https://salesapi.example/api/sunpass/getsunpasstransporderinfonoauth";

        /// <summary>
        /// The address as the callers reach it: the ServerAddress app setting, when present,
        /// replaces its scheme, host and port and keeps its path.
        /// </summary>
        public static string Resolve(string address)
        {
            var serverAddress = ConfigurationManager.AppSettings["ServerAddress"];
            // A missing key yields null, which, like an empty value, leaves the address exactly as
            // given.
            if (string.IsNullOrEmpty(serverAddress))
            {
                return address;
            }
            return serverAddress.TrimEnd('/') + address.Substring(new Uri(address).GetLeftPart(UriPartial.Authority).Length);
        }
    }
}
