/*
 * Scene singleton that holds the UI parent objects (popup, screen, darkener, fader) and the movie
 * controller. On Awake it registers itself with MachUIWindowManager as the UI attach point. The
 * getters return these objects, and the two front-end methods stop and hide, or show and play, the
 * movie controller.
 */
using System.Collections;
using UnityEngine;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Types;
using DORNEMEX.UI.Elements;

namespace DORNEMEX.UI.Attach
{
    public class UI_Attach : MonoSingleton<UI_Attach>, IUIAttachPoint
    {
        [SerializeField]
        private GameObject PopupAttach;
        [SerializeField]
        private GameObject ScreenAttach;
        [SerializeField]
        private ScreenDarkener Darkener;
        [SerializeField]
        private ScreenFader Fader;
        [SerializeField]
        private UIMovieController VideoCanvasObject;

        protected override void Awake()
        {
	        base.Awake();
            MachUIWindowManager.SetUIAttachPoint(this);
        }

        public GameObject GetPopupAttachPoint()
        {
            return PopupAttach;
        }

        public GameObject GetScreenAttachPoint()
        {
            return ScreenAttach;
        }

        public GameObject GetScreenDarkenerAttachPoint()
        {
            return Darkener.gameObject;
        }

        public GameObject GetScreenFaderAttachPoint()
        {
            return Fader.gameObject;
        }

        public UIMovieController GetVideoCanvasObject()
        {
            return VideoCanvasObject;
        }

        public IEnumerator TurnOffFrontendScene()
        {
            // The controller is read through the singleton Instance. When it is null (none
            // assigned), the method yields nothing and does nothing.
            UIMovieController ui_movie = BaseMonoSingleton<UI_Attach, Attach.UI_Attach>.Instance.GetVideoCanvasObject();

            if (ui_movie != null)
            {
                // The object is deactivated only after the yielded StopMovie has completed.
                yield return ui_movie.StopMovie();
                ui_movie.gameObject.SetActive(false);
            }
        }

        public void TurnOnFrontendScene()
        {
            UIMovieController ui_movie = BaseMonoSingleton<UI_Attach, Attach.UI_Attach>.Instance.GetVideoCanvasObject();

            if (ui_movie != null)
            {
                // This is the reverse order of turning off: the object is activated before
                // PlayMovie is called on it.
                ui_movie.gameObject.SetActive(true);
                ui_movie.PlayMovie();
            }
        }
    }
}
