/*
 * Declares FsoMethod, whose only member is File. FileSystemObject.Delete takes it.
 */
namespace EvreTix.Common
{
    public enum FsoMethod
    {
        File
    }
}
