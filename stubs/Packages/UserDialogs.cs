// Stand-in for Acr.UserDialogs: alerts, confirms and prompts go through Xamarin.Forms' own
// DisplayAlert and DisplayPromptAsync on the main page; the loading overlay and the toasts are
// kept here for the device to show on its screen.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum MaskType { Black, Gradient, Clear, None }

    public enum InputType { Default, Email, Name, Number, Password }

    public interface IProgressDialog : IDisposable
    {
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public Action OnAction { get; set; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public Action<bool> OnAction { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string value)
        {
            Ok = ok;
            Value = value;
        }

        public bool Ok { get; }
        public string Value { get; }
    }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        void ShowSuccess(string message, int timeoutMillis = 2000);
        void ShowError(string message, int timeoutMillis = 2000);
        IDisposable Alert(AlertConfig config);
        IDisposable Alert(string message, string title = null, string okText = null);
        IDisposable Confirm(ConfirmConfig config);
        Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new FormsUserDialogs();
    }

    /// <summary>Dialogs on the Xamarin.Forms main page; the overlay and toasts wait for the screen to read them.</summary>
    public class FormsUserDialogs : IUserDialogs
    {
        private readonly List<string> toasts = new List<string>();

        /// <summary>The loading overlay's title while it shows, else null.</summary>
        public string LoadingTitle { get; private set; }

        /// <summary>The toasts shown since the last call, which clears them.</summary>
        public IList<string> TakeToasts()
        {
            lock (toasts)
            {
                var shown = toasts.ToArray();
                toasts.Clear();
                return shown;
            }
        }

        public void ShowLoading(string title = null, MaskType? maskType = null) => LoadingTitle = title ?? "";

        public void HideLoading() => LoadingTitle = null;

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            if (show)
                ShowLoading(title, maskType);
            return new ProgressDialog(this);
        }

        public void ShowSuccess(string message, int timeoutMillis = 2000) => Toast("✓ " + message);

        /// <summary>The error toast takes the loading overlay's place.</summary>
        public void ShowError(string message, int timeoutMillis = 2000)
        {
            HideLoading();
            Toast("✗ " + message);
        }

        public IDisposable Alert(AlertConfig config)
        {
            OnPage(async page =>
            {
                await page.DisplayAlert(config.Title, config.Message, config.OkText);
                config.OnAction?.Invoke();
            });
            return new ProgressDialog(null);
        }

        public IDisposable Alert(string message, string title = null, string okText = null) =>
            Alert(new AlertConfig { Message = message, Title = title, OkText = okText ?? "Ok" });

        public IDisposable Confirm(ConfirmConfig config)
        {
            OnPage(async page => config.OnAction?.Invoke(await page.DisplayAlert(config.Title, config.Message, config.OkText, config.CancelText)));
            return new ProgressDialog(null);
        }

        public async Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null)
        {
            var answer = new TaskCompletionSource<string>();
            OnPage(async page => answer.SetResult(await page.DisplayPromptAsync(title, message, okText ?? "Ok", cancelText ?? "Cancel", placeholder)));
            var value = await answer.Task;
            return new PromptResult(value != null, value);
        }

        private void Toast(string text)
        {
            lock (toasts)
                toasts.Add(text);
        }

        private static void OnPage(Func<Page, Task> show) =>
            Device.BeginInvokeOnMainThread(async () => await show(Application.Current.MainPage));

        private class ProgressDialog : IProgressDialog
        {
            private readonly FormsUserDialogs owner;

            public ProgressDialog(FormsUserDialogs owner) => this.owner = owner;

            public void Dispose() => owner?.HideLoading();
        }
    }
}
