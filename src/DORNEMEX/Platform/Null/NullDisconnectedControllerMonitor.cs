/*
 * Monitors no controllers: the player count is ignored and the disconnected-player query always
 * returns -1.
 */
namespace DORNEMEX.Platform.Null
{
public class NullDisconnectedControllerMonitor : IDisconnectedControllerMonitor {
    void IDisconnectedControllerMonitor.SetNumberPlayers(int num) { }
    int IDisconnectedControllerMonitor.GetDisconnectedControllerPlayerIdx() { return -1; }
}
}
