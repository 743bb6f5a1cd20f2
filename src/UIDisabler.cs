/*
 * Exposes one method that asks the UISceneWrangler singleton to disable its scene.
 */
using UnityEngine;
using DORNEMEX.Types;
using DORNEMEX.UI;

public class UIDisabler : MonoBehaviour
{
	public void DisableUI()
	{
		MonoLazySingleton<UISceneWrangler>.Instance.DisableScene();
	}
}
