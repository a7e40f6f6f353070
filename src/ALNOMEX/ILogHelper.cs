namespace ALNOMEX
{
    /// <summary>
    /// Marks a class that logs through LogHelperExtenstion; its type name becomes the log group.
    /// </summary>
    public interface ILogHelper
    {
    }
}
