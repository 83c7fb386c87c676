/*
 * Holds one game bet's label, image and draw date for binding; the values are set once from a
 * GameWrapper and GameSession and raise change notification through Set.
 */
using Branding.Models;
using GalaSoft.MvvmLight;
using Branding.Resources;
using Dordatro.Mobile.Games;

namespace Branding.ViewModels.Games
{
    public class GameBetViewModel : ViewModelBase
    {
        private string imageUri;
        private string label;
        private string drawDate;

        public GameBetViewModel()
        {
        }

        public GameBetViewModel(GameWrapper gameWrapper, GameSession session)
        {
            Label = gameWrapper.Label;
            ImageUri = gameWrapper.ImageUri;
            // The draw date is shifted to the device's local time and written with the "g" short
            // date and time pattern, then placed into the AppResources.DrawDate format string.
            DrawDate = string.Format(AppResources.DrawDate, session.DrawDate.ToLocalTime().ToString("g"));
        }

        public string ImageUri
        {
            get => imageUri; private set => Set(ref imageUri, value);
        }

        public string Label
        {
            get => label; private set => Set(ref label, value);
        }

        public string DrawDate
        {
            get => drawDate; private set => Set(ref drawDate, value);
        }
    }
}
