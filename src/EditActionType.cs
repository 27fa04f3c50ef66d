/*
 * Lists three kinds of edit action: adding, removing and clearing.
 */
namespace PrepaidMini
{
    internal enum EditActionType
    {
        Add,
        Remove,
        Clear
    }
}
