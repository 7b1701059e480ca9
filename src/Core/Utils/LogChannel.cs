namespace Core.Utils
{
    /// <summary>
    /// What a printed server object is about.
    /// </summary>
    public enum LogChannel
    {
        Products
    }
}
