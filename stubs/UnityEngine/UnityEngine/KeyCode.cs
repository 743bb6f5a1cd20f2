// Stand-in for the engine's KeyCode: the keyboard keys that the game names, with the engine's values.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        LeftBracket = 91,
        RightBracket = 93,
        C = 99,
        D = 100,
        E = 101,
        L = 108,
        Q = 113,
        R = 114,
        T = 116,
        W = 119,
        Y = 121,
        F12 = 293
    }
}
