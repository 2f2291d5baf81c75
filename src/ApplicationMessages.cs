/*
 * Names the messages that callbacks are registered for and sent with.
 */
namespace FenmeTor
{
    public enum ApplicationMessages
    {
        ApplicationClosing,
        Connected
    }
}
