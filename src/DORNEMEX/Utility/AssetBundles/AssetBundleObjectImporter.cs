using System.Collections.Generic;
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using DORNEMEX.Types;


namespace DORNEMEX.Utility.AssetBundles
{
   public class AssetBundleObjectImporter : Singleton<AssetBundleObjectImporter>
    {

   #region Member vars
        Dictionary<string, Object> m_dict = null;
        #endregion Member vars

        #region Events
        public event Action e_onObjectsImported;
        #endregion Events

        void raise_on_objects_imported()
        {
            if (e_onObjectsImported != null)
            {
                e_onObjectsImported();
            }
        }


        //Search the scene for AssetBundleObjectExporters.  Organize into names and instances in a dictonary
        public void FindExportedObjs()
        {

            m_dict = new Dictionary<string, UnityEngine.Object>();
            // FindObjectsOfType returns only active objects, so exporters on inactive GameObjects
            // are skipped.
            AssetBundleObjectExporter[] exportObjTemplates = (AssetBundleObjectExporter[])GameObject.FindObjectsOfType<AssetBundleObjectExporter>();


            foreach (AssetBundleObjectExporter exportObjTemplate in exportObjTemplates)
            {
                foreach (AssetBundleObjectExporter.ExportObjectPair exportObject in exportObjTemplate.exportObjects)
                {
                    // Add throws ArgumentException on a name already used by any exporter, which
                    // aborts the scan before the event fires.
                    m_dict.Add(exportObject.name, exportObject.obj);
                }
            }

            raise_on_objects_imported();

         }


        protected override void DestroyImpl()
        {
            m_dict = null;
        }


        // typing of rt param is done through the Object hierarchy - so we'll keep that part consistent
		// can't do this for none monobehaviour types currently
		public static T GetObject<T>(string name) where T : class
		{
			Object o = null;

			// Returns null when the importer is not instantiated, the name is unknown, or the
			// object is not a T. FindExportedObjs must have run first.
			if ( isInstantiated && Instance.m_dict.ContainsKey ( name))
				o = Instance.m_dict [ name];


			return(o as T);
		}

    }
}
