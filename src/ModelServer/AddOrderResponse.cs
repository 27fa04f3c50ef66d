namespace PrepaidMini.ModelServer
{
    public class AddOrderResponse : CommandResponse
    {
    }
}
