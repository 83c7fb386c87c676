/*
 * Holds two namespaces: MobilePlatform lists device platforms, and MobileApp carries contact
 * identifiers in a list started empty, not null.
 */
using System.Collections.Generic;

namespace Dordatro.Mobile.Mobile
{
    public enum MobilePlatform
    {
        IOS,
        Android,
        Windows
    }
}

namespace Dordatro.Mobile.CustomerMaster
{
    public class MobileApp
    {
        public MobileApp()
        {
            MobileContactIds = new List<string>();
        }

        public IList<string> MobileContactIds { get; set; }
    }
}
