/*
 * On Start, instantiates a movie background prefab and parents it under the video canvas obtained
 * from UI_Attach. It then hands the prefab's IUIMoviePlayer to that controller and starts
 * playback.
 */
using UnityEngine;
using DORNEMEX.UI.Attach;
using DORNEMEX.Types;
using DORNEMEX;

public class UILoaderMovieBackground : MonoBehaviour
{
    [SerializeField] GameObject PC_movie_background;
    [SerializeField] GameObject XBox_movie_background;
    [SerializeField] GameObject PS4_movie_background;

    IUIMoviePlayer m_player;

    GameObject create_player ()
    {
        return Instantiate<GameObject>(PC_movie_background);
    }

    void Start ()
    {
        GameObject go = create_player();
        UIMovieController mc = BaseMonoSingleton<UI_Attach, UI_Attach>.Instance.GetVideoCanvasObject();
        go.transform.SetParent(mc.transform);
        // GetComponent searches the instance's root object only, so the prefab root must carry the
        // player component.
        m_player = go.GetComponent<IUIMoviePlayer>();
        mc.SetPlayer(m_player);
        mc.PlayMovie();
    }
}
