/*
 * Lets a scene object carry editable name–object pairs, which the importer gathers into one
 * dictionary keyed by name.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;


namespace DORNEMEX.Utility.AssetBundles
{
    public class AssetBundleObjectExporter : MonoBehaviour
    {
		//Use the custom inspector to construct this array
        public ExportObjectPair[] exportObjects = new ExportObjectPair[1];

        [Serializable]
        public class ExportObjectPair
        {
            /// <summary>
            /// A name that is repeated anywhere in the scene makes the importer's dictionary Add
            /// throw.
            /// </summary>
            public string name;
            public Object obj;
        }
    }
}
