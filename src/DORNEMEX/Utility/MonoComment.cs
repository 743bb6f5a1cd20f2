using UnityEngine;

namespace DORNEMEX.Utility
{
    // this class allows commenting in the unity prefab editor (much easier than managing
    // separate documentation
    public class MonoComment : MonoBehaviour
    {
        /// <summary>
        /// The inspector box shows at least 5 lines and grows up to 3000 before scrolling.
        /// </summary>
        [TextArea(5, 3000)]
        public string comment;
    }
}
