/*
 * Possible per-table copy outcomes, kept in TableObject.CopyStatus.
 */
namespace zalrovia.SqlCopy.Objects
{
    public enum CopyStatusEnum
    {
        None,
        Success,
        Error
    }
}
