/*
 * Tests that build app controls off-screen and bind them to the shared device list view model.
 * They drive the controls on the main thread by setting selections and values or by firing tap
 * recognizers. They then check the JSON commands written to the connected controller's MLDP
 * characteristic, the popup stack, theme resources and the saved properties file. Most tests await
 * App.Connected, so writes have a characteristic to land on. Writes compares the command count
 * before and after the work and returns only the new commands.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Library_BLE_Xamarin.Components;
using Library_BLE_Xamarin.Components.Parts;
using Library_BLE_Xamarin.Controllers;
using ObvoRia.Components;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace ObvoRia.Tests
{
    public class ControlTests
    {
        /// <summary>
        /// The commands written by the work, once it has written count of them.
        /// </summary>
        static async Task<string[]> Writes(int count, Action work)
        {
            var before = App.Written().Length;
            await App.OnMain(work);
            await App.WaitFor(() => App.Written().Length >= before + count);
            return App.Written().Skip(before).ToArray();
        }

        /// <summary>
        /// The page is neither shown nor kept. Setting its BindingContext and Content is enough for
        /// the views to inherit the view model they write through.
        /// </summary>
        static void OnPage(object bindingContext, params View[] views)
        {
            var layout = new StackLayout();
            foreach (var view in views)
                layout.Children.Add(view);
            new ContentPage { BindingContext = bindingContext, Content = layout };
        }

        /// <summary>
        /// The cast throws if the image's source isn't a file source.
        /// </summary>
        static string Icon(Element parent, string name) => ((FileImageSource)parent.FindByName<Image>(name).Source).File;

        [Fact]
        public async Task HelpIconOpensItsPopupAndCloseRemovesIt()
        {
            await App.Started;
            var ph = ((StackLayout)App.Page.Content).Children.OfType<pH>().Single();
            // Tapping fires the image's first gesture recognizer, which pushes a HelpPopup onto
            // the popup stack.
            await App.OnMain(() => App.Tap(ph.FindByName<Image>("help_ph_tablet")));
            await App.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 1);
            var popup = Assert.IsType<HelpPopup>(PopupNavigation.Instance.PopupStack[0]);
            Assert.StartsWith("pH: the controller measures", popup.FindByName<Label>("label").Text);

            // The popup's close image removes it again, and the test waits because popping is
            // asynchronous.
            await App.OnMain(() => App.Tap(popup.FindByName<Image>("close")));
            await App.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0);
        }

        [Fact]
        public async Task SettingsChangeTheThemeAndStayConnected()
        {
            await App.Started;
            var mark = App.Mark();
            // "2" picks the Light theme from the numbered action sheet printed below. The test
            // waits until the properties file is saved.
            App.Answer("2");
            await App.OnMain(() => App.Page.ToolbarItems[1].Command.Execute(null));
            await App.WaitFor(() => File.ReadAllText(App.PropertiesFile).Contains("\"theme\":\"light\""));
            Assert.Contains("[action sheet] Settings: 1 = Dark theme, 2 = Light theme, 3 = Old theme, 4 = Brownie theme, 5 = Sugar theme, 6 = Playa theme, 7 = Stay connected in background, 0 = Cancel", App.Output(mark));
            Assert.Equal(Color.FromHex("CFD8DC"), Xamarin.Forms.Application.Current.Resources["zallazoColorCell"]);
            // Restores the saved "sugar" theme, so later tests see the starting theme.
            await App.OnMain(() => ThemesController.ChangeTheme("sugar"));

            var stay = (bool)ConfigurationController.GetProperties("backgroundStayConnected", false);
            // The answer here is the option's text instead of its number, and it still selects the
            // option.
            App.Answer("Stay connected in background");
            await App.OnMain(() => App.Page.ToolbarItems[1].Command.Execute(null));
            // The test reads the current value first, so this works from either starting state:
            // the toggle must save the opposite value.
            await App.WaitFor(() => File.ReadAllText(App.PropertiesFile).Contains("\"backgroundStayConnected\":" + (!stay).ToString().ToLower()));
        }

        [Fact]
        public async Task PickersWriteTheirSelection()
        {
            await App.Connected();
            var writes = await Writes(5, () =>
            {
                var brightness = new PickerBrightness();
                var speed = new PickerSpeed();
                var modes = new Picker_4_Fct_Modes { Mode = "filtration", Position = "1" };
                var on = new PickerTimeSpanWithHyphens { Mode = "lights" };
                var off = new PickerTimeSpanWithHyphens { Mode = "lights" };
                // The on and off pickers of each pair reference each other, so the command written
                // for a pair carries both its values.
                on.PickerOn = off.PickerOn = on;
                on.PickerOff = off.PickerOff = off;
                var on2 = new PickerTimeSpanWithoutHyphens { Mode = "aux" };
                var off2 = new PickerTimeSpanWithoutHyphens { Mode = "aux" };
                on2.PickerOn = off2.PickerOn = on2;
                on2.PickerOff = off2.PickerOff = off2;
                // Binding makes the pickers write to the connected controller through App.Devices.
                OnPage(App.Devices, brightness, speed, modes, on, off, on2, off2);

                brightness.SelectedIndex = 2;
                speed.SelectedIndex = 1;
                modes.SelectedIndex = 3;
                off.SelectedIndex = 10;
                on.SelectedIndex = 48;
                off2.SelectedIndex = 17;
                // Seven selections produce five commands, one per pair. Brightness and speed write
                // "c4" with their selected index as the second number. The mode picker writes its
                // Position and then its index: 1 and 3.
                on2.SelectedIndex = 3;
            });
            Assert.Equal(new[] { "{\"c4\":[4,2]}", "{\"c4\":[6,1]}", "{\"filtration\":[1,3]}", "{\"lights\":[255,10]}", "{\"aux\":[3,17]}" }, writes);

            // Not bound yet, the time-span pickers write nothing, and nothing crashes.
            var count = App.Written().Length;
            var mark = App.Mark();
            await App.OnMain(() =>
            {
                var unbound = new PickerTimeSpanWithHyphens();
                var unbound2 = new PickerTimeSpanWithoutHyphens();
                unbound.PickerOn = unbound.PickerOff = unbound;
                unbound2.PickerOn = unbound2.PickerOff = unbound2;
                // These pickers have no Mode, no page and no binding context.
                unbound.SelectedIndex = unbound2.SelectedIndex = 1;
            });
            // An empty main-thread call lets any work posted by the selections run before the
            // output is checked.
            await App.OnMain(() => { });
            Assert.DoesNotContain("uncaught exception", App.Output(mark));
            Assert.Equal(count, App.Written().Length);
        }

        [Fact]
        public async Task SliderWritesTheSettledValueOnce()
        {
            await App.Connected();
            SliderCustom slider = null;
            var before = App.Written().Length;
            await App.OnMain(() =>
            {
                slider = new SliderCustom { Mode = "sl" };
                OnPage(App.Devices, slider);
                slider.Value = 10;
                slider.Value = 25;
                // The three values are set at once. After a second only the last one is written,
                // rounded from 40.4 to 40.
                slider.Value = 40.4;
            });
            await Task.Delay(1000);
            Assert.Equal(new[] { "{\"sl\":40}" }, App.Written().Skip(before));

            // Setting 0.4 afterwards produces no new write within a second.
            await App.OnMain(() => slider.Value = 0.4);
            await Task.Delay(1000);
            Assert.Equal(before + 1, App.Written().Length);
        }

        [Fact]
        public async Task TimePickerRoundsToTheNearestHalfHour()
        {
            await App.Started;
            TimeSpan Rounded(int hours, int minutes)
            {
                var picker = new TimePickerCustom { Time = new TimeSpan(hours, minutes, 0) };
                return picker.Time;
            }

            Assert.Equal(new[] { new TimeSpan(10, 0, 0), new TimeSpan(10, 30, 0), new TimeSpan(10, 30, 0), new TimeSpan(0, 0, 0) },
                new[] { Rounded(10, 14), Rounded(10, 15), Rounded(10, 44), Rounded(23, 45) });
        }

        [Fact]
        public async Task RCplusTapsWriteAndToggle()
        {
            await App.Connected();
            Image color = new Image(), power = new Image(), brightness = new Image(), speed = new Image();
            Image toggle = new Image(), shown = new Image(), hidden = new Image();
            var writes = await Writes(4, () =>
            {
                // mode_color is the key of the color and power commands written below.
                var rc = new RCplus { mode_color = "projecteur" };
                OnPage(App.Devices, rc);
                rc.CreateEventChangeColor(color, Library_BLE_Xamarin.ColorsController.purple);
                rc.CreateEventPowerColor(power);
                rc.CreateEventBrightnessColor(brightness, 2);
                rc.CreateEventSpeedColor(speed, 1);
                rc.CreateEventVisibility(toggle, shown, iconToHide1: hidden);
                // Five taps give four commands, because the visibility toggle writes nothing. The
                // color tap writes the value for purple, power writes -1, and brightness and speed
                // write "c4" with the level passed in.
                foreach (var icon in new[] { color, power, brightness, speed, toggle })
                    App.Tap(icon);
            });
            Assert.Equal(new[] { "{\"projecteur\":5}", "{\"projecteur\":-1}", "{\"c4\":[4,2]}", "{\"c4\":[6,1]}" }, writes);
            // The first tap on the toggle hides both images, and the second one shows only the
            // first.
            Assert.Equal((false, false), (shown.IsVisible, hidden.IsVisible));
            await App.OnMain(() => App.Tap(toggle));
            Assert.Equal((true, false), (shown.IsVisible, hidden.IsVisible));
        }

        [Fact]
        public async Task RCplusBottomToolbarFollowsTheLightAndWrites()
        {
            await App.Connected();
            RCplus_bottom_toolbar toolbar = null;
            await App.OnMain(() => OnPage(App.Devices, toolbar = new RCplus_bottom_toolbar()));
            View Row(string name) => toolbar.FindByName<View>(name);

            // Characteristic4's bytes 4 and 6 are 2 and 1.
            Assert.Equal(new[] { "ic_brightness_medium_high", "ic_brightness_low_disabled", "ic_brightness_medium_high", "ic_light_speed_medium", "ic_light_speed_medium" },
                new[] { "light_brightness", "light_brightness_1", "light_brightness_3", "light_speed", "light_speed_2" }.Select(name => Icon(toolbar, name)));

            await App.OnMain(() => App.Tap(Row("light_speed")));
            // Tapping the speed row swaps the bottom bar for the top panel with the light row.
            Assert.Equal((false, true, true, false), (Row("bottom_bot").IsVisible, Row("bottom_top").IsVisible, Row("bottom_top_light").IsVisible, Row("bottom_top_brightness").IsVisible));
            await Task.Delay(4000);
            Assert.True(Row("bottom_top").IsVisible);
            // The panel is still open after 4 s and closes on its own within 3 more seconds.
            await App.WaitFor(() => Row("bottom_bot").IsVisible && !Row("bottom_top").IsVisible, 3);

            await App.OnMain(() => App.Tap(Row("light_brightness")));
            Assert.True(Row("bottom_top_brightness").IsVisible && !Row("bottom_top_light").IsVisible);
            // Choosing brightness level 3 writes a single "projecteur" command and closes the
            // panel like the timeout does.
            Assert.Equal(new[] { "{\"projecteur\":14}" }, await Writes(1, () => App.Tap(Row("light_brightness_3"))));
            await App.WaitFor(() => Row("bottom_bot").IsVisible && !Row("bottom_top").IsVisible, 3);
        }

        [Fact]
        public async Task AutomaticShutdownWritesTheHoursAndClosesItself()
        {
            await App.Connected();
            var popup = MainController.popupAutomaticShutdown;
            var picker = popup.FindByName<Picker>("pickerDefaultTime");
            var writes = await Writes(1, async () =>
            {
                // The popup is a shared instance, so it is given the page's binding context to
                // write through the current view model.
                popup.BindingContext = App.Page.BindingContext;
                await App.Page.Navigation.PushPopupAsync(popup);
                picker.SelectedIndex = 6;
            });
            // Index 6 of the hours picker writes this command.
            Assert.Equal(new[] { "{\"sd\":8}" }, writes);

            var count = App.Written().Length;
            // Demo mode is switched on only around this selection, to show that a selection in
            // demo mode writes nothing.
            App.Devices.is_demo_mode = true;
            await App.OnMain(() => picker.SelectedIndex = 3);
            App.Devices.is_demo_mode = false;
            Assert.Equal(count, App.Written().Length);

            Assert.Contains(popup, PopupNavigation.Instance.PopupStack);
            // The popup stays open after writing and closes on its own, within 12 seconds.
            await App.WaitFor(() => !PopupNavigation.Instance.PopupStack.Contains(popup), 12);
        }
    }
}
