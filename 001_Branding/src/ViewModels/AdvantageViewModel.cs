/*
 * View model exposing one loyalty Rule, set once by its constructor; the parameterless constructor
 * leaves it null.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Dordatro.Mobile.Loyalty;

namespace Branding.ViewModels
{
    public class AdvantageViewModel : ViewModelBase
    {
        public AdvantageViewModel()
        {
        }

        public AdvantageViewModel(Rule rule)
        {
            Rule = rule;
        }

        // Properties

        public Rule Rule { get; private set; }
    }
}
