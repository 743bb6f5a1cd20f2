/*
 * Runs a cut scene's overlay. On construction it records the visuals in its list whose names start
 * with "TL_", and a LANDING scene also registers itself as the landing instance. OV_Activate
 * pauses the fade component of the "fade" package, publishes the instance through TryGlobal, snaps
 * every TL_ visual off and starts the matching cut scene activator singleton. OV_Deactivate clears
 * TryGlobal and stops that activator, and OV_Update ticks only the race intro scene. Callers show
 * or hide TL_ visuals by name and set driver focus inside them. They can also run FadeToBlack or
 * FadeFromBlack as coroutines, which animate a separate fade package until it is fully on or off.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Overlay
{
    public class CutSceneOverlay
    {
        public enum CutSceneType
        {
            LANDING,
            RACE_INTRO,
            MID
        }

        /// <summary>
        /// g_global holds the instance between OV_Activate and OV_Deactivate, and g_global_landing
        /// holds the last LANDING instance constructed. Destroy on any instance nulls both.
        /// </summary>
        private static CutSceneOverlay g_global;
        private static CutSceneOverlay g_global_landing;
        private CutSceneType m_type;
        private IVisualLibrary m_vl;
        private IEnumerable<IVisual> m_vis;
        private string[] m_names;

        private static void set_global(CutSceneOverlay c)
        {
            g_global = c;
        }

        private static void clear_global(CutSceneOverlay c)
        {
            g_global = null;
        }

        public static CutSceneOverlay TryGlobal()
        {
            return g_global;
        }

        public static CutSceneOverlay TryGlobalLanding()
        {
            return g_global_landing;
        }

        /// <summary>
        /// MID and any unlisted value fall through to the race intro scene, so RACE_INTRO and MID
        /// share one activator.
        /// </summary>
        private static DORNEMEX.ICutSceneActivator get_cutsceneactivator_for_type(CutSceneType t)
        {
            switch(t)
            {
                case CutSceneType.LANDING:
                    return global::DORNEMEX.Types.BaseSingleton<DORNEMEX.PreRaceAnimations>.Instance;
                case CutSceneType.RACE_INTRO:
                    return global::DORNEMEX.Types.BaseSingleton<DORNEMEX.RaceIntroCutScene>.Instance;
                default:
                    return global::DORNEMEX.Types.BaseSingleton<DORNEMEX.RaceIntroCutScene>.Instance;
            }
        }

        /// <summary>
        /// m_vis must be assigned before get_timeline_visual_names runs, because that walk reads
        /// it. The names are captured once here, while lookups by name re-enumerate m_vis on every
        /// call.
        /// </summary>
        public CutSceneOverlay(CutSceneType type, IVisualLibrary vl, IEnumerable<IVisual> visuals)
        {
            m_vl = vl;
            m_vis = visuals;
            m_names = get_timeline_visual_names();
            m_type = type;
            if(m_type == CutSceneType.LANDING)
            {
                g_global_landing = this;
            }
        }

        /// <summary>
        /// Nulls both static slots, whichever of them this instance occupies.
        /// </summary>
        public void Destroy()
        {
            g_global_landing = null;
            g_global = null;
        }

        public CutSceneType GetCutSceneType()
        {
            return m_type;
        }

        public string[] GetVisualNames()
        {
            // Returns the stored array itself, so a caller that writes into it changes what later
            // callers see.
            return m_names;
        }

        /// <summary>
        /// Unknown names are ignored. A matching TL_ visual is animated on or off rather than
        /// snapped.
        /// </summary>
        public void SetVisibility(string name, bool visible)
        {
            IVisual v = find_timeline_visual(name);
            if (v != null)
            {
                Framework.Global().GetVisualManager().SetVisibility(v, (visible ? Vis.On : Vis.Off), TransitionType.Animated);
            }
        }
        /// <summary>
        /// find_timeline_visual returns null for an unknown name, and that null goes straight to
        /// OverlayHelper. For a match, every selectable-driver component in the visual's hierarchy
        /// gets the same focus type.
        /// </summary>
        public void MaybeSetFocusedCar(string name, VSSelectDriver.FocusType focus_type)
        {
            IEnumerable<global::DORNEMEX.IVSSelectableDriver> selectables = OverlayHelper.GetAllComponentsFromVisualHierarchy<global::DORNEMEX.IVSSelectableDriver>(find_timeline_visual(name));
            foreach(global::DORNEMEX.IVSSelectableDriver e in selectables)
            {
                e.SetFocus(focus_type);
            }
        }

        /// <summary>
        /// Both methods return an unstarted coroutine, so nothing happens until the caller iterates
        /// it. Fading to black turns the fade visuals on, and fading from black turns them off
        /// using VSFade's default duration.
        /// </summary>
        public IEnumerator FadeToBlack(float fade_duration)
        {
            return do_internal_fade(Vis.On, fade_duration);
        }
        public IEnumerator FadeFromBlack()
        {
            return do_internal_fade(Vis.Off, VSFade.FadeDuration());
        }

        /// <summary>
        /// The order matters here. The fade component is paused first and the instance is published
        /// next. All TL_ visuals are snapped off before the activator starts, so the scene begins
        /// with none of them showing.
        /// </summary>
        public void OV_Activate()
        {
            OverlayHelper.GetComponentFromVisualPackage<global::VSFade>(m_vl["fade"]).MomentaryPause();
            set_global(this);
            force_visuals_off(m_vis);
            get_cutsceneactivator_for_type(m_type).Activate();
        }

        public void OV_Deactivate()
        {
            clear_global(this);
            get_cutsceneactivator_for_type(m_type).Deactivate();
        }

        /// <summary>
        /// Only RACE_INTRO gets a per-frame call here; LANDING and MID get none from this class.
        /// </summary>
        public void OV_Update()
        {
            if(m_type == CutSceneType.RACE_INTRO)
            {
                global::DORNEMEX.Types.BaseSingleton<global::DORNEMEX.RaceIntroCutScene>.Instance.Update();
            }
        }

        /// <summary>
        /// Null visuals and visuals with a null name count as non-timeline. Only names beginning
        /// with "TL_" count.
        /// </summary>
        private static bool is_timeline_vis(IVisual v)
        {
            if (v == null)
            {
                return false;
            }
            string name = v.GetName();
            return name != null && name.StartsWith("TL_");
        }

        /// <summary>
        /// Lazy iterator: each call walks m_vis again from the start and filters as it goes.
        /// </summary>
        private IEnumerator<IVisual> get_timeline_visuals()
        {
            IEnumerator<IVisual> e = m_vis.GetEnumerator();
            while (e.MoveNext())
            {
                if (is_timeline_vis(e.Current))
                {
                    yield return e.Current;
                }
            }
        }

        /// <summary>
        /// The capacity of 32 is only a size hint; the list still grows past it.
        /// </summary>
        private string[] get_timeline_visual_names()
        {
            IEnumerator<IVisual> visuals = get_timeline_visuals();
            List<string> names = new List<string>(32);
            while(visuals.MoveNext())
            {
                names.Add(visuals.Current.GetName());
            }
            return names.ToArray();
        }

        /// <summary>
        /// Returns the first TL_ visual whose name equals name exactly, or null. A later visual
        /// with the same name is never found.
        /// </summary>
        private IVisual find_timeline_visual(string name)
        {
            IEnumerator<IVisual> visuals = get_timeline_visuals();
            while (visuals.MoveNext())
            {
                if ((visuals.Current != null) && (visuals.Current.GetName() == name))
                {
                    return visuals.Current;
                }
            }
            return null;
        }

        /// <summary>
        /// Snaps every TL_ visual in m_vis off at once, with no animation.
        /// </summary>
        private void force_visuals_off(IEnumerable<IVisual> vis)
        {
            Framework.Global().GetVisualManager().SetVisibility(this.get_timeline_visuals(), Vis.Off, TransitionType.Instant);
        }

        /// <summary>
        /// Ends at once if the framework or its visual manager is gone. Otherwise it sets the fade
        /// component's duration and a 0.3 floor on audio level. It then starts an animated
        /// transition of every visual in the CutSceneOverlayFade package to vis, and yields frame
        /// by frame until the manager reports them all completely at vis.
        /// </summary>
        private IEnumerator do_internal_fade(Vis vis, float duration)
        {
            if (Framework.Global() == null)
            {
                yield break;
            }
            IVisualManager vm = Framework.Global().GetVisualManager();
            if (vm == null)
            {
                yield break;
            }
            IVisualPackage vp = m_vl["CutSceneOverlayFade"];
            global::VSFade f = OverlayHelper.GetComponentFromVisualPackage<global::VSFade>(vp);
            f.SetFadeDuration(duration);
            f.SetMinAudioLevel(0.3f);
            IEnumerable<IVisual> fade_ve = vp.GetVisuals();
            vm.SetVisibility(fade_ve.GetEnumerator(), vis, TransitionType.Animated);
            // The do-while means at least one frame always passes before completion is tested. The
            // loop also stops early if the framework disappears mid-fade.
            do
            {
                yield return null;
                if (Framework.Global() == null)
                {
                    yield break;
                }
            } while (!vm.IsCompletelyVis(fade_ve.GetEnumerator(), vis));

            yield break;
        }
    }
}
