namespace PrepaidMini
{
    /// <summary>
    /// Values of Product.FeeType. Any other value is a fixed fee.
    /// </summary>
    public static class FeeType
    {
        public const int Percentage = 1;
    }
}
