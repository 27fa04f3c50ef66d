namespace PrepaidMini.ModelServer
{
    public class PasswordResponse
    {
        public int Status { get; set; }
    }
}
