/*
 * Kinds of notification event; only Information, value 0, is defined.
 */
namespace PelvatraOmegaCore.Notification
{
    public enum NotificationEventType
    {
        Information = 0
    }
}
