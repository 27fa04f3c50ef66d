using System;

namespace PrepaidMini.ModelServer
{
    public class CommandResponse
    {
        public int Status { get; set; }
        public string ErrorMessage { get; set; }
        public string Ticket { get; set; }
        public DateTime? UpdateNeeded { get; set; }
    }
}
