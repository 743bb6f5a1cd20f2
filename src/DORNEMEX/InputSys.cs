using DORNEMEX.Input;
using DORNEMEX.Types;

namespace DORNEMEX
{
    public class InputSys : Singleton<InputSys>
    {
        /// <summary>
        /// Controller slots that the options keep settings for.
        /// </summary>
        public const int MAX_CONTROLLERS = 4;

        public const int MAX_PLAYERS = Consts.MAX_PLAYERS;

        /// <summary>
        /// Every call returns the one input system held by the singleton.
        /// </summary>
        public static IInputSystem Global() { return BaseSingleton<InputSys>.Instance.m_global; }

        private readonly IInputSystem m_global = new DORNEMEXInput2();
    }
}
