using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.Rendering;
using ShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode;

using DORNEMEX.Types;
using DORNEMEX.Utility.AssetBundles;

namespace DORNEMEX {
public static class DORNEMEXResourcesHelper {
	public const string DORNEMEX_RES_LABEL = "DORNEMEXResource";
	public const string STREAMING_ASSETS_SUBDIR = "DORNEMEXResources";
	public const string DORNEMEX_RES_PREFIX = "zzzz_";

	/// <summary>
	/// Drops everything before the first "Assets/" and unifies separators, so
	/// "D:/Proj/Assets/Cars/a.prefab" hashes as "Assets/Cars/a.prefab" whatever the project root.
	/// </summary>
	static string fixup_res_path_for_hashing(string path)
	{
		if (!path.StartsWith("Assets/", StringComparison.Ordinal)) {
			int idx = path.IndexOf("Assets/", StringComparison.Ordinal);
			if (idx >= 0) {
				path = path.Substring(idx);
			}
		}
		return path.Replace('\\', '/');
	}
	public static string GetAssetBundleName(string res_path)
	{
		res_path = fixup_res_path_for_hashing(res_path);
		// We hash the directory name separate from the filename in order to
		// uniquely identify directories, but get a more human-readable name
		// from it.
		string hash = DORNEMEX.Utility.StringUtil.GetStringHash(System.IO.Path.GetDirectoryName(res_path).Replace('\\', '/'));
		// GetDirectoryName can return backslashes, hence the second Replace before hashing above.
		string filename = System.IO.Path.GetFileName(res_path);
		// Gives "zzzz_a.prefab_<hash of Assets/Cars>.rab", so same-named files in different
		// folders get different bundles.
		return String.Format("{0}{1}_{2}.rab", DORNEMEX_RES_PREFIX, filename, hash);
	}
}

#pragma warning disable 0279
/// <summary>
/// Lets callers yield the load from a coroutine. Every member forwards to the wrapped enumerator.
/// </summary>
public class DORNEMEXResourcesTask : System.Collections.IEnumerator {
	System.Collections.IEnumerator m_enum;
	public DORNEMEXResourcesTask(System.Collections.IEnumerator e) { m_enum = e; }

	public object Current {
		get { return m_enum.Current; }
	}

	public void Reset()
	{
		m_enum.Reset();
	}

	public bool MoveNext()
	{
		return m_enum.MoveNext();
	}
};
#pragma warning restore 0279

public static class DORNEMEXResources {
	// Used for debugging async loads
	static bool should_simulate_load_time()
	{
		return false;
	}

	enum LoadPolicy {
		MustLoad,
		TryLoad,
	};

	/// <summary>
	/// If the bundle is missing, this ends without calling cb under either policy. cb runs only for
	/// a non-null asset, and it runs before the bundle is unloaded.
	/// </summary>
	static System.Collections.IEnumerator asset_bundle_load_enum<T>(string ab_name, string filename, LoadPolicy lp, DORNEMEXResourcesCallback<T> cb) where T : UnityEngine.Object
	{
		ab_name = Utility.StringUtil.MakeUnityFriendlyPath(ab_name);

		if (!AssetBundleManager.AssetBundleExists(ab_name)) {
			// I think both will return no asset because we explicitly don't
			// give one to the client.
			if (lp == LoadPolicy.TryLoad) {
				yield break;
			} else {
				yield break;
			}
		}
		System.Collections.IEnumerator load_enum = AssetBundleManager.LoadBundleAsyncEnum(ab_name);
		// Drives the bundle load by hand, one yielded frame per step.
		while (load_enum.MoveNext()) { yield return null; }

		// Sets up and gets a context to load an asset into asynchronously.
		AssetBundleRequest abr = AssetBundleManager.GetAssetFromBundleAsync<T>(ab_name, filename);

		// Poor man's "IsDone." Okay because we're only doing one async op in
		// the whole frame.
		while (!abr.isDone) { yield return null; }

		if (abr.asset != null) {
			// Pass the T back over to the client
			cb.Invoke(abr.asset as T);
		}

		// We've loaded what we needed to from disk -- get rid of the bundle.
		AssetBundleManager.UnloadBundle(ab_name);
	}
	static DORNEMEXResourcesTask load_async<T>(string res_path, LoadPolicy lp, DORNEMEXResourcesCallback<T> cb) where T : UnityEngine.Object
	{
		// Split "D:/DORNEMEX/Path/To/Resources/foo.bar"
		string filename = System.IO.Path.GetFileName(res_path);
		string assetbundle_name = DORNEMEXResourcesHelper.GetAssetBundleName(res_path);
		// Path.Combine may insert a platform separator. The name is normalized again inside the
		// enumerator.
		assetbundle_name = System.IO.Path.Combine(DORNEMEXResourcesHelper.STREAMING_ASSETS_SUBDIR, assetbundle_name);

		return new DORNEMEXResourcesTask(asset_bundle_load_enum<T>(assetbundle_name, filename, lp, cb));
	}
	public static DORNEMEXResourcesTask LoadAsync<T>(string res_path, DORNEMEXResourcesCallback<T> cb) where T : UnityEngine.Object {
		return load_async(res_path, LoadPolicy.MustLoad, cb);
	}
	public static DORNEMEXResourcesTask TryLoadAsync<T>(string res_path, DORNEMEXResourcesCallback<T> cb) where T : UnityEngine.Object {
		return load_async(res_path, LoadPolicy.TryLoad, cb);
	}
}

public static class DORNEMEXUnityResources {
	/// <summary>
	/// For example, "Car" plus the year's suffix. AGNOSTIC uses whatever suffix GameYearManager
	/// gives it.
	/// </summary>
	public static string GetResourceNameForGameYear(string res_name, GameYearManager.GameYear y)
	{
		return String.Format ("{0}{1}", res_name, GameYearManager.GetYearResourceSuffix (y));
	}
	public static ResourceRequest LoadAsyncForGameYear(string res_name, GameYearManager.GameYear y)
	{
		return Resources.LoadAsync (GetResourceNameForGameYear (res_name, y));
	}
	public static ResourceRequest LoadAsyncGameYearAgnostic(string res_name)
	{
		return LoadAsyncForGameYear (res_name, GameYearManager.GameYear.AGNOSTIC);
	}
	public static ResourceRequest LoadAsync(string res_name)
	{
		return LoadAsyncForGameYear (res_name, LazySingleton<GameYearManager>.Instance.GetCurrentYear ());
	}
	/// <summary>
	/// Loads additively so open scenes stay. Roots are made persistent before the unload, or they
	/// would be destroyed with the scene.
	/// </summary>
	public static System.Collections.IEnumerator LoadAsyncResourcesFromScene(string scene)
	{
		// Load the scene
		yield return SceneManager.LoadSceneAsync (scene, LoadSceneMode.Additive);

		// Move them all to the persistent GameObject
		Scene s = SceneManager.GetSceneByName (scene);
		GameObject[] root_objects = s.GetRootGameObjects ();
		foreach (GameObject g in root_objects) {
			MonoPersister.MakePersistent (g);
		}
		yield return SceneManager.UnloadSceneAsync (s);
	}
}

/// <summary>
/// Graphics.DrawMesh draws for one frame only, so Draw must run every frame. A default-constructed
/// instance needs mesh, material and transform set first.
/// </summary>
public class SubmeshRenderer {
	// Information needed to draw this submesh
	public Mesh mesh;
	public int submesh_index;
	public Material material;
	public Transform transform;
	public int layer;
	public ShadowCastingMode shadow_casting_mode;
	public MaterialPropertyBlock property_block;

	// Blank constructor. Used when the user wants to render some mesh that's
	// not part of a skinned mesh.
	public SubmeshRenderer()
	{
		mesh = null;
		submesh_index = -1;
		material = null;
		transform = null;
		layer = 0;
		shadow_casting_mode = ShadowCastingMode.Off;
		property_block = null;
	}
	public SubmeshRenderer(GameObject obj, int submesh_index)
	{
		MeshFilter mf = obj.GetComponent<MeshFilter>();
		MeshRenderer mr = obj.GetComponent<MeshRenderer>();

		this.mesh = mf.sharedMesh;
		this.submesh_index = submesh_index;
		this.transform = obj.transform;
		this.layer = obj.layer;
		this.shadow_casting_mode = mr.shadowCastingMode;

		Material[] materials = mr.sharedMaterials;
		// Needs at least submesh_index + 1 shared materials on the renderer.
		this.material = materials[submesh_index];

		this.property_block = null;
	}
	public void Draw(Camera cam = null)
	{
		Matrix4x4 matrix = transform.localToWorldMatrix;
		// The matrix is read at draw time, so it follows the transform. A null cam draws in all
		// cameras.
		Graphics.DrawMesh(mesh, matrix, material, layer, cam, submesh_index, property_block, shadow_casting_mode);
	}
	public static SubmeshRenderer[] GetRendererForEachSubmesh(GameObject obj)
	{
		MeshFilter mf = obj.GetComponent<MeshFilter>();
		int num_submeshes = mf.sharedMesh.subMeshCount;
		SubmeshRenderer[] result = new SubmeshRenderer[num_submeshes];
		for (int i = 0; i < num_submeshes; i++) {
			result[i] = new SubmeshRenderer(obj, i);
		}
		return result;
	}
};

} // namespace DORNEMEX {
