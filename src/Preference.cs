/*
 * Collects the preference key names used elsewhere to store and read settings, plus two plain
 * values. All members are static fields, not constants, so any code can reassign them at run time.
 */
namespace PrepaidMini
{
    /// <summary>
    /// Provides the preference keys.
    /// </summary>
    public static class Preference
    {
        public static string IsRegistered               = "IsRegistered";
        public static string SalesReport                = "SalesReport";
        public static string DemoMode                   = "DemoMode";
        public static string DemoModeWithInternet       = "DemoModeWithInternet";
        public static string ShowDisabledCategories     = "ShowDisabledCategories";
        public static string ShowDemoConfigButton       = "ShowDemoConfigButton";
        public static string ReleaseOrdersByItSelf      = "ReleaseOrdersByItSelf";
        public static string AvoidCloverCreditCardProcessing = "AvoidCloverCreditCardProcessing";
        public static string RegistrationController     = "RegistrationController";
        public static string UpdateDateTime             = "UpdateDateTime";
        public static string IsAddedAsLead              = "IsAddedAsLead";
        public static string ProductsCodeOnImages       = "ProductsCodeOnImages";
        public static string ApplySalesTax              = "ApplySalesTax";
        /// <summary>
        /// Unlike the entries above, this is a flag value rather than a key name.
        /// </summary>
        public static bool   ShowPromotions             = true;

        /// <summary>
        /// This is a code value and not a key name, despite sitting among the keys.
        /// </summary>
        public static string PromotionCode              = "PROMOTIONS";

        public static string InstalledAppVersion        = "InstalledAppVersion";
        public static string SelectedPrinterDevice      = "SelectedPrinterDevice";
    }
}
