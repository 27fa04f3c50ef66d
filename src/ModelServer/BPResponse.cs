using System.Collections.Generic;

namespace PrepaidMini.ModelServer
{
    public class BPResponse<T>
    {
        public int Status { get; set; }
        public string ErrorMessage { get; set; }
        public List<T> Data { get; set; }
    }
}
