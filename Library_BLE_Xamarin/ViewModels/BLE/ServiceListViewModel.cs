using Library_BLE_Xamarin.ViewModels;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Library_BLE_Xamarin.ViewModels.BLE
{
    /// <summary>
    /// Holds the discovered service list and one detail view model per known service. Only
    /// serviceZALLAZO comes from the caller and can be replaced later; the other three are created
    /// here.
    /// </summary>
    public class ServiceListViewModel : BaseViewModel
    {
        public IList<IService> Services { get; private set; }

        public ServiceDetailViewModel serviceZALLAZO { get; set; }
        public ServiceDetailViewModel serviceMLDP { get; private set; }
        public ServiceDetailViewModel serviceDeviceInfo { get; private set; }
        public ServiceDetailViewModel serviceGAP { get; private set; }

        public ServiceListViewModel(ServiceDetailViewModel _serviceccei)
        {
            serviceZALLAZO = _serviceccei;
            serviceMLDP = new ServiceDetailViewModel();
            serviceDeviceInfo = new ServiceDetailViewModel();
            serviceGAP = new ServiceDetailViewModel();
        }

        /// <summary>
        /// On failure Services keeps its previous value and no change notification is raised; the
        /// user only sees a toast with the exception message.
        /// </summary>
        public async Task LoadServices(IDevice device)
        {
            try
            {
                var services = await device.GetServicesAsync();
                Services = services;
                RaisePropertyChanged(() => Services);
            }
            catch (Exception ex)
            {
                Controllers.MainController.UserDialogs.Toast("Problem to get services: " + ex.Message);
            }

        }
    }
}
