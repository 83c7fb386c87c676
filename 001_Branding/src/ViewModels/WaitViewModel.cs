using System;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;

namespace Branding.ViewModels
{
    /// <summary>
    /// Polls the person until a loyalty account exists, then asks for the menu to be refreshed and
    /// shown.
    /// </summary>
    public class WaitViewModel : ViewModelBase, ILoadableViewModel
    {
        private Timer timer;

        public WaitViewModel()
        {
        }

        public Task OnLoad()
        {
            // First check after 2 seconds; the 1-second period is replaced once the first callback
            // stops the timer. A timer from an earlier load is stopped first.
            timer?.Dispose();
            timer = new Timer(TimerCallback, null, 2000, 1000);

            return Task.FromResult<object>(null);
        }

        private void TimerCallback(object state)
        {
            // Blocks the timer thread until the async check finishes.
            TimeCallbackAsync(state).Wait();
        }

        private async Task TimeCallbackAsync(object state)
        {
            // Stops the timer so a slow refresh cannot overlap the next tick.
            timer.Change(-1, -1);

            if (App.Instance.PersonManager != null)
            {
                try
                {
                    await App.Instance.PersonManager.RefreshPerson();
                }
                catch (Exception)
                {
                }

                if (App.Instance.PersonManager.Person != null && App.Instance.PersonManager.Person.Loyalty != null)
                {
                    MessengerInstance.Send(new Messages.RefreshMenuMessage());

                    MessengerInstance.Send(new Messages.ShowMenuMessage());

                    // The account exists: polling ends here.
                    timer.Dispose();
                    return;
                }

                // Polling restarts every 2 seconds until the account exists. When PersonManager is
                // null it is not restarted.
                timer.Change(2000, 2000);
            }
        }
    }
}
