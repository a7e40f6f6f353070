namespace ALNOMEX
{
    /// <summary>
    /// The commands sent to the backend in one request; it goes out as a JSON array of the command
    /// objects, in the order added.
    /// </summary>
    public class CommandsPack : JsonArray
    {
    }
}
