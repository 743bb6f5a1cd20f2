using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using DORNEMEX.Types;

namespace DORNEMEX.UI
{
    public static class UIGarage
    {
        /// <summary>
        /// Null before LoadGarageScene finishes and after UnloadGarageScene starts.
        /// </summary>
        private static UIGarageScene g_garage_scene_script = null;

        private const string GARAGE_SCENE = "Garage";
        /// <summary>
        /// Only the root objects of the Garage scene and their children are searched, and the first
        /// UIGarageScene found is returned. Null means none was found.
        /// </summary>
        private static UIGarageScene find_garage_ui_script()
        {
            //Find the garage instance by its scene name
            var scene = SceneManager.GetSceneByName(GARAGE_SCENE);
            //Search the root objects of the scene for the garage script.
            GameObject[] roots = scene.GetRootGameObjects();
            foreach (GameObject obj in roots)
            {
                UIGarageScene gara = obj.GetComponentInChildren<UIGarageScene>();
                if(gara != null)
                {
                    return gara;
                }
            }

            return null;
        }

        public static UIGarageScene GetGarageUIScript()
        {
            return g_garage_scene_script;
        }

        // LOADER
        public static IEnumerator LoadGarageScene()
        {           
            yield return SceneManager.LoadSceneAsync(GARAGE_SCENE, LoadSceneMode.Additive);
            // Lighting is set after the additive load finishes, once the garage scene is present.
            SetGarageLighting();
            g_garage_scene_script = find_garage_ui_script();
            // The garage starts hidden, and callers show it when needed.
            g_garage_scene_script.ToggleGarage(false);
        }

        public static IEnumerator UnloadGarageScene()
        {
            // Cleared before the unload so GetGarageUIScript returns null while the scene goes
            // away.
            g_garage_scene_script = null;
            yield return SceneManager.UnloadSceneAsync(GARAGE_SCENE);
        }

        //Garage Lighting values are set to match values displayed in the editor instead of being 0.
        //This will need to be adjusted if other scenes need similar lighting.
        public static void SetGarageLighting()
        {
            RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
            RenderSettings.ambientLight = new Color(0.5019608f, 0.5019608f, 0.5019608f);
        }
    }
}
