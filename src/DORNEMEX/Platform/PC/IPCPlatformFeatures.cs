namespace DORNEMEX.Platform.PC
{
    /// <summary>
    /// What a PC platform offers besides the common platform features: its controller manager.
    /// </summary>
    public interface IPCPlatformFeatures
    {
        PCControllerManager GetPCControllerManager();
    }
}
