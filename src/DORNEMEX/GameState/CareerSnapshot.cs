/*
 * Keeps one career picture, set from a texture and read back as a sprite, and saves it through the
 * memory card only as year-agnostic data. Year-agnostic reset, save and load are all passed to the
 * single Snapshot object. The year-dependent methods do nothing: reset is empty, save returns null
 * and load reports success.
 */
using DORNEMEX.Utility.MemCard;
using UnityEngine;

namespace DORNEMEX.GameState
{
    public class CareerSnapshot : IMemCardSavable
    {
        /// <summary>
        /// Created with the object and never replaced here, so every method below can call into it
        /// without a null check.
        /// </summary>
        private Snapshot m_snapshot = new Snapshot();
        public Sprite GetSnapshot()
        {
            return m_snapshot.GetSnapshot();
        }

        public void SetSnapshot(Texture2D t)
        {
            m_snapshot.SetSnapshot(t);
        }

        #region MemCard
        
        void IMemCardSavable.ResetSaveDataGameYearDependent()
        {
           
        }

        void IMemCardSavable.ResetSaveDataGameYearAgnostic()
        {
            m_snapshot.ResetSnapshot();
        }

        object IMemCardSavable.GetSaveDataGameYearDependent()
        {
            return null;
        }

        object IMemCardSavable.GetSaveDataGameYearAgnostic()
        {
            return m_snapshot.SaveData();
        }

        System.Collections.Generic.List<string> IMemCardSavable.GetRequiredUniqueUnlockableIds()
        {
            return null;
        }

        bool IMemCardSavable.NotifyLoadGameYearDependent(object data)
        {
            return true;
        }

        bool IMemCardSavable.NotifyLoadGameYearAgnostic(object data)
        {
            return m_snapshot.LoadData(data);
        }
        #endregion
    }
}
