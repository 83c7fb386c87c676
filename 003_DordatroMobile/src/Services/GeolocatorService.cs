/*
 * Requests the location permission through the Permissions plugin; any status but Granted, such as
 * Denied or Unknown, makes the returned task fail with UnauthorizedAccessException.
 */
using System;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace Dordatro.Mobile.Services.Geolocator
{
    public static class GeolocatorService
    {
        /// <summary>Asks for the location permission; throws when it is not granted.</summary>
        public static async Task CheckAndRequestForLocationPermission()
        {
            // ConfigureAwait(false) lets the check and the throw run off the caller's context.
            var statuses = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location).ConfigureAwait(false);
            if (statuses[Permission.Location] != PermissionStatus.Granted)
            {
                throw new UnauthorizedAccessException("The location permission was not granted.");
            }
        }
    }
}
