/*
 * Declares four enumerations naming lock states, lock operation outcomes, component kinds and user
 * kinds, with no behavior attached.
 */
namespace RalriTor.Helper
{
    /// <summary>
    /// No member has an explicit value, so each is numbered from zero in declaration order, and
    /// reordering members changes their integer values.
    /// </summary>
    public enum LockStatus
    {
        LOCK_STATUS_FREE,
        LOCK_STATUS_HELD,
        LOCK_STATUS_STOLEN
    }

    public enum LockOperationStatus
    {
        GOT_LOCK,
        STOLE_LOCK,
        LOCK_NOT_AVAILABLE,
        LOCK_TIMEOUT,
        LOCK_OBJECT_NOT_EXIST,
        LOCK_OBJECT_DBERR
    }

    public enum LockComponentType
    {
        LOCK_COMPONENT_GUI,
        LOCK_COMPONENT_SERVICE,
    }

    public enum LockUserType
    {
        LOCK_USER_NORMAL,
        LOCK_USER_ADMIN,
    }
}
