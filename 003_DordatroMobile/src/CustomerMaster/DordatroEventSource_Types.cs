namespace Dordatro.Mobile.CustomerMaster
{
    public enum DordatroEventSource
    {
        Mobile,
        Facebook,
        Clienteling,
        Store
    }

    public enum DordatroEventTypes
    {
        UpdateProfile,
        StoreCheckin,
        Buy,
        Selfie
    }
}
