/*
 * Plays an intro movie into a RenderTexture and scales its RectTransform to fit the video aspect
 * inside the screen. StartPlayMovie runs PreInit, then a coroutine that retries starting playback
 * once per frame up to m_LoadWaitLimit times. Next, whether or not playback started, a timer waits
 * m_MovieLength seconds, calls DeInit and sends MoviePageCtrl back. While playing, Update blits
 * frames through m_MovieGenMat into m_RT, after skipping m_SkipFrame frames that have a texture.
 */
using UnityEngine;
using System;
using System.Collections;

public class IntroMoviePage_M : MonoBehaviour {

    public int m_ResizeMode = 2;

    public Color m_BorderColor = Color.black;
    public string m_MovieName = string.Empty;

    public float m_MovieLength = 5.0f;
    public int m_LoadWaitLimit = 100;

    public MoviePageCtrl _moviePageCtrl;
    public float m_MovieWidth;
    public float m_MovieHight;
    public Material m_MovieGenMat;
    public RenderTexture m_RT;
    private VideoPlaybackScript_Alt m_VideoTex;
    private bool m_bMoviePlaying = false;

    public int m_SkipFrame = 5;
    private int frameskip = 0;

    private float _screenAsp;
    private bool canPause = false;

    // Use this for initialization
    void Start () {
        _screenAsp = Convert.ToSingle(Screen.width) / Convert.ToSingle(Screen.height);

        FitScreen(_screenAsp);
    }
    
    // Update is called once per frame
    void Update () {
        if (m_bMoviePlaying)
        {
            Texture movieTex = m_VideoTex.GetMovieTexture();
            if (movieTex != null && frameskip <= 0)
            {
                Graphics.Blit(movieTex, m_RT, m_MovieGenMat);
            }
            else if (movieTex != null)
            {
                --frameskip;
            }
        }
    }

    /// <summary>
    /// A 4:3 video (1.333) on a 16:9 screen (1.778) gets x scale 0.75; a wider video shrinks y
    /// instead.
    /// </summary>
    private void FitScreen(float screenAsp)
    {
        float videoAsp = m_MovieWidth / m_MovieHight;
        if (videoAsp < screenAsp)
        {
            GetComponent<RectTransform>().localScale = new Vector3(
                videoAsp / screenAsp, 1, 1);
        }
        else
        {
            GetComponent<RectTransform>().localScale = new Vector3(
                1, screenAsp / videoAsp, 1);
        }
    }


    /// <summary>
    /// Unlike DeInit, this also stops coroutines, so a pending timer never calls MoviePageBack.
    /// </summary>
    public void StopMovie()
    {
        m_bMoviePlaying = false;
        canPause = false;
        m_VideoTex.StopPlayMovie();
        m_VideoTex.UnloadMovie();
        StopAllCoroutines();
    }

    public void DeInit()
    {
        m_bMoviePlaying = false;
        m_VideoTex.StopPlayMovie();
        m_VideoTex.UnloadMovie();
        //reset
        canPause = false;
    }

    /// <summary>
    /// Pausing works only between StartPlayMovie and StopMovie or DeInit.
    /// </summary>
    public void StartPauseMovie()
    {
        if (canPause)
        {
            m_VideoTex.PausePlayMovie();
        }
    }

    public void ResumeMovie()
    {

            m_VideoTex.StartPlayMovie();

    }

    public void StartPlayMovie()
    {
        PreInit();
        canPause = true;
        StartCoroutine(StartMovie(m_LoadWaitLimit));
    }

    IEnumerator MovieCoroutine(float length)
    {
        yield return new WaitForSeconds(length);
        yield return null;
        DeInit();

        _moviePageCtrl.MoviePageBack();
    }

    void PreInit()
    {
        m_RT.DiscardContents();
        frameskip = m_SkipFrame;
        // m_VideoTex is only assigned here, so StartPlayMovie must run before the other playback
        // methods.
        m_VideoTex = GetComponent<VideoPlaybackScript_Alt>();
        m_VideoTex.UnloadMovie();
        m_VideoTex.SetMovieName(m_MovieName);
    }

    IEnumerator StartMovie(int waitFrame)
    {
        int count = waitFrame;

        // Two frames pass before the first start attempt.
        yield return null;
        yield return null;

        while (count > 0)
        {
            if (m_VideoTex.StartPlayMovie())
            {
                m_bMoviePlaying = true;
                count = -1;
                break;
            }
            else
            {
                --count;
                yield return null;
            }
        }
        StartCoroutine(MovieCoroutine(m_MovieLength));

    }

}
