/*
 * Helpers that turn device data strings into numbers, text and mode values. Hex text becomes an
 * eight-digit binary string and binary text becomes a number. Fixed bit patterns of one to three
 * characters are looked up to pick a mode, a level or a flag, and any unmatched pattern falls to a
 * default. The class holds no state, so one instance can serve every caller.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Library_BLE_Xamarin.Controllers
{
    public class FormulaController
    {
        public string HexToBinary(string hexstring)
        {
            // Padding only guarantees at least eight digits; longer values keep every bit. For
            // example "1F" gives "00011111" and "1FF" gives "111111111".
            return Convert.ToString(Convert.ToInt64(hexstring, 16), 2).PadLeft(8, '0');
        }

        public string HexToAscii(string hexString)
        {
            if (hexString == null)
            {
                return "";
            }

            // Whitespace is removed first, so spaced and unspaced hex pairs read the same.
            string cleaned = Regex.Replace(hexString, @"\s+", "");

            var sb = new System.Text.StringBuilder();
            // Each character comes from two hex digits, and a trailing odd digit is ignored. For
            // example "414" has length 3, so only i = 0 runs and the result is "A".
            for (int i = 0; i <= cleaned.Length - 2; i += 2)
            {
                sb.Append(Convert.ToString(Convert.ToChar(Int32.Parse(cleaned.Substring(i, 2), System.Globalization.NumberStyles.HexNumber))));
            }
            return sb.ToString();
        }

        public string DecToAscii(string decString)
        {
            if (decString == null)
            {
                return "";
            }

            // Reads decimal codes separated by whitespace, so "86 48 46 50" gives "V0.2".
            return new string(decString.Split(new char[0], StringSplitOptions.RemoveEmptyEntries).Select(code => Convert.ToChar(Int32.Parse(code))).ToArray());
        }

        public double BinaryToInt(string binarystring)
        {
            // Returning a double lets callers such as BinaryToHalfHours divide without integer
            // truncation.
            return Convert.ToInt32(binarystring, 2);
        }

        public double BinaryToHours(string binarystring)
        {
            // An empty field counts as zero. All eight bits set returns -1 instead of 255, so
            // callers can tell that marker apart from a real value.
            if (binarystring == "")
            {
                return 0;
            }
            else if (binarystring == "11111111")
            {
                return -1;
            }
            else 
            {
                return BinaryToInt(binarystring);
            }
        }

        public double BinaryToHalfHours(string binarystring)
        {
            // Halves the hour value, so "00000011" gives 1.5, while the -1 marker becomes -0.5.
            return (BinaryToHours(binarystring) / 2);
        }

        public ModesFct Get_2_Fct_Modes(string data)
        {
            // Only the exact string "1" maps to ON; "0", null or any other text is OFF.
            if(data == "1") return ModesFct.ON;
            else            return ModesFct.OFF;
        }

        public ModesFct Get_4_Fct_Modes(string data)
        {
            switch(data)
            {
                case "01":  return ModesFct.ON;
                case "10":  return ModesFct.PROG;
                case "11":  return ModesFct.AUTO;
                default:    return ModesFct.OFF;
            }
        }

        /// <summary>
        /// Three-bit code with five named results; "000", "110", "111" and unmatched text are OFF.
        /// </summary>
        public ModesFct Get_7_Fct_Modes(string data)
        {
            switch(data)
            {
                case "001": return ModesFct.ON;
                case "010": return ModesFct.PROG;
                case "011": return ModesFct.AUTO;
                case "100": return ModesFct.CHOC;
                case "101": return ModesFct.REG;
                default:    return ModesFct.OFF;
            }
        }

        /// <summary>
        /// Maps the two-bit code to 100, 120 or 160, and gives 60 for "00" or any other text.
        /// </summary>
        public int Get_4_Cel_Modes(string data)
        {
            switch (data)
            {
                case "01":  return 100;
                case "10":  return 120;
                case "11":  return 160;
                default:    return 60;
            }
        }

        public ModespH Get_4_pH_Modes(string data)
        {
            switch (data)
            {
                case "01":  return ModespH.ON;
                case "10":  return ModespH.pH_minus;
                case "11":  return ModespH.pH_plus;
                default:    return ModespH.OFF;
            }
        }

        public ModesORP Get_4_ORP_Modes(string data)
        {
            switch(data)
            {
                case "01":  return ModesORP.MANU;
                case "10":  return ModesORP.REG;
                case "11":  return ModesORP.PPO;
                default:    return ModesORP.OFF;
            }
        }

        public ModesXlc Get_4_XLC_Modes(string data)
        {
            switch (data)
            {
                case "01":  return ModesXlc.ZLC;
                case "10":  return ModesXlc.TCELL;
                case "11":  return ModesXlc.XCELL;
                default:    return ModesXlc.NoCell;
            }
        }

        /// <summary>
        /// "000", "111" and any unmatched text all give the base XC3 value.
        /// </summary>
        public ModesOem Get_7_OEM_Modes(string data)
        {
            switch(data)
            {
                case "001": return ModesOem.XC3_PH;
                case "010": return ModesOem.XC3_ORP;
                case "011": return ModesOem.XC3_LAB;
                case "100": return ModesOem.FENVEZO;
                case "101": return ModesOem.BELTAVIK;
                case "110": return ModesOem.DALRANIA;
                default:    return ModesOem.XC3;
            }
        }

        public bool Get_Bool_From_Bin_0isFalse(string data)
        {
            if(data == "1") return true;
            else            return false;
        }

        public Polar Get_Polar_From_Bin_0isPlus(string data)
        {
            // Only "0" and "1" give a sign; an empty or longer string gives Pause.
            switch(data)
            {
                case "0":  return Polar.Plus;
                case "1":  return Polar.Minus;
                default:   return Polar.Pause;
            }
        }

        public static byte[] StringToByteArray(string hex)
        {
            // Every even index starts a byte pair, so "0A1B" gives {0x0A, 0x1B}. With an odd
            // length the last Substring reaches past the end and throws.
            return Enumerable.Range(0, hex.Length)
                .Where(x => x % 2 == 0)
                .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                .ToArray();
        }

    }
}
