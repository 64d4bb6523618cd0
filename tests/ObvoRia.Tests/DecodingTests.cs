/*
 * Tests that check how Brivitix frames are decoded by the characteristic and service view models,
 * and how FormulaController's mode tables and bit and text helpers behave. Tests that build view
 * models await the started app first, while the FormulaController tests construct the controller
 * directly. Frames are given as hex strings, converted with StringToByteArray and decoded by an
 * explicit UpdateValues call.
 */
using System.Linq;
using System.Threading.Tasks;
using Library_BLE_Xamarin.Controllers;
using Library_BLE_Xamarin.Models;
using ObvoRia.ViewModels.BLE;
using Xunit;

namespace ObvoRia.Tests
{
    public class DecodingTests
    {
        [Fact]
        public async Task DemoModeDecodesTheBrivitixFrame()
        {
            await App.Started;
            var frame = new Characteristic2BrivitixViewModel();
            // DemoMode loads the same frame as App.Frame, shown below as spaced hex.
            frame.DemoMode();

            Assert.Equal("02 0F 41 51 0A 03 4B 08 81 32 2B", frame.CharacteristicValue);
            Assert.Equal((ModesORP.REG, 2, 15, 10), (frame.MF_ORP, frame.MF_ORP_index, frame.orp_set, frame.orp_r));
            Assert.Equal((ModespH.pH_plus, 3, 75.0, 50.0), (frame.MF_RPH, frame.MF_RPH_index, frame.ph_set, frame.ph_r));
            // The fifteen flags are compared in this order, so the expected list and the list of
            // flags must change together.
            Assert.Equal(new[] { true, true, true, false, false, true, false, false, true, true, false, false, false, true, false },
                new[] { frame.EC_FLOW, frame.EC_PPE_OX, frame.ERR_CMPH, frame.ERR_CALX, frame.ERR_MORP, frame.EC_BVOX, frame.EC_BVPH, frame.EH_VMAXX,
                    frame.EH_PPE_PH, frame.W_TMIN, frame.ERR_TEMP, frame.ERR_CALP, frame.ERR_MPH, frame.EH_VMAXP, frame.MF_ELYS_is_REG });
            Assert.Equal(("ic_dot_green", "ic_dot_green"), (frame.IsActiveORP, frame.IsActivePh));
            Assert.Equal("21.5°C / 70.7°F", frame.water_temp_celcius_fahrenheit);
        }

        [Fact]
        public async Task TemperatureErrorAndPpoModeAreDecoded()
        {
            await App.Started;
            // This frame differs from the sample in its first byte (03) and its ninth byte (83).
            // Setting Characteristic doesn't decode it; UpdateValues must be called.
            var frame = new Characteristic2BrivitixViewModel { Characteristic = new CharacteristicZALLAZO(FormulaController.StringToByteArray("030F41510A034B0883322B")) };
            frame.UpdateValues();

            Assert.Equal(ModesORP.PPO, frame.MF_ORP);
            Assert.True(frame.MF_ELYS_is_REG);
            Assert.True(frame.ERR_TEMP);
            // With ERR_TEMP set, the temperature text becomes an error message instead of a value.
            Assert.Equal("Error measure temperature", frame.water_temp_celcius_fahrenheit);
        }

        [Fact]
        public async Task OrpOptionNeedsTheOptionBitAndNoOrpError()
        {
            await App.Started;
            bool OrpOption(string option, string errors)
            {
                var service = new ServiceDetailBrivitixViewModel();
                service.characteristicListVM.Characteristic1.Characteristic = new CharacteristicZALLAZO(FormulaController.StringToByteArray(option));
                service.characteristicListVM.Characteristic1.UpdateValues();
                service.characteristicListVM.Characteristic2.Characteristic = new CharacteristicZALLAZO(FormulaController.StringToByteArray("020F41" + errors + "0A034B0881322B"));
                service.characteristicListVM.Characteristic2.UpdateValues();
                // Both characteristics are decoded before Update, which derives the flag from
                // their decoded values.
                service.Update();
                return service.ORP_option_and_no_errors;
            }

            // Only option byte 01, together with the sample's fourth byte 51, gives true. Option
            // 00, or fourth byte 55 or 59, gives false.
            Assert.True(OrpOption("01", "51"));
            Assert.False(OrpOption("00", "51"));
            Assert.False(OrpOption("01", "55"));
            Assert.False(OrpOption("01", "59"));
        }

        [Fact]
        public void ModeTables()
        {
            var formula = new FormulaController();
            Assert.Equal(new[] { ModesORP.OFF, ModesORP.MANU, ModesORP.REG, ModesORP.PPO },
                new[] { "00", "01", "10", "11" }.Select(formula.Get_4_ORP_Modes));
            Assert.Equal(new[] { ModespH.OFF, ModespH.ON, ModespH.pH_minus, ModespH.pH_plus },
                new[] { "00", "01", "10", "11" }.Select(formula.Get_4_pH_Modes));
            Assert.Equal(new[] { ModesFct.OFF, ModesFct.ON, ModesFct.PROG, ModesFct.AUTO },
                new[] { "00", "01", "10", "11" }.Select(formula.Get_4_Fct_Modes));
            Assert.Equal(new[] { ModesFct.OFF, ModesFct.ON, ModesFct.PROG, ModesFct.AUTO, ModesFct.CHOC, ModesFct.REG, ModesFct.OFF },
                new[] { "000", "001", "010", "011", "100", "101", "111" }.Select(formula.Get_7_Fct_Modes));
            Assert.Equal(new[] { ModesFct.OFF, ModesFct.ON }, new[] { "0", "1" }.Select(formula.Get_2_Fct_Modes));
            // An empty string gives the first value, 60.
            Assert.Equal(new[] { 60, 100, 120, 160 }, new[] { "", "01", "10", "11" }.Select(formula.Get_4_Cel_Modes));
            Assert.Equal(new[] { ModesXlc.NoCell, ModesXlc.ZLC, ModesXlc.TCELL, ModesXlc.XCELL }, new[] { "00", "01", "10", "11" }.Select(formula.Get_4_XLC_Modes));
            Assert.Equal(new[] { ModesOem.XC3, ModesOem.XC3_PH, ModesOem.DALRANIA }, new[] { "000", "001", "110" }.Select(formula.Get_7_OEM_Modes));
            // An empty string gives Pause.
            Assert.Equal(new[] { Polar.Plus, Polar.Minus, Polar.Pause }, new[] { "0", "1", "" }.Select(formula.Get_Polar_From_Bin_0isPlus));
        }

        [Fact]
        public void BitAndHourHelpers()
        {
            var formula = new FormulaController();
            Assert.Equal("00001010", formula.HexToBinary("0A"));
            // The result is padded to at least eight digits; "1FF" (511) gives nine digits, not
            // twelve.
            Assert.Equal("111111111", formula.HexToBinary("1FF"));
            Assert.Equal(19, formula.BinaryToInt("00010011"));
            // An empty string gives 0, all ones gives -1, and 00010011 gives 19.
            Assert.Equal(new[] { 0, -1, 19.0 }, new[] { "", "11111111", "00010011" }.Select(formula.BinaryToHours));
            // These are half of the BinaryToHours values: 19 gives 9.5 and all ones gives -0.5.
            Assert.Equal(new[] { -0.5, 9.5 }, new[] { "11111111", "00010011" }.Select(formula.BinaryToHalfHours));
            Assert.Equal(new[] { true, false, false }, new[] { "1", "0", "" }.Select(formula.Get_Bool_From_Bin_0isFalse));
            // Every two hex characters make one byte.
            Assert.Equal(new byte[] { 0x02, 0x0F, 0xFF }, FormulaController.StringToByteArray("020FFF"));
        }

        [Fact]
        public void CodesToAscii()
        {
            var formula = new FormulaController();
            Assert.Equal("V0.2", formula.HexToAscii("56 30 2E 32"));
            // DecToAscii reads space-separated decimal codes, and HexToAscii reads spaced or
            // unspaced hex.
            Assert.Equal("V0.2", formula.DecToAscii("86 48 46 50"));
            // With an odd length, the trailing digit is dropped, so "414" gives only "A".
            Assert.Equal("A", formula.HexToAscii("414"));
            // Null gives an empty string and doesn't throw.
            Assert.Equal("", formula.HexToAscii(null));
        }
    }
}
