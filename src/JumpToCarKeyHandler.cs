using UnityEngine;

/// <summary>
/// Lets an observer jump the camera to a car by typing its two-digit number with Shift held.
/// </summary>
public class JumpToCarKeyHandler
{
    private int m_typed;
    private int m_digit_cnt;

    /// <summary>
    /// The digit of the key in the current key event, or -1.
    /// </summary>
    public static int GetDigitKey()
    {
        var e = Event.current;
        if (e == null) return -1;
        int d = (int)e.keyCode - (int)KeyCode.Alpha0;
        return (d >= 0 && d <= 9) ? d : -1;
    }

    /// <summary>
    /// True when the key event was a digit typed with Shift, which this handler uses.
    /// </summary>
    public bool NotifyKeyEvent(ViewportManager vm)
    {
        var e = Event.current;
        int d = GetDigitKey();
        if (e == null || !e.shift || d < 0) {
            m_typed = 0;
            m_digit_cnt = 0;
            return false;
        }
        m_typed = m_typed * 10 + d;
        if (++m_digit_cnt == 2) {
            int car = find_car(m_typed.ToString("00"));
            if (car >= 0) {
                vm.SetFocusCar(0, car);
            }
            m_typed = 0;
            m_digit_cnt = 0;
        }
        return true;
    }

    private static int find_car(string number)
    {
        var cars = CarList.GetGlobal();
        for (int i = 0; i < cars.GetRacingCarCount(); ++i) {
            var p = cars[i].persona;
            if (p != null && p.carNumberString == number) return i;
        }
        return -1;
    }
}
