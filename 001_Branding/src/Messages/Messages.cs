using System;

namespace Branding.Messages
{
    /// <summary>Asks BrandingPage to show a page of this type.</summary>
    public class ShowViewMessage
    {
        public ShowViewMessage(Type viewType)
        {
            ViewType = viewType;
        }

        public Type ViewType { get; }
    }

    public class ShowMenuMessage
    {
    }

    public class HideMenuMessage
    {
    }

    public class RefreshMenuMessage
    {
    }

    public class NoNetworkMessage
    {
    }
}
