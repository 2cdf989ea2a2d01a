/*
 * Lists car directions as signed values: left negative, right positive.
 */
namespace Crashers {
    public enum CarDirection
    {
        Left    = -1,
        None    =  0,
        Right   =  1
    }
}
