/*
 * Decodes the second BLE characteristic of the Brivitix controller into ORP, pH and
 * water-temperature values, status flags and display strings. UpdateValues lets the base class run
 * first, then reads two-character hex bytes from CharacteristicValue at every third character
 * (offsets 0, 3, …, 30), so the value must be at least 32 characters long. Each byte becomes a bit
 * string whose single characters are turned into booleans, or whose bits are read as an int.
 * DemoMode feeds a fixed frame through the same path.
 */
using Library_BLE_Xamarin.Controllers;
using Library_BLE_Xamarin.Models;
using Library_BLE_Xamarin.ViewModels.BLE;

namespace ObvoRia.ViewModels.BLE
{
    public class Characteristic2BrivitixViewModel : Characteristic2ViewModel
    {
        public override void DemoMode()
        {
            // Replaces the live characteristic with a fixed frame, then decodes it the same way as
            // live data.
            this.Characteristic = new CharacteristicZALLAZO(FormulaController.StringToByteArray("020F41510A034B0881322B")); //demo mode
            UpdateValues();
        }

        public override void UpdateValues()
        {
            base.UpdateValues();

            // Byte 0 is the ORP mode: characters 6–7 of its bit string give both the mode enum and
            // its numeric index.
            this.mode_orp = MainController.Formula.HexToBinary(this.CharacteristicValue?.Substring(0, 2));
            this.MF_ORP = MainController.Formula.Get_4_ORP_Modes(this.mode_orp?.Substring(6, 2));
            this.MF_ORP_index = (int)MainController.Formula.BinaryToInt(this.mode_orp?.Substring(6, 2));
            // Set only when the ORP mode is PPO.
            this.MF_ELYS_is_REG = (this.MF_ORP == ModesORP.PPO);

            // Byte 1 (offset 3) is the ORP set point, converted from its bits to an int.
            this.orp_set = (int)MainController.Formula.BinaryToInt(MainController.Formula.HexToBinary(this.CharacteristicValue?.Substring(3, 2)));

            // Byte 2 holds state flags: character 7 feeds EC_FLOW, and character 1 feeds
            // EC_PPE_OX, which also picks the ORP status dot (green when set, black otherwise).
            this.etat_mox = MainController.Formula.HexToBinary(this.CharacteristicValue?.Substring(6, 2));
            this.EC_FLOW = MainController.Formula.Get_Bool_From_Bin_0isFalse(this.etat_mox?.Substring(7, 1));
            this.EC_PPE_OX = MainController.Formula.Get_Bool_From_Bin_0isFalse(this.etat_mox?.Substring(1, 1));
            if (this.EC_PPE_OX)
                this.IsActiveORP = "ic_dot_green";
            else
                this.IsActiveORP = "ic_dot_black";

            // Byte 3 holds error flags read from characters 7, 5, 4, 3, 2 and 0; characters 1 and
            // 6 are not read.
            this.err_mox = MainController.Formula.HexToBinary(this.CharacteristicValue?.Substring(9, 2));
            this.ERR_CMPH = MainController.Formula.Get_Bool_From_Bin_0isFalse(this.err_mox?.Substring(7, 1));
            this.ERR_CALX = MainController.Formula.Get_Bool_From_Bin_0isFalse(this.err_mox?.Substring(5, 1));
            this.ERR_MORP = MainController.Formula.Get_Bool_From_Bin_0isFalse(this.err_mox?.Substring(4, 1));
            this.EC_BVOX = MainController.Formula.Get_Bool_From_Bin_0isFalse(this.err_mox?.Substring(3, 1));
            this.EC_BVPH = MainController.Formula.Get_Bool_From_Bin_0isFalse(this.err_mox?.Substring(2, 1));
            this.EH_VMAXX = MainController.Formula.Get_Bool_From_Bin_0isFalse(this.err_mox?.Substring(0, 1));

            // Byte 4 is the ORP reading.
            this.orp_r = (int)MainController.Formula.BinaryToInt(MainController.Formula.HexToBinary(this.CharacteristicValue?.Substring(12, 2)));

            // Byte 5 is the pH mode, decoded from characters 6–7 in the same way as the ORP mode.
            this.mode_ph = MainController.Formula.HexToBinary(this.CharacteristicValue?.Substring(15, 2));
            this.MF_RPH = MainController.Formula.Get_4_pH_Modes(this.mode_ph?.Substring(6, 2));
            this.MF_RPH_index = (int)MainController.Formula.BinaryToInt(this.mode_ph?.Substring(6, 2));

            // Byte 6 is the pH set point; unlike the ORP values it is not cast to int.
            this.ph_set = MainController.Formula.BinaryToInt(MainController.Formula.HexToBinary(this.CharacteristicValue?.Substring(18, 2)));

            // Byte 7: only character 4 is used; it sets EH_PPE_PH and the pH status dot.
            this.etat_mph = MainController.Formula.HexToBinary(this.CharacteristicValue?.Substring(21, 2));
            this.EH_PPE_PH = MainController.Formula.Get_Bool_From_Bin_0isFalse(this.etat_mph?.Substring(4, 1));
            if (this.EH_PPE_PH)
                this.IsActivePh = "ic_dot_green";
            else
                this.IsActivePh = "ic_dot_black";

            // Byte 8 holds pH-side error flags from characters 7, 6, 5, 4 and 0; ERR_TEMP
            // (character 6) also controls the temperature text below.
            this.err_mph = MainController.Formula.HexToBinary(this.CharacteristicValue?.Substring(24, 2));
            this.W_TMIN = MainController.Formula.Get_Bool_From_Bin_0isFalse(this.err_mph?.Substring(7, 1));
            this.ERR_TEMP = MainController.Formula.Get_Bool_From_Bin_0isFalse(this.err_mph?.Substring(6, 1));
            this.ERR_CALP = MainController.Formula.Get_Bool_From_Bin_0isFalse(this.err_mph?.Substring(5, 1));
            this.ERR_MPH = MainController.Formula.Get_Bool_From_Bin_0isFalse(this.err_mph?.Substring(4, 1));
            this.EH_VMAXP = MainController.Formula.Get_Bool_From_Bin_0isFalse(this.err_mph?.Substring(0, 1));

            // Byte 9 is the pH reading.
            this.ph_r = MainController.Formula.BinaryToInt(MainController.Formula.HexToBinary(this.CharacteristicValue?.Substring(27, 2)));

            // Byte 10 holds the temperature in half-degree steps: a raw 50 gives 25.0, shown as
            // 25°C and 25 × 1.8 + 32 = 77°F.
            this.water_temp = MainController.Formula.BinaryToInt(MainController.Formula.HexToBinary(this.CharacteristicValue?.Substring(30, 2))) / 2.0;
            // With ERR_TEMP set, water_temp is still computed, but all three display strings show
            // the error text instead.
            if (this.ERR_TEMP)
            {
                this.water_temp_celcius = "Error measure temperature";
                this.water_temp_fahrenheit = "Error measure temperature";
                this.water_temp_celcius_fahrenheit = "Error measure temperature";
            }
            else
            {
                this.water_temp_celcius = water_temp + "°C";
                this.water_temp_fahrenheit = ((water_temp * 1.8) + 32) + "°F";
                this.water_temp_celcius_fahrenheit = water_temp + "°C / " + ((water_temp * 1.8) + 32) + "°F";
            }
        }
    }
}
