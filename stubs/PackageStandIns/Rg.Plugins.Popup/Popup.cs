// Stand-in for Rg.Plugins.Popup (package not served here): a popup stack over the Forms pages.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        protected virtual Task OnAppearingAnimationEnd() => Task.CompletedTask;

        protected virtual Task OnDisappearingAnimationBegin() => Task.CompletedTask;

        /// <summary>
        /// True closes the popup when its background is tapped.
        /// </summary>
        protected virtual bool OnBackgroundClicked() => true;

        internal Task AppearingAnimationEnd() => OnAppearingAnimationEnd();

        internal Task DisappearingAnimationBegin() => OnDisappearingAnimationBegin();
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        readonly List<PopupPage> popupStack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack => popupStack;

        /// <summary>
        /// animate is ignored, and a page already on the stack is added again. Rg.Plugins.Popup
        /// animates when asked and throws for a repeated page.
        /// </summary>
        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            popupStack.Add(page);
            page.SendAppearing();
            await page.AppearingAnimationEnd();
        }

        /// <summary>
        /// A page that is not on the stack is left alone.
        /// </summary>
        public async Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            // Rg.Plugins.Popup throws InvalidOperationException here instead.
            if (!popupStack.Contains(page))
                return;
            await page.DisappearingAnimationBegin();
            popupStack.Remove(page);
            page.SendDisappearing();
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.PushAsync(page, animate);
        }

        public static Task RemovePopupPageAsync(this INavigation sender, PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.RemovePageAsync(page, animate);
        }
    }
}
