/*
 * Exposes the read-only latitude and longitude that a location update carries.
 */
namespace BelviZa.Services
{
	public interface ILocationUpdatedEventArgs
    {
        double Latitude { get; }
        double Longitude { get; }
    }
}
