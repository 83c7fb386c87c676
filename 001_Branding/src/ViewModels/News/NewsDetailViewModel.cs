/*
 * Carries one News item for the detail page; the parameterless constructor leaves NewsDetail null.
 */
namespace Branding.ViewModels.News
{
    public class NewsDetailViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        public Dordatro.Mobile.MallShops.News NewsDetail { get; private set; }

        public NewsDetailViewModel()
        {
        }

        public NewsDetailViewModel(Dordatro.Mobile.MallShops.News news)
        {
            NewsDetail = news;
        }
    }
}
