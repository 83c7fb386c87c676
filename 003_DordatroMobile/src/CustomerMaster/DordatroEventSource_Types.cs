/*
 * Event sources and types; the factory stores their member names, so renaming a member changes the
 * event's text.
 */
namespace Dordatro.Mobile.CustomerMaster
{
    public enum DordatroEventSource
    {
        Mobile,
        Facebook,
        Clienteling,
        Store,
        Branding,
        User
    }

    public enum DordatroEventTypes
    {
        UpdateProfile,
        StoreCheckin,
        Buy,
        Selfie,
        SelfieShared
    }
}
