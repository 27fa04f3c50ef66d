/*
 * Lists keyboard layouts, from none through numeric and alphabetic to full.
 */
namespace PrepaidMini
{
    public enum KeyboardType
    {
        None,
        NumericKeyboard,
        AlphaKeyboard,
        FullKeyboard
    }
}
