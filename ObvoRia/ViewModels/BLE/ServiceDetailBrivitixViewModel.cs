/*
 * Extends the shared service detail view model for the Brivitix controller. The constructor
 * installs the Brivitix decoder for characteristic 2. Each Update then recomputes a flag that is
 * true when the ORP option is present and neither ERR_CALX nor ERR_MORP is set.
 */
using Library_BLE_Xamarin.ViewModels.BLE;
using ObvoRia.Components;

namespace ObvoRia.ViewModels.BLE
{
    public class ServiceDetailBrivitixViewModel : ServiceDetailViewModel
    {
        private bool _ORP_option_and_no_errors;
        public bool ORP_option_and_no_errors
        {
            get
            {
                return _ORP_option_and_no_errors;
            }

            set
            {
                // Raises PropertyChanged only on a real change, so repeated updates with the same
                // result do not notify bindings.
                if (value != _ORP_option_and_no_errors)
                {
                    _ORP_option_and_no_errors = value;
                    RaisePropertyChanged(() => ORP_option_and_no_errors);
                }
            }
        }

        public ServiceDetailBrivitixViewModel()
        {
			// Swaps in the Brivitix decoder so the shared service view model reads this controller's
			// frame layout.
			characteristicListVM.Characteristic2 = new Characteristic2BrivitixViewModel();
        }

        public override void Update()
        {
            base.Update();

            // True only when Characteristic1.ELB_ORP is set and both ERR_CALX and ERR_MORP on the
            // Brivitix characteristic 2 are false; computed after base.Update has run.
            this.ORP_option_and_no_errors = this.characteristicListVM.Characteristic1.ELB_ORP && !this.characteristicListVM.Characteristic2.ERR_CALX && !this.characteristicListVM.Characteristic2.ERR_MORP;
        }
    }
}
