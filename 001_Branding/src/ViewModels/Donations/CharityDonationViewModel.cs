/*
 * Holds the charity and donation mode that belong together for one donation, set through the
 * two-argument constructor or the settable properties.
 */
using Branding.Models;
using Dordatro.Mobile.Loyalty;

namespace Branding.ViewModels.Donations
{
    public class CharityDonationViewModel
    {
        public CharityDonationViewModel() { }

        public CharityDonationViewModel(CharityWrapper charity, DonationModeWrapper mode)
        {
            Mode = mode;
            Charity = charity;
        }

        public DonationModeWrapper Mode { get; set; }
        public CharityWrapper Charity { get; set; }
    }
}
