/*
 * Holds the view-side models for the app's lists and pages: wrappers around service objects that
 * add what rows display. The ones built on MvvmLight's ObservableObject notify through Set, and
 * only for the properties that can change after a row is shown. The others are filled once.
 * CharityWrapper and DonationModeWrapper copy a charity and its donation modes at construction and
 * compute their labels from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dordatro.Mobile.Donations;
using Dordatro.Mobile.Games;
using Dordatro.Mobile.Loyalty;
using Dordatro.Mobile.Mobile;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;

namespace Branding.Models
{
    /// <summary>An item of a list, with what its row shows beside it.</summary>
    public class ItemWrapper<T>
    {
        public T Item { get; set; }

        public bool IsCreateVoucherButtonVisible { get; set; }

        /// <summary>
        /// Its parameter is typed as the wrapper, so a row can pass itself to the command.
        /// </summary>
        public RelayCommand<ItemWrapper<T>> CreateVoucherCommand { get; set; }

        public Color Color { get; set; }
    }

    public class WelcomeTourStepWrapper : ObservableObject
    {
        private bool isSelected;

        public WelcomeTourStep Item { get; set; }

        /// <summary>
        /// Set raises PropertyChanged only when the value actually differs.
        /// </summary>
        public bool IsSelected { get => isSelected; set => Set(ref isSelected, value); }
    }

    /// <summary>A game: its sessions grouped under one label.</summary>
    public class GameWrapper : ObservableObject
    {
        private bool alreadyPlayed;

        public string Label { get; set; }

        public string ImageUri { get; set; }

        public string MinimumUnitsLabel { get; set; }

        public string NextDrawLabel { get; set; }

        /// <summary>
        /// Only AlreadyPlayed notifies, so the other properties must be set before the game is
        /// bound.
        /// </summary>
        public bool AlreadyPlayed { get => alreadyPlayed; set => Set(ref alreadyPlayed, value); }

        public bool IsNotFreeGame { get; set; }

        public string TosUrl { get; set; }

        public IEnumerable<GameSession> Sessions { get; set; }
    }

    public class GameSessionWrapper : ObservableObject
    {
        private string actionText;
        private bool isEnabled;
        private bool alreadyPlayed;

        public string Label { get; set; }

        public GameSession GameSession { get; set; }

        /// <summary>
        /// ActionText, IsEnabled and AlreadyPlayed notify, while Label and GameSession are expected
        /// to be set once.
        /// </summary>
        public string ActionText { get => actionText; set => Set(ref actionText, value); }

        public bool IsEnabled { get => isEnabled; set => Set(ref isEnabled, value); }

        public bool AlreadyPlayed { get => alreadyPlayed; set => Set(ref alreadyPlayed, value); }
    }

    public class CharityWrapper
    {
        public CharityWrapper(Charity charity)
        {
            Id = charity.Id;
            Name = charity.Name;
            Description = charity.Description;
            ImageUri = charity.ImageUri;
            // Any endowment above zero counts as already given.
            AlreadyDonate = charity.MyTotalEndowment > 0;
            // 0.## drops trailing zeros, so 12.50 shows as 12.5 and 12 as 12; the decimal
            // separator follows the current culture.
            MyTotalEndowmentLabel = $"Vous avez déjà donné {charity.MyTotalEndowment:0.##} € à cette association";
            // A charity without donation modes gets an empty list rather than null.
            DonationModes = (charity.DonationModes ?? Enumerable.Empty<DonationMode>()).Select(m => new DonationModeWrapper(m)).ToList();
            // This is true when no mode is in money. That includes a charity with no modes at all,
            // because All on an empty list is true.
            IsPointDonation = DonationModes.All(m => m.Unit != LoyaltyUnitType.Money);
        }

        public string Id { get; }

        public string Name { get; }

        public string Description { get; }

        public string ImageUri { get; }

        public bool AlreadyDonate { get; }

        public string MyTotalEndowmentLabel { get; }

        public bool IsPointDonation { get; }

        public IEnumerable<DonationModeWrapper> DonationModes { get; }
    }

    public class DonationModeWrapper
    {
        public DonationModeWrapper(DonationMode mode)
        {
            Id = mode.Id;
            Unit = mode.Unit;
            Endowment = mode.Endowment;
            // Money keeps at most two decimals, e.g. 5.5 gives "5.5 €". Points are rounded to a
            // whole number, e.g. 10.6 gives "11 points".
            DonationButtonLabel = mode.Unit == LoyaltyUnitType.Money ? $"{mode.Donation:0.##} €" : $"{mode.Donation:0} points";
        }

        public string Id { get; }

        public LoyaltyUnitType Unit { get; }

        public double Endowment { get; }

        /// <summary>
        /// Starts enabled; whoever owns the list can turn it off.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        public string DonationButtonLabel { get; }
    }

    /// <summary>
    /// Two shortcuts of the home page side by side; the second slot may stay empty. Its slots are
    /// filled after the row is shown, so each change is notified.
    /// </summary>
    public class HomeShortcut : ObservableObject
    {
        private string label1, value1, tag1, label2, value2, tag2;

        public string Label1 { get => label1; set => Set(ref label1, value); }
        public string Value1 { get => value1; set => Set(ref value1, value); }
        public string Tag1 { get => tag1; set => Set(ref tag1, value); }
        public string Label2 { get => label2; set => Set(ref label2, value); }
        public string Value2 { get => value2; set => Set(ref value2, value); }
        public string Tag2 { get => tag2; set => Set(ref tag2, value); }
        public RelayCommand<string> ShortcutCommand { get; set; }
    }

    /// <summary>The feature switches as cached in their file.</summary>
    public class FeatureFlippingSettings
    {
        public DateTime LastUpdate { get; set; }

        public IEnumerable<ParameterValue> FeatureFlippings { get; set; }
    }

    /// <summary>A transaction of the history, with the text its row shows for the amount.</summary>
    public class TransactionWrapper : Transaction
    {
        /// <summary>
        /// Filled by whoever builds the history; the base Transaction carries all the rest.
        /// </summary>
        public string Legend { get; set; }
    }
}
