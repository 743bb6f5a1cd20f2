using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using NextChassis;

namespace DORNEMEX.CarManager {
    // Core class that's used for loading in a car.
    // Doesn't care what chassis is currently chosen, especially since the sim
    // loads up all the possible loaders for sim construction.
    public class CarLoader {
        const string INVALID_CAR_RESOURCE_PATH = "PhysicsPrefabs/InvalidCar";

        // Available cars, loaded in from the resource bundles.
        // Doesn't distinguish between number of models - just stores all of the cars
        // and leaves it up to higher levels of abstraction to sort it out.
        // Keys in the format [resource id] + optional pieces like _mirrored
        Dictionary<string, CarData> m_loaded_cars;
        private bool m_is_loaded = false;

        private readonly ChassisId m_chassis;
        private readonly string m_resource_id;

        private static readonly string[] MODEL_IDS = { "ford", "ford_mirrored" };


        public CarLoader ( ChassisId chassis, string resource_id ) {
            m_loaded_cars = new Dictionary<string, CarData>();
            m_resource_id = resource_id;
            m_chassis = chassis;
        }

        public ChassisId GetChassis () {
            return m_chassis;
        }

        /// <summary>
        /// Marks the loader as loaded once the bundle pass ends, even if some model assets were
        /// missing. MakeShell then falls back to the invalid-car placeholder for those models.
        /// </summary>
        public IEnumerator LoadAssets () {
            string load_string = $"Car Loader [{m_resource_id}]";
            Globals.LoadingIndicator.PushLoad( load_string );

            yield return load_assets(m_resource_id, MODEL_IDS);
            m_is_loaded = true;

            Globals.LoadingIndicator.PopLoad( load_string );
        }

        private IEnumerator load_assets (string resource_id, string[] model_ids) {
            // Names come from the resource id: id "x" reads bundle cars_x.rab and the assets
            // x_ford.asset and x_ford_mirrored.asset.
            string bundle_name = $"cars_{resource_id}.rab";
            yield return Utility.AssetBundles.AssetBundleManager.LoadBundleAsync( bundle_name );
            for (int i = 0; i < model_ids.Length; i++) {
                string model_id = model_ids[i];
                string asset_name = $"{resource_id}_{model_id}.asset";

                var req = Utility.AssetBundles.AssetBundleManager.GetAssetFromBundleAsync<BundledCarData>( bundle_name, asset_name );
                yield return req;

                var bundled_data = req.asset as BundledCarData;

                if (bundled_data != null) {
                    var cardata = ProcessCarData( bundled_data );
                    // ProcessCarData has to run first, because it copies the asset's references
                    // and uploads its LOD bytes before the asset is destroyed.
                    MonoBehaviour.DestroyImmediate( bundled_data, true );
                    // Keys are the model ids, not the asset names. Add throws on a duplicate key,
                    // so UnloadAssets must clear the dictionary before this loader loads again.
                    m_loaded_cars.Add( model_id, cardata );
                }
            }

            Utility.AssetBundles.AssetBundleManager.UnloadBundle( bundle_name );
        }

        public static CarData ProcessCarData ( BundledCarData bundled_data ) {
            var data = new CarData();
            data.shell = bundled_data.shell;
            data.blendSpheres = bundled_data.blendSpheres;

            // Some damage-car files might have been built with unsupported CarAnimatorTypes:
            var supported_list = new List<CarAnimator>();
            // Every entry yields exactly one animator, unsupported types included, so animators
            // keep the same index as animatorData.
            if (bundled_data.animatorData != null) {
                for (int i = 0; i < bundled_data.animatorData.Length; i++) {
                    var aData = bundled_data.animatorData[i];
                    var animator = MakeAnimatorFromData(aData);
                    supported_list.Add( animator );
                }
            }

            data.animators = supported_list.ToArray();

            // When lods is present, slots 0 to 3 of extra_buffers get one raw compute buffer each
            // for the LODs it holds, filled from that LOD's bytes; the other slots stay null.
            if (bundled_data.lods != null && bundled_data.lods.Length > 0) {
                for (int i = 0; i < 4 && i < bundled_data.lods.Length; i++) {
                    var bytes = bundled_data.lods[i].bytes;
                    var buffer = new ComputeBuffer( bytes.Length, sizeof( int ), ComputeBufferType.Raw );
                    buffer.SetData( bytes );
                    data.extra_buffers[i] = buffer;
                }
            }

            return data;
        }

        private static CarAnimator MakeAnimatorFromData ( CarAnimatorData aData ) {
            CarAnimator animator = null;

            switch (aData.type) {
                case CarAnimatorType.MorphingHead:
                    animator = new MorphingHeadAnimator();
                    break;
                case CarAnimatorType.MorphingSuspension:
                    animator = new MorphingSuspensionAnimator();
                    break;
                case CarAnimatorType.SkeletalSuspension:
                    animator = new SkeletalSuspensionAnimator();
                    break;
                default:
                    animator = new NullCarAnimator();
                    break;
            }

            // If this fails for any reason, it'll replace the animator with an empty one.
            if (!animator.Init( aData )) {
                animator = new NullCarAnimator();
            }

            return animator;
        }

        /// <summary>
        /// Compute buffers hold GPU memory that the garbage collector does not free, so each one is
        /// disposed here. Clearing the slot keeps a second call from disposing it again.
        /// </summary>
        private void unload_car_data ( CarData cd ) {
            if (cd == null) {
                return;
            }

            cd.shell = null;
            for (int i = 0; i < 4; i++) {
                var cb = cd.extra_buffers[i];
                if (cb != null) {
                    cb.Dispose();
                    cd.extra_buffers[i] = null;
                }
            }
        }

        public void UnloadAssets () {
            // Manual iteration allows us to explicitly dispose of all the extra buffers.
            foreach (var cd  in m_loaded_cars.Values) {
                unload_car_data( cd );
            }

            // Clearing lets a later LoadAssets add the same model keys again.
            m_loaded_cars.Clear();
            m_is_loaded = false;
        }

        public bool IsLoaded () {
            return m_is_loaded;
        }

        public GameObject MakeShell ( ManufacturerInfo manufacturer_info, bool gas_mirrored = false ) {
            string id = manufacturer_info.resourceId;
            string lookup_name = manufacturer_info.resourceId;

            // The lookup key must equal a model id, so the manufacturer's resource id has to match
            // one. For example, "ford" with gas_mirrored looks up "ford_mirrored".
            if (gas_mirrored) {
                lookup_name += "_mirrored";
            }

            if (!m_loaded_cars.TryGetValue( lookup_name, out CarData cd )) {
                // If the expected car can't be found, it returns a placeholder object
                // holding the invalid car prefab.
                var go = new GameObject();
                go.name = id;

                var invalid_prefab = Resources.Load<GameObject>( INVALID_CAR_RESOURCE_PATH );
                var invalid_instance = GameObject.Instantiate(invalid_prefab);
                invalid_instance.transform.SetParent( go.transform );

                return go;
            }

            // Filth settings come from this loader's chassis, not from the manufacturer.
            FilthSettings filth = ChassisManager.GetChassisInfo( m_chassis ).filthSettings;
            return MakeShellFromCarData( id, cd, filth );
        }

        public static GameObject MakeShellFromCarData( string name, CarData data, FilthSettings filth = null) {
            var go = new GameObject();
            go.name = name;

            // Create an instance of the car prefab.
            // Instantiate it under a helper node so that we can later wrap it in a LODGroup when applicable.
            var instance = GameObject.Instantiate( data.shell );
            instance.name = name;

            var blender = instance.GetComponent<CarBlender>();
            // A shell without a CarBlender is still built, just without damage buffers, animators,
            // blend spheres or filth.
            if (blender != null) {
                // Stuff damage buffers into the loaded prefab.
                for (CarLOD lod = CarLOD.LOD0; (int)lod < 4; lod++) {
                    blender.SetDamageBuffer( lod, data.extra_buffers[(int)lod] );
                }

                // Copy so the shared damage anims aren't changed.
                CarAnimator[] anims = new CarAnimator[data.animators.Length];
                for (int i = 0; i < anims.Length; i++) {
                    anims[i] = data.animators[i].Clone();
                }
                blender.SetAnimators( anims );
                blender.SetBlendSpheres( data.blendSpheres );
                blender.SetFilthSettings( filth );
            }

            instance.transform.SetParent( go.transform );
            return go;
        }
    }
}
