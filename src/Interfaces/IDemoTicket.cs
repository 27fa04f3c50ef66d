/*
 * Declares one internal contract that returns a ticket as a string.
 */
namespace PrepaidMini.Interfaces
{
    interface IDemoTicket
    {
        string GetTicket();
    }
}
