namespace Dordatro.Mobile.Services.AppCenter
{
    /// <summary>
    /// The app's start-up hook for usage and crash reporting. The reporting service itself is
    /// started with the app's key once its configuration is read.
    /// </summary>
    public static class AppCenter
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize()
        {
            IsInitialized = true;
        }
    }
}
