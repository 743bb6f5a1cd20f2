/*
 * Forwards play, stop, material and status requests to an IUIMoviePlayer supplied through
 * SetPlayer, and plays its serialized movie name looping. SetPlayer must be called first, because
 * every method, OnDisable included, dereferences the player.
 */
using System.Collections;
using UnityEngine;



namespace DORNEMEX {

public class UIMovieController : MonoBehaviour
{
    //
    // Unity callbacks
    //

    void OnDisable()
    {
        m_player.TerminatePlaybackImmediately();
    }



    //
    // Public API
    //

    public void SetPlayer(IUIMoviePlayer p)
    {
        m_player = p;
    }

    
    
    public void PlayMovie()
    {
        // The player's enumerator is run as a coroutine on this component.
        StartCoroutine(play());
    }



    public IEnumerator StopMovie()
    {
        // The enumerator is returned unstarted, so the caller has to run it.
        return m_player.KillPlayback();
    }


    
    public Material GetMovieMaterial()
    {
        return m_player.GetMovieMaterial();
    }



    public bool IsPlaying()
    {
        return m_player.IsPlaying();
    }



    //
    // Private API
    //

    IEnumerator play()
    {
        return m_player.PlayMovie(m_movieName, MoviePlayer.PlaybackFlags.LOOPING);
    }



    [SerializeField]
    string m_movieName;
    
    
    
    IUIMoviePlayer m_player;
}

}
