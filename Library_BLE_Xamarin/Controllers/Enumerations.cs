namespace Library_BLE_Xamarin.Controllers
{
    /// <summary>
    /// Members number from 0 in declaration order. Inserting or reordering members changes the
    /// value of every later member wherever these enums are stored or compared as numbers.
    /// </summary>
    public enum FirmwareVersions
    {
        v0,
        v1,
        v2,
    }
    /// <summary>
    /// Select aux mode
    /// </summary>
    public enum Aux1
    {
        Aux1,
        Treatment,
        Heater,
        Cleaner,
    }

    /// <summary>
    /// Hardware models
    /// </summary>
    public enum Hardwares
    {
        Demo,
        Meteor,
        Elysa,
        BrioRCplus,
        XC,
        Brivitix,
        ControlBrite
    }
    /// <summary>
    /// FCT pump modes
    /// </summary>
    public enum ModesFct
    {
        ON,
        OFF,
        PROG,
        AUTO,
        CHOC,
        REG,
    }
    /// <summary>
    /// Xlc Modes
    /// </summary>
    public enum ModesXlc
    {
        NoCell,
        ZLC,
        TCELL,
        XCELL,
    }
    /// <summary>
    /// ORP Modes
    /// </summary>
    public enum ModesORP
    {
        OFF,
        MANU,
        REG,
        PPO,
    }
    /// <summary>
    /// pH Modes
    /// </summary>
    public enum ModespH
    {
        OFF,
        ON,
        pH_minus,
        pH_plus,
    }
    /// <summary>
    /// OEM Modes
    /// </summary>
    public enum ModesOem
    {
        XC3,
        XC3_PH,
        XC3_ORP,
        XC3_LAB,
        FENVEZO,
        BELTAVIK,
        DALRANIA,

    }
    /// <summary>
    /// Polarisations
    /// </summary>
    public enum Polar
    {
        Plus,
        Minus,
        Pause
    }
    /// <summary>
    /// Projector models
    /// </summary>
    public enum Proj
    {
        Mono,
        ToggleSwitch,
        RC,
        RCplus,
    }
    /// <summary>
    /// Levels de l'eau
    /// </summary>
    public enum WaterLevels
    {
        None,
        Security,
        Filling,
        Overflow,
    }
    /// <summary>
    /// Error is last, so it is 3. Adding members before it changes its number.
    /// </summary>
    public enum PoolLevels
    {
        NotEnoughWater,
        OK,
        TooMuchWater,
        Error,
    }

}
