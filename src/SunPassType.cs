/*
 * Names two SunPass operation kinds: replenishment, coded 0, and document payment, coded 1.
 */
namespace PrepaidMini
{
    public enum SunPassType
    {
        Replenishment = 0,
        PayDocument = 1,
    }
}
