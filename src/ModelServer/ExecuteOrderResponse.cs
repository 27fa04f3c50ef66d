namespace PrepaidMini.ModelServer
{
    public class ExecuteOrderResponse : CommandResponse
    {
    }
}
