using System;
using DORNEMEX;
using DORNEMEX.Types;

/// <summary>
/// Where the application is in its flow of screens (each state lies beyond the ones before it),
/// and where it has been asked to go back to. While the current screen lies beyond that target,
/// interruptible screens leave; the return ends when the target is entered. A game year switch
/// keeps screens leaving until the main menu is entered with the new year loaded, which the
/// title pass does.
/// </summary>
public class ApplicationState
{
    public enum ScreenState
    {
        NONE,
        TITLE,
        MAIN_MENU,
        BEYOND_MAIN_MENU,
    }

    public enum ErrorState
    {
        NONE,
        NETWORK,
        NO_USER,
        CRITICAL_SAVE_ERROR,
        CRITICAL_SAVE_NO_ERASE,
    }

    public static event Action e_returning_to_screen;
    public static event Action e_screen_returned_to;

    private static ScreenState s_screen_state = ScreenState.NONE;
    private static ScreenState s_return_to = ScreenState.NONE;
    private static ErrorState s_error_state = ErrorState.NONE;
    private static bool s_switching_game_year = false;
    private static GameYearManager.GameYear s_desired_game_year = GameYearManager.GameYear.PRESENT;

    public static void EnterScreen(ScreenState screen)
    {
        s_screen_state = screen;

        if (s_return_to != ScreenState.NONE && screen == s_return_to &&
            (!s_switching_game_year || LazySingleton<GameYearManager>.Instance.GetCurrentYear() == s_desired_game_year))
        {
            s_return_to = ScreenState.NONE;
            s_switching_game_year = false;
            if (e_screen_returned_to != null)
            {
                e_screen_returned_to();
            }
        }
    }

    public static ScreenState GetScreenState()
    {
        return s_screen_state;
    }

    public static void ReturnToScreen(ScreenState screen)
    {
        s_return_to = screen;
        if (e_returning_to_screen != null)
        {
            e_returning_to_screen();
        }
    }

    public static bool ShouldReturnToScreen()
    {
        return s_switching_game_year || (s_return_to != ScreenState.NONE && s_screen_state > s_return_to);
    }

    public static ScreenState GetScreenToReturnTo()
    {
        return s_return_to;
    }

    public static void SwitchGameYearAndReturnToMainMenu(GameYearManager.GameYear year)
    {
        s_desired_game_year = year;
        s_switching_game_year = true;
        ReturnToScreen(ScreenState.MAIN_MENU);
    }

    public static bool IsSwitchingGameYear()
    {
        return s_switching_game_year;
    }

    public static GameYearManager.GameYear GetDesiredGameYear()
    {
        return s_desired_game_year;
    }

    public static void SetErrorState(ErrorState error_state)
    {
        s_error_state = error_state;
    }

    public static ErrorState GetErrorState()
    {
        return s_error_state;
    }

    public static void ClearErrorState()
    {
        s_error_state = ErrorState.NONE;
    }
}
