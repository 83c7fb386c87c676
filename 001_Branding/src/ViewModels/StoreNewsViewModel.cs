/*
 * Holds a fixed list of four news and shop page addresses and the currently chosen Url, which
 * raises change notification when it is set.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;

namespace Branding.ViewModels
{
    public class StoreNewsViewModel : ViewModelBase
    {
        private string url;

        public StoreNewsViewModel()
        {
            // The list is filled once in the constructor and nothing in this class changes it
            // afterwards.
            Urls = new ObservableCollection<string>();
            Urls.Add("https://www.vendor.example");
            Urls.Add("https://mall-centre.site.example/actualites");
            Urls.Add("http://mall-centre.site.example/boutiques");
            Urls.Add("http://mall-centre.site.example/votre-hypermarche/la-carte");
        }

        public ObservableCollection<string> Urls { get; private set; }

        public string Url { get { return url; } set { Set(ref url, value); } }
    }
}
