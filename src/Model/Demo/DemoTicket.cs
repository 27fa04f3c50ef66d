/*
 * Builds sample receipt text for each kind of prepaid sale. DemoTicketBase supplies the header,
 * order details, footer and access-number sections. Each subclass implements IDemoTicket.GetTicket
 * by joining those sections with '^' around its own lines, taken from the order request and from
 * App.Initializer.CurrentProduct. The header reads App.Initializer.Merchant and the details read
 * CurrentProduct, so both must be set before GetTicket is called. The pin number, control number,
 * expiry line and phone numbers on the tickets are fixed sample text, not real order data.
 */
using System;
using PrepaidMini.Interfaces;
using PrepaidMini.ModelServer;

namespace PrepaidMini.Model.Demo
{
    /// <summary>
    /// Sections are virtual, so a receipt type can replace one section and keep the others.
    /// </summary>
    public class DemoTicketBase
    {
        protected virtual string GetTicketHeader()
        {
            // The verbatim string starts with a line break, so the header text begins on a new
            // line.
            return
                $@"
DEMO MERCHANT INC
MAIN STREET USA
MID:{App.Initializer.Merchant.MerchantId}
(555)-555-5555";
        }

        protected virtual string GetTicketDetails(AddOrderRequest orderRequest)
        {
            // Total is computed here as Amount + Tax + Fee from the request rather than read from
            // a stored total. For example, 10.00 + 0.70 + 0.50 prints 11.20.
            return
                $@"
--------------------------
Product : {App.Initializer.CurrentProduct.Name}
Amount  : {orderRequest.Amount:C2}
Tax     : {orderRequest.Tax:C2} 
Fee     : {orderRequest.Fee:C2}
Total   : {(orderRequest.Amount + orderRequest.Tax + orderRequest.Fee):C2}
Date    : {DateTime.Now:g}
--------------------------";
        }

        protected virtual string GetTicketFooter()
        {
            // The footer carries its own '^' separators between its lines.
            return
                @"--------------------------^*IMPORTANT: DO NOT GIVE^PINs OVER THE PHONE*";
        }

        protected virtual string GetTicketPhones()
        {
            return
                @"
MIAMI :(555)-5550101
MIAMI :(555)-5550102
FT LAUDERD:(555)-5550103
PALM BEACH:(555)-5550104
BOCA RATON:(555)-5550105
BELLE GLAD:(555)-5550106
CLEARWATER:(555)-5550107";
        }
    }

    /// <summary>
    /// Bill payment receipt: the request's AccountNumber is printed as the account.
    /// </summary>
    public class PrepaidBillPayment : DemoTicketBase, IDemoTicket
    {
        private readonly AddOrderRequest orderRequest;

        public PrepaidBillPayment(AddOrderRequest orderRequest)
        {
            this.orderRequest = orderRequest;
        }

        public string GetTicket()
        {
            return $"{this.GetTicketHeader()}" +
                   $"^{this.GetTicketDetails(this.orderRequest)}" +
                   $"^Account:{this.orderRequest.AccountNumber}" +
                   $"^{this.GetTicketFooter()}";
        }
    }

    /// <summary>
    /// Internal, unlike the other receipt types, so it can only be created inside this assembly.
    /// </summary>
    internal class PrepaidDomesticTopUp : DemoTicketBase, IDemoTicket
    {
        private readonly AddOrderRequest orderRequest;

        public PrepaidDomesticTopUp(AddOrderRequest orderRequest)
        {
            this.orderRequest = orderRequest;
        }

        public string GetTicket()
        {
            // The phone number comes from the current product, not from the request.
            return $"{this.GetTicketHeader()}^{this.GetTicketDetails(this.orderRequest)}^" +
                                 "Pin Number: 1234567890" +
                                 $"^Phone Number:{App.Initializer.CurrentProduct.PhoneNumber}" +
                                $"^{this.GetTicketFooter()}";
        }
    }

    /// <summary>
    /// Like the domestic receipt but without a pin line.
    /// </summary>
    public class PrepaidInternationalTopUp : DemoTicketBase, IDemoTicket
    {
        private readonly AddOrderRequest orderRequest;

        public PrepaidInternationalTopUp(AddOrderRequest orderRequest)
        {
            this.orderRequest = orderRequest;
        }

        public string GetTicket()
        {
            return $"{this.GetTicketHeader()}^{this.GetTicketDetails(this.orderRequest)}^" +
                   $"Phone Number:{App.Initializer.CurrentProduct.PhoneNumber}" +
                   $"^{this.GetTicketFooter()}";
        }
    }

    /// <summary>
    /// Pin receipt: the sections sit inside one verbatim string, so its literal line breaks and
    /// blank lines are printed as written.
    /// </summary>
    public class PrepaidPin : DemoTicketBase, IDemoTicket
    {
        private readonly AddOrderRequest orderRequest;

        public PrepaidPin(AddOrderRequest orderRequest)
        {
            this.orderRequest = orderRequest;
        }

        public string GetTicket()
        {
            return
                $@"{
                        this.GetTicketHeader()
                    }^{
                        this.GetTicketDetails(this.orderRequest)
                    }^

1- Dial / Marque

{
                        this.GetTicketPhones()
                    }

2- Enter PIN:
111111-222222-333333

DOMESTIC CALLS DIAL:
1 + Area Code + Phone #
INTERNATIONAL CALLS DIAL:
011 + Country Code +
Area Code + Phone #

Control Number: 218032/123456789
Cust.Serv. : 15555550100
Expires on: {DateTime.Now.AddYears(1):g}
{
                        this.GetTicketFooter()
                    }";
        }
    }

    /// <summary>
    /// Sample pinless receipt: the registered phone and the access numbers to dial from it.
    /// </summary>
    public class PrepaidPinless : DemoTicketBase, IDemoTicket
    {
        private readonly AddOrderRequest orderRequest;

        public PrepaidPinless(AddOrderRequest orderRequest)
        {
            this.orderRequest = orderRequest;
        }

        public string GetTicket()
        {
            return $"{this.GetTicketHeader()}^{this.GetTicketDetails(this.orderRequest)}^" +
                   $"Registered Phone:{App.Initializer.CurrentProduct.PhoneNumber}" +
                   $"^Dial / Marque:{this.GetTicketPhones()}" +
                   $"^{this.GetTicketFooter()}";
        }
    }

    /// <summary>
    /// SunPass receipt: the request's AccountNumber is printed as the transponder.
    /// </summary>
    public class PrepaidSunPass : DemoTicketBase, IDemoTicket
    {
        private readonly AddOrderRequest orderRequest;

        public PrepaidSunPass(AddOrderRequest orderRequest)
        {
            this.orderRequest = orderRequest;
        }

        public string GetTicket()
        {
            return $"{this.GetTicketHeader()}^{this.GetTicketDetails(this.orderRequest)}^" +
                   $"Transponder:{this.orderRequest.AccountNumber}" +
                   $"^{this.GetTicketFooter()}";
        }
    }

    /// <summary>
    /// Reuses AccountNumber as the document number and adds the plate and payment keyword from the
    /// request.
    /// </summary>
    public class PrepaidSunPassDocument : DemoTicketBase, IDemoTicket
    {
        private readonly AddOrderRequest orderRequest;

        public PrepaidSunPassDocument(AddOrderRequest orderRequest)
        {
            this.orderRequest = orderRequest;
        }

        public string GetTicket()
        {
            return $"{this.GetTicketHeader()}^{this.GetTicketDetails(this.orderRequest)}^" +
                   $"Document:{this.orderRequest.AccountNumber}" +
                   $"^License Plate:{this.orderRequest.LicensePlate}" +
                   $"^Payment:{this.orderRequest.PaymentKeyWord}" +
                   $"^{this.GetTicketFooter()}";
        }
    }
}
