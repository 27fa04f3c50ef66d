using System.Windows.Input;

namespace PrepaidMini.Extensions
{
    public static class KeyExtensions
    {
        /// <summary>
        /// The character a key types, upper-case for letters, or null for keys that type none.
        /// Back and Delete give their control characters.
        /// </summary>
        public static char? ToChar(this Key key)
        {
            if (key >= Key.A && key <= Key.Z)
                return (char)('A' + (key - Key.A));
            if (key >= Key.D0 && key <= Key.D9)
                return (char)('0' + (key - Key.D0));
            if (key >= Key.NumPad0 && key <= Key.NumPad9)
                return (char)('0' + (key - Key.NumPad0));

            switch (key)
            {
                case Key.Space: return ' ';
                case Key.OemPeriod:
                case Key.Decimal: return '.';
                case Key.OemComma: return ',';
                case Key.OemMinus:
                case Key.Subtract: return '-';
                case Key.OemPlus:
                case Key.Add: return '+';
                case Key.Multiply: return '*';
                case Key.Divide: return '/';
                case Key.Back: return '\b';
                case Key.Delete: return '\u007f';
                default: return null;
            }
        }
    }
}
