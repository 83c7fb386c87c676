// Stand-ins for Plugin.Connectivity, Plugin.Geolocator, Plugin.Media and Plugin.Permissions:
// connectivity is up, the position is a setting, photos come from a folder the device is given,
// and every permission is granted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;

namespace Plugin.Connectivity
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }

    public class DeviceConnectivity : IConnectivity
    {
        public bool IsConnected { get; set; } = true;
    }

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; set; } = new DeviceConnectivity();
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    /// <summary>The device's position: DEVICE_POSITION ("latitude,longitude"), else the centre of Lyon.</summary>
    public class DeviceGeolocator : IGeolocator
    {
        public bool IsGeolocationEnabled => true;

        public Position Position { get; set; } = Parse(Environment.GetEnvironmentVariable("DEVICE_POSITION") ?? "45.7640,4.8357");

        /// <summary>
        /// Timeout and token are ignored; the plugin can time out or be cancelled.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false) =>
            Task.FromResult(new Position { Latitude = Position.Latitude, Longitude = Position.Longitude });

        private static Position Parse(string text)
        {
            var parts = text.Split(',').Select(p => double.Parse(p, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            return new Position { Latitude = parts[0], Longitude = parts[1] };
        }
    }

    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; set; } = new DeviceGeolocator();
    }
}

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice { Rear, Front }

    public class StoreCameraMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public bool SaveToAlbum { get; set; }
    }

    public class PickMediaOptions
    {
    }

    public class MediaFile : IDisposable
    {
        private readonly byte[] bytes;

        public MediaFile(string path, byte[] bytes)
        {
            Path = path;
            this.bytes = bytes;
        }

        public string Path { get; }

        public Stream GetStream() => new MemoryStream(bytes, false);

        public void Dispose()
        {
        }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    /// <summary>
    /// The camera and the library are one folder of pictures (DEVICE_PHOTOS): each pick or shot
    /// takes the next picture in name order, round the folder; with no picture it is cancelled.
    /// </summary>
    public class DeviceMedia : IMedia
    {
        private int next;

        public string PhotoFolder { get; set; } = Environment.GetEnvironmentVariable("DEVICE_PHOTOS");

        /// <summary>When set, the next pick or shot is cancelled by the user.</summary>
        public bool CancelNext { get; set; }

        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(NextPhoto());

        /// <summary>
        /// Options are ignored, with no resizing, compression or saving to the album as the plugin
        /// does.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(NextPhoto());

        public MediaFile NextPhoto()
        {
            var photos = PhotoFolder != null && Directory.Exists(PhotoFolder) ? Directory.GetFiles(PhotoFolder).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
            if (CancelNext || photos.Length == 0)
            {
                CancelNext = false;
                return null;
            }
            var path = photos[next++ % photos.Length];
            return new MediaFile(path, File.ReadAllBytes(path));
        }
    }

    public static class CrossMedia
    {
        public static IMedia Current { get; set; } = new DeviceMedia();
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Calendar, Camera, Contacts, Location, Microphone, Phone, Photos, Storage }

    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }

    public interface IPermissions
    {
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public class DevicePermissions : IPermissions
    {
        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
            Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => PermissionStatus.Granted));
    }

    public static class CrossPermissions
    {
        public static IPermissions Current { get; set; } = new DevicePermissions();
    }
}
