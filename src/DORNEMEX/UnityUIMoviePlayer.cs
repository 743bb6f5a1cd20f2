using System.Collections;
using UnityEngine;



namespace DORNEMEX {
    
// A specialized movie player to play movies in UI. That means it doesn't have nor
// creates a camera and it expects to be plugged in to UI. It is fetching a movie
// surface (what is implemented by movie instance) and supplies actual texture to
// the rendered object. If UI designers decides to show movie, player creates a
// material with specific shader (implementation dependant) and feeds texture from
// movie instance. When UI designer decides to remove movie (for any reason) it
// supplies plain black texture and completely destroys the material. Any further
// call by UI designer to get the material to provide textures will return a
// completely black texture. If UI designers decides to play movie again, player
// creates new instance of the movie, new material and continues to workk the way
// the first time.

public class UnityUIMoviePlayer : MonoBehaviour, IUIMoviePlayer
{
    //
    // Methods
    //

    string get_movie_shader_name()
    {
        if (Application.isEditor)
        { 
            return "Unlit/UnityUIMovieShader";
        }
        else
        {
            return "Unlit/Texture";
        }
    }



    /// <summary>
    /// Calls to this are compiled out, with their arguments, unless VERBOSE is defined.
    /// </summary>
    [System.Diagnostics.Conditional("VERBOSE")]
    static void warn_verbose(string fmt, params object[] args)
    {
    }



    static Material create_movie_material(Texture tex)
    {
        // Shader.Find only finds shaders present in the build. Creating the material needs that
        // shader to resolve by name.
        Material mat = new Material(Shader.Find(MOVIE_SHADER_NAME));
        mat.mainTexture = tex;
        if (Application.isEditor)
        {
            mat.EnableKeyword("APPLY_LINEAR_TO_SRGB");
        }

        return mat;
    }



    void Start()
    {
        // The black material exists only after Start, so GetMovieMaterial called earlier returns
        // null.
        m_black_mat = create_movie_material(Texture2D.blackTexture);
    }



    /// Starts a new movie with specified name.
    IEnumerator IUIMoviePlayer.PlayMovie(string name, MoviePlayer.PlaybackFlags flags)
    {
        // A second call while an instance exists does nothing. KillPlayback or
        // TerminatePlaybackImmediately must clear m_mov first.
        if ( m_mov != null )
        {
            yield break;
        }
        m_mov = MoviePlayer.CreateRenderTextureMovie(name, null, flags);
        m_mat = create_movie_material(m_mov.GetInternalTexture());
        yield return m_mov.Play();
    }



    /// This must gently, through coroutine, wait until the movie ends by itself.
    /// If unity wants to behave properly this needs to create and use render
    /// texture for movie.
    IEnumerator IUIMoviePlayer.KillPlayback()
    {
        if ( m_mov == null )
        {
            yield break;
        }

        m_mov.Stop();
        // Waits one frame per check, and disposes only after the instance reports that it has
        // stopped.
        while ( m_mov.IsPlaying() )
        {
            yield return null;
        }
    
        m_mov.Dispose();
        m_mov = null;
    
        // Clearing both fields makes GetMovieMaterial fall back to the black material from now on.
        Destroy(m_mat);
        m_mat = null;
    }

    
    
    
    
    /// This will terminate playback on cancellations for instance
    void IUIMoviePlayer.TerminatePlaybackImmediately()
    {
        // Runs from OnDisable, where waiting in a coroutine is not possible. It therefore stops
        // and disposes within the same call.
        if ( m_mov != null )
        {
            if ( m_mov.IsPlaying() )
            {
                m_mov.Stop();
            }
            m_mov.Dispose();
            m_mov = null;
        }
        if ( m_mat != null )
        {
            Destroy(m_mat);
            m_mat = null;
        }
    }

    
    
    
    /// UI designer calls this to get material to be used for specific surface on UI.
    /// Application programmer calls this to get movie surface, if any and to use it.
    Material IUIMoviePlayer.GetMovieMaterial()
    {
        // Returns the black material when there is no movie, it is not playing, or it has no
        // texture yet. The texture is reassigned on every call.
        if ( m_mat != null && 
             m_mov != null && 
             m_mov.IsPlaying() )
        {
            Texture texture = m_mov.GetInternalTexture();
            if ( texture != null )
            {
                m_mat.mainTexture = texture;
                return m_mat;
            }
        }

        return m_black_mat;
    }
        
    
    
    bool IUIMoviePlayer.IsPlaying()
    {
        return (m_mov != null) && (m_mov.IsPlaying());
    }



    
    
    //
    // Fields
    //

    const string MOVIE_SHADER_NAME = "Hidden/UnityUIMovie";

    Material m_mat;

    Material m_black_mat;

    IMovieInstance m_mov;

}

}
