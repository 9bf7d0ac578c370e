// Stand-in for Xamarin.Essentials' device calls: preferences kept in a file of the user's local application
// data, the network state and the GPS fix that the device's commands set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Android.Emulation;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static string FileName => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), Device.Current.AppName, "preferences.json");

        static Dictionary<string, string> Load() =>
            File.Exists(FileName) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName)) : new();

        static void Store(string key, string value)
        {
            var values = Load();
            values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            File.WriteAllText(FileName, JsonSerializer.Serialize(values));
        }

        public static string Get(string key, string defaultValue) => Load().TryGetValue(key, out var value) ? value : defaultValue;
        public static int Get(string key, int defaultValue) => Load().TryGetValue(key, out var value) ? int.Parse(value) : defaultValue;
        public static void Set(string key, string value) => Store(key, value);
        public static void Set(string key, int value) => Store(key, value.ToString());
    }

    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; internal set; } = NetworkAccess.Internet;
    }

    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) { }
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
        public double? Altitude { get; }
        public double? Speed { get; }
    }

    public static class Geolocation
    {
        internal static Location Fix;
        /// <summary>
        /// Returns the fix set by the gps command at once and ignores the request's accuracy and
        /// timeout. It gives null until a fix is set.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(Fix);
    }

    public static class Platform
    {
        /// <summary>
        /// Init and the permission callback do nothing here. In Xamarin.Essentials, Init records
        /// the activity and the callback completes pending permission requests.
        /// </summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }

    public class FeatureNotSupportedException : NotSupportedException { }
    public class FeatureNotEnabledException : InvalidOperationException { }
    public class PermissionException : UnauthorizedAccessException { }
}
