using System.Collections.Generic;

namespace PrepaidMini.ModelServer
{
    public class SunPassDocData
    {
        public RequestedDocumentField requestedDocumentField { get; set; }
        public double unpaidDocumentListAmountField { get; set; }
        public List<UnpaidDocumentListField> unpaidDocumentListField { get; set; }
    }
}
