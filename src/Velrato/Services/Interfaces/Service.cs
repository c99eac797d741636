namespace Velrato.Services.Interfaces
{
    /// <summary>
    /// Base class of the services; it holds no members yet.
    /// </summary>
    public class Service
    {
    }
}
