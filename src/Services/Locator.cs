/*
 * Takes one device location reading at medium accuracy, waiting at most ten seconds. It copies the
 * latitude, longitude and speed into a new MotoristaLocation stamped with the local time. The
 * driver and order ids are left at zero for the caller to set.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using TraceCargasX.Models;

namespace TraceCargasX.Services
{
    public class Locator
    {
        public async Task<MotoristaLocation> GetLocAsync()
        {
            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Medium,System.TimeSpan.FromSeconds(10));
                var location = await Geolocation.GetLocationAsync(request);
                if (location != null)
                {
                    System.Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
                    var mloc = new MotoristaLocation();
                    mloc.Latitude = location.Latitude;
                    mloc.Longitude = location.Longitude;
                    // Speed is nullable here because the platform reading may not report one.
                    mloc.Speed = location.Speed;
                    // The timestamp is the local time when the copy is made, not the reading's own
                    // time.
                    mloc.TimeStamp = System.DateTime.Now;
                    return mloc;
                }
            }
            catch (FeatureNotSupportedException)
            {
                // Handle not supported on device exception
            }
            catch (FeatureNotEnabledException)
            {
                // Handle not enabled on device exception
            }
            catch (PermissionException)
            {
                // Handle permission exception
            }
            catch (System.Exception)
            {
                // Unable to get location
            }
            // A null reading or any exception yields an empty MotoristaLocation with zero
            // coordinates, so callers always get an object and never null.
            return new MotoristaLocation();
        }
    }
}
