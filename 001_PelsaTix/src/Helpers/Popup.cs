using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace PelsaTix.Helpers
{
    /// <summary>
    /// Toast-like messages: a small popup page on the popup stack that closes itself after a short
    /// or a long time. Safe to call from any thread; nothing waits for it.
    /// </summary>
    public static class Popup
    {
        public static void StartPopup(string message)
        {
            Show(message, 2000);
        }

        public static void StartPopupLong(string message)
        {
            Show(message, 3500);
        }

        private static void Show(string message, int milliseconds)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var page = new PopupPage
                {
                    Content = new Frame
                    {
                        HasShadow = false,
                        CornerRadius = 5,
                        Margin = 20,
                        BackgroundColor = Color.FromHex("#303030"),
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.End,
                        Content = new Label { Text = message, TextColor = Color.White, FontSize = 16 }
                    }
                };
                await PopupNavigation.Instance.PushAsync(page);
                await Task.Delay(milliseconds);
                // A popup opened on top keeps the message until that popup closes.
                while (PopupNavigation.Instance.PopupStack.Contains(page) && PopupNavigation.Instance.PopupStack.Last() != page)
                    await Task.Delay(250);
                if (PopupNavigation.Instance.PopupStack.Contains(page))
                    await PopupNavigation.Instance.PopAsync();
            });
        }
    }
}
