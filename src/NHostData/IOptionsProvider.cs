/*
 * Reads controller, player and game options by item name, and each getter also receives the
 * caller's current value of the same type.
 */
namespace NHostData {
    public interface IOptionsProvider
    {
        float GetControllerReal(int controller_idx, string item, float current_value);
        bool GetControllerBool(int controller_idx, string item, bool current_value);
        bool GetPlayerBool(int player_idx, string item, bool current_value);
        bool GetGameBool(string item, bool current_value);
    }
}
