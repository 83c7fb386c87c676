using System.Collections.Generic;

namespace Branding.ViewModels
{
    public partial class StoreLocatorViewModel
    {
        /// <summary>Every store loaded, whatever the search shows of them.</summary>
        private readonly List<StoreWithUserInformation> storeList;
    }
}
