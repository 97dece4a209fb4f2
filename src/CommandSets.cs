/*
 * Defines the enumerations for loads, axes, communication errors, test phases, stop reasons, cross
 * sections and connection states. Several carry Polish DescriptionAttribute texts for display.
 */
using System;

using System.Net.Sockets;
using System.Threading;
using System.ComponentModel;


namespace RalneLio
{
    /// <summary>
    /// Loads, AxisType, Direction, Tests, CrossSections and ConnectionStates start at 1, so their
    /// default value 0 is not a defined member and a fresh field of these types matches none of
    /// them.
    /// </summary>
    [Serializable]
    public enum Loads
    {
        [DescriptionAttribute("Siła")]
        Force = 1,
        [DescriptionAttribute("Odkształcenie")]
        Stretch
    }

    public enum AxisType
    {
        Ax_t = 1,
        Ax_F,
        Ax_L,
        Ax_S,
        Ax_E
    }

    public enum LastErrors
    {
        NONE = 0,
        SEND = 1,
        RECEIVE,
        UNEXPECTED,
        BROKEN,
        TIMEOUT
    }
    [Serializable]
    public enum Direction
    {
        Up = 1,
        Down
    }
 
    /// <summary>
    /// TestFases, TestSpecialFases and YoungFase use NONE = 0 as their default state.
    /// </summary>
    public enum TestFases
    {
        NONE = 0,
        AFTERORDER = 1,
        PRELOAD = 2,
        TEST = 3,
        RETURN = 4
    }

    public enum TestSpecialFases
    {
        NONE=0,
        HOLD=1,
        TIMEOUT=2
    }

    public enum YoungFase
    {
        NONE=0,
        WAIT=1,
        CALCULATE=2,
        FINISH=3
    }
    [Serializable]
    public enum Tests
    {
        [DescriptionAttribute("Ustaw L0")]
        SetL0=1,
        [DescriptionAttribute("Rozciąganie")]
        Stretch,
        [DescriptionAttribute("Ściskanie")]
        Compress,
        [DescriptionAttribute("Zginanie 3-punktowe")]
        Flex3point,
        [DescriptionAttribute("Zginanie 4-punktowe")]
        Flex4point
    }

    /// <summary>
    /// Members after NONE are numbered implicitly from 1, and [Serializable] stores the number, so
    /// inserting a member shifts every later value relative to data written earlier.
    /// </summary>
    [Serializable]
    public enum StopReasons
    {
        [DescriptionAttribute("Brak")]
        NONE=0,
        [DescriptionAttribute("PC")]
        PC,
        [DescriptionAttribute("Zadana ilość cykli")]
        CYCLE,
        [DescriptionAttribute("Krańcówka")]
        HWLIMIT,
        [DescriptionAttribute("Timeout")]
        TIMEOUT,
        [DescriptionAttribute("Zerwanie 90%")]
        BREAK90,
        [DescriptionAttribute("Zerwanie")]
        BREAK,
        [DescriptionAttribute("Przekroczenie siły")]
        FORCELIMIT,
        [DescriptionAttribute("Błąd komunikacji")]
        COMERROR,
        [DescriptionAttribute("Przekroczenie wydłużenia")]
        EXTENSELIMIT,
        [DescriptionAttribute("Przycisk STOP")]
        BUTTSTOP,
        [DescriptionAttribute("Błąd serwowzmacniacza")]
        SERVO,
        [DescriptionAttribute("Pozycjonowanie OK")]
        ONPOSITION
    }



    [Serializable]
    public enum CrossSections
    {
        [DescriptionAttribute("Prostokątny")]
        Rectangle=1,
        [DescriptionAttribute("Kołowy")]
        Round,
        [DescriptionAttribute("Pierścieniowy")]
        Tube
    }
    /// <summary>
    /// Implicitly numbered from NOTHING = 0, so SAMPLE is 1 and TIMEOUTOFF is 4.
    /// </summary>
    public enum WaitForRespondes
    {
        NOTHING = 0,
        SAMPLE,
        STOP,
        HOLDOFF,
        TIMEOUTOFF
    }
    public enum ConnectionStates
    {
        DISCONNECTED = 1,
        CONNECTING,
        CONNECTED
    }
}
