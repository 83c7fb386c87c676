/*
 * Runs a page's load sequence with a hook that fires only until a marker file named after the page
 * records it. OnLoad awaits OnBeforeLoad, then the first-run check, then OnAfterLoad, in that
 * order. Subclasses override these virtual hooks, which do nothing by default.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using Xamarin.Forms;

namespace Branding.ViewModels
{
    public abstract class FirstRunSupportViewModel : ViewModelBase, ILoadableViewModel
    {
        // Fields

        private string pageName;

        // Constructors

        protected FirstRunSupportViewModel(string pageName)
        {
            if (string.IsNullOrEmpty(pageName)) throw new ArgumentNullException(nameof(pageName));
            this.pageName = pageName;
        }

        // Methods

        public async Task OnLoad()
        {
            await OnBeforeLoad();
            await ExecuteFirstRunActionIfNeeded();
            await OnAfterLoad();
        }

        protected virtual Task OnBeforeLoad()
        {
            return Task.FromResult<object>(null);
        }

        protected virtual Task OnAfterLoad()
        {
            return Task.FromResult<object>(null);
        }

        protected virtual Task OnFirstRun()
        {
            return Task.FromResult<object>(null);
        }

        private async Task ExecuteFirstRunActionIfNeeded()
        {
            var fileManager = DependencyService.Get<IFileManager>();
            string first = await fileManager.ReadAllText(pageName + ".txt");
            // Null or empty text, or "0", counts as not yet run; the "1" marker is written only
            // after OnFirstRun completes, so if it throws, the hook runs again on the next load.
            if (string.IsNullOrEmpty(first) || "0".Equals(first, StringComparison.OrdinalIgnoreCase))
            {
                await OnFirstRun();
                await fileManager.WriteString(pageName + ".txt", "1");
            }
        }
    }
}
