using System;

namespace RalriTor
{
    /// <summary>
    /// Logs one restore step of a transfer task; old_name is optional and defaults to null, so
    /// callers pass it only when the step has a prior name.
    /// </summary>
    public delegate void OmegaXferLogger(Guid taskUuid, string category, OmegaRestoreOperation operation, string name, string old_name = null);

    public delegate void UpdateProgressMessage(string message);

    /// <summary>
    /// Chooses how a stored object is restored when a transfer brings it back.
    /// </summary>
    public enum OmegaRestoreOption
    {
        /// <summary>
        /// Restore object to its Omega ID.
        /// </summary>
        RESTORE,
        /// <summary>
        /// Overwrite object found with the same Omega ID (used only for struct objects).
        /// </summary>
        OVERWRITE,
        /// <summary>
        /// Create a new object and give it a new Omega ID
        /// </summary>
        RENAME
    }

    /// <summary>
    /// Enumerates the type of restore operation on objects.
    /// </summary>
    public enum OmegaRestoreOperation
    {
        /// <summary>
        /// Marks an object the restore passed over.
        /// </summary>
        SKIPPED,
        DELETE,
        UPDATE,
        INSERT,
        RENAME,
        /// <summary>
        /// Marks a table the restore left as it was.
        /// </summary>
        WHOLE_TABLE_NO_CHANGE,
        ERROR
    }
}
