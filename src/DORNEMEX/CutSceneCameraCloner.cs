using System.Runtime;
using UnityEngine;
using DORNEMEX.Types;

namespace DORNEMEX {
    internal static class CutSceneCameraCloner
    {
        public static GameObject clone_camera(string owner_debug_name)
        {
            // -- spawn a copy of the default race camera that can be freely
            //    controlled by the specific animation timeline.
            Camera race_cam = RaceCameras.RaceCameraPackage.Instance.GetBuiltinVP1Camera();
            if (race_cam == null)
                return null; // don't use a timeline camera...
            GameObject cloned_cam_obj = UnityEngine.Object.Instantiate(race_cam.gameObject);
            cloned_cam_obj.name = $"{race_cam.name} (cloned for {owner_debug_name})";
            var race_mgic = race_cam.GetComponent<DORNEMEXCamera>();
            if (race_mgic)
            {
                // mirror the post process effects
                var cloned_mgic = cloned_cam_obj.GetComponent<DORNEMEXCamera>();
                var pfs = race_mgic.GetPostFXSettings();
                cloned_mgic.EnsureInitialized();
                cloned_mgic.SetPostFXSettings(pfs);
            }
            // -- add an animator component to the clone with a null
            //    controller.  it will be used later to play back the
            //    camera animation clip.
            if (cloned_cam_obj.GetComponent<Animator>() == null)
            {
                var anim = cloned_cam_obj.AddComponent<Animator>();
                anim.runtimeAnimatorController = null;
            }

            // -- take care so that the Rigidbody doesn't interfere with
            //    our animations...
            if (cloned_cam_obj.GetComponent<Rigidbody>() != null)
                cloned_cam_obj.GetComponent<Rigidbody>().isKinematic = true;

            // don't forget to hide it or it will interfere...
            cloned_cam_obj.SetActive(false);
            return cloned_cam_obj;
        }

		public static GameObject CloneCamera(string owner_debug_name,
                                             Transform parent_xf,
                                             Transform target_xf)
		{
            var cam_clone = clone_camera(owner_debug_name);
            if (cam_clone == null)
                return null;
			GameObject master = new GameObject($"Master of TimelineCameraProxy.{owner_debug_name}");
            // -- master and camera are justified with regard to their originals, which is important.
            master.transform.SetParent(parent_xf, false);
			cam_clone.transform.SetParent(master.transform, false);
            // Inactive, so the overrider added next gets no Awake or Update until the timeline
            // activates the master.
            master.SetActive(false);
			var cso = master.AddComponent<CutSceneCameraOverrider>();
			cso.SetCamera(cam_clone.GetComponent<Camera>());
			cso.SetTargetXf(target_xf);
            return master;
		}

        /// <summary>
        /// The master is the object to activate; it carries the CutSceneCameraOverrider.
        /// </summary>
        public static GameObject GetActivatableClone(GameObject clone)
        {
            // get the master
            return clone;
        }

        /// <summary>
        /// Relies on the layout from CloneCamera, where the camera is the master's child at index
        /// 0.
        /// </summary>
        public static GameObject GetAnimatableClone(GameObject clone)
        {
            // get the actual camera
            return clone.transform.GetChild(0).gameObject;
        }
	}
}
