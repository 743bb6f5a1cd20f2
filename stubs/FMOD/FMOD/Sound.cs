// Stand-in for an FMOD sound: a handle to a sound the core system created and will never play.
namespace FMOD
{
    public struct Sound
    {
        public global::System.IntPtr handle;

        public RESULT release()
        {
            if (HandleTable.Get<SoundState>(handle) == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            HandleTable.Remove(handle);
            return RESULT.OK;
        }
    }
}
