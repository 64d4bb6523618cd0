// Stand-in for MvvmCross.Forms.Presenter (package not served here): shows a view model as its page.
using System.Linq;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenter.Core
{
    public class MvxFormsApp : Application
    {
    }

    public class MvxFormsPagePresenter : IMvxViewPresenter
    {
        public MvxFormsApp MvxFormsApp { get; set; }

        /// <summary>
        /// Builds XxxViewModel through the container, finds the page class XxxPage beside it and binds
        /// the two; the first page becomes the main page inside a NavigationPage, later ones are pushed.
        /// </summary>
        public void Show(MvxViewModelRequest request)
        {
            var viewModel = Mvx.IocConstruct(request.ViewModelType);
            var name = request.ViewModelType.Name;
            var pageName = name.Substring(0, name.Length - "ViewModel".Length) + "Page";
            var pageType = request.ViewModelType.Assembly.GetTypes().First(t => t.Name == pageName && typeof(Page).IsAssignableFrom(t));
            var page = (Page)System.Activator.CreateInstance(pageType);
            page.BindingContext = viewModel;
            if (MvxFormsApp.MainPage is NavigationPage navigation)
                navigation.PushAsync(page);
            else
                MvxFormsApp.MainPage = new NavigationPage(page);
        }
    }
}
