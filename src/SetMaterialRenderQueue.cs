/*
 * In Awake, recursively visits this object and every descendant and sets renderQueue on each
 * MeshRenderer material. A nonzero bound excludes queues at or beyond it; for example, 2000 and
 * 3000 change only queues from 2001 to 2999.
 */
using UnityEngine;

//used to break render batching where needed
internal class SetMaterialRenderQueue : MonoBehaviour
{
	[SerializeField]
	private int m_renderqueue = 0;

	[SerializeField]
	private int m_only_if_greater_than = 0;
	[SerializeField]
	private int m_only_if_less_than = 0;

	private static void Descend(GameObject go, System.Action<GameObject> f) {
		f.Invoke(go);
		for( int i = 0; i < go.transform.childCount; ++i ) {
			Descend( go.transform.GetChild( i ).gameObject, f );
		}
	}

	private void Awake()
	{
		int cnt = 0;

		Descend( this.gameObject, g => {
			var mr = g.GetComponent<MeshRenderer>();
			if ( mr == null ) return;

			// Renderer.materials returns per-renderer instances, so the shared material assets
			// stay unchanged.
			var mats = mr.materials;
			for ( int i = 0; i < mats.Length; ++i ) {
				if ( m_only_if_less_than > 0 && mats[ i ].renderQueue >= m_only_if_less_than ) continue;
				if ( m_only_if_greater_than > 0 && mats[ i ].renderQueue <= m_only_if_greater_than ) continue;

				mats[ i ].renderQueue = m_renderqueue;
				++cnt;
			}
			mr.materials = mats;
		} );
	}
}
