namespace Tordalor.Services
{
    /// <summary>
    /// Marker type of everything LocatorService can register.
    /// </summary>
    public interface Service
    {
    }
}
