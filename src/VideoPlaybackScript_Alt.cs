/*
 * Loads a movie chosen at runtime through a VideoPlayerHelper and reports progress to an optional
 * callback. Update moves through three steps across frames. First it inits the player once. Next
 * it loads the path given by SetMovieName, raising LoadSuccess or LoadFailed. Last it polls until
 * the movie has loaded, builds the texture and raises ReadyToPlay with the width, height and
 * length. Playback calls share m_PausePos so a pause resumes where it stopped, and GetMovieTexture
 * must be polled each frame. UnloadMovie sends Update back to waiting for a path, and an app pause
 * tears the player down and stores a position to seek back to.
 */
using UnityEngine;
using Vuforia;

/// <summary>
/// This script manages video playback in the local Unity game view 
/// during compile time or at runtime on device (See VideoPlaybackBehaviour 
/// or ImageTargetBehaviour for rendering playback as a texture)
/// </summary>

public class VideoPlaybackScript_Alt : MonoBehaviour
{
    /// <summary>
    /// Set only through SetMovieName and cleared by UnloadMovie; while it is null or empty, Update
    /// waits at the load step.
    /// </summary>
    private string m_path;
    /// <summary>
    /// Chooses RGBA32 over RGB565 for the non-Metal texture; it has no effect when Metal is in use.
    /// </summary>
    public bool m_TrueColor = false;
    private VideoPlayerHelper mVideoPlayer = null;
    private bool mIsInited = false;
    private bool mIsPrepared = false;
    private bool mAppPaused = false;
    /// <summary>
    /// Set once Load succeeds for the current path; it gates the move from loading to preparing.
    /// </summary>
    private bool mIsLoadOK = false;

    private Texture2D mVideoTexture = null;
    [HideInInspector] [SerializeField] Texture mKeyframeTexture = null;

    private VideoPlayerHelper.MediaType mMediaType;

    private float mSeekPosition = 0.0f;
    private bool isPlayableOnTexture = false;
    VideoPlayerHelper.MediaState mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;

    [HideInInspector]
    public int m_VideoHeight;
    [HideInInspector]
    public int m_VideoWidth;
    [HideInInspector]
    public float m_VideoLength;

    public VideoPlayerHelper VideoPlayer { get { return mVideoPlayer; } }
    public VideoPlayerHelper.MediaState CurrentState { get { return mCurrentState; } }
    public VideoPlayerHelper.MediaType MediaType { get { return mMediaType; } set { mMediaType = value; } }
    public Texture KeyframeTexture { get { return mKeyframeTexture; } set { mKeyframeTexture = value; } }

    /// <summary>
    /// Only stores the path; Update loads it while mIsLoadOK is false, so a movie already loaded
    /// must be unloaded first before a new path is loaded. This overload also drops any earlier
    /// callback.
    /// </summary>
    public void SetMovieName(string filepath)
    {
        m_path = filepath;
        m_LoadFinishAction = null;
        m_PausePos = 0f;
    }


    /// <summary>
    /// Called with LoadSuccess or LoadFailed and zeros, then with ReadyToPlay and the video's
    /// width, height and length.
    /// </summary>
    private UnityEngine.Events.UnityAction<VideoPlayStat, int, int, float> m_LoadFinishAction;

    public void SetMovieName(string filepath, UnityEngine.Events.UnityAction<VideoPlayStat, int, int, float> loadResultCB)
    {
        m_path = filepath;
        m_LoadFinishAction = loadResultCB;
        m_PausePos = 0f;
    }

    /// <summary>
    /// Clearing the path, flags and callback makes Update wait at the load step until SetMovieName
    /// supplies a new path; mIsInited stays set, so the player is not re-inited.
    /// </summary>
    public void UnloadMovie()
    {
        if (mVideoPlayer != null)
        {
            mVideoPlayer.Unload();
            mIsLoadOK = false;
            mIsPrepared = false;
            m_path = null;
            m_LoadFinishAction = null;
        }
    }

    public bool StartPlayMovie()
    {
        if (!mIsInited || !mIsPrepared)
        {
            return false;
        }

        VideoPlayerHelper.MediaState state = mVideoPlayer.GetStatus();
        if (state == VideoPlayerHelper.MediaState.PLAYING ||
            state == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
        {
            return true;
        }

        // Passes the position saved by PausePlayMovie, which StopPlayMovie and SetMovieName reset
        // to 0.
        return mVideoPlayer.Play(false, m_PausePos);
    }
    //
    // -4:error
    // -3:not ready
    // -2:stopped or ready
    // -1:reached end
    // 0:pause
    // 1:playing
    //
    public int IsPlaying()
    {
        // Unlike VideoPlaybackScript, ERROR and NOT_READY get separate codes; unmatched states and
        // a missing player give -65535.
        if (mVideoPlayer != null)
        {
            VideoPlayerHelper.MediaState state = mVideoPlayer.GetStatus();
            if (state == VideoPlayerHelper.MediaState.PLAYING ||
                state == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
            {
                return 1;
            }
            else if (state == VideoPlayerHelper.MediaState.ERROR)
            {
                return -4;
            }
            else if (state == VideoPlayerHelper.MediaState.NOT_READY)
            {
                return -3;
            }
            else if (state == VideoPlayerHelper.MediaState.STOPPED || state == VideoPlayerHelper.MediaState.READY)
            {
                return -2;
            }
            else if (state == VideoPlayerHelper.MediaState.REACHED_END)
            {
                return -1;
            }
            else if (state == VideoPlayerHelper.MediaState.PAUSED)
            {
                return 0;
            }
            else
            {
                return -65535;
            }
        }
        return -65535;
    }
    public void StopPlayMovie()
    {
        if (mVideoPlayer != null)
        {
            mVideoPlayer.Stop();
            m_PausePos = 0f;
        }
    }
    public void PausePlayMovie()
    {
        if (mVideoPlayer != null)
        {
            m_PausePos = mVideoPlayer.GetCurrentPosition();
            mVideoPlayer.Pause();
            // This second read overwrites the first, so m_PausePos ends as the position reported
            // after Pause returns.
            m_PausePos = mVideoPlayer.GetCurrentPosition();
        }
    }
    private float m_PausePos;
    public Texture GetMovieTexture()
    {
        if (mAppPaused)
        {
            return null;
        }

        if (mIsPrepared && mIsInited)
        {
            if (isPlayableOnTexture)
            {
                // A texture-capable player gets the shared texture returned on every call;
                // otherwise null is returned. In both cases mCurrentState changes only when the
                // state differs.
                VideoPlayerHelper.MediaState state = mVideoPlayer.UpdateVideoData();

                if (state == VideoPlayerHelper.MediaState.PLAYING ||
                    state == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
                {
                    GL.InvalidateState();
                }

                // Set the state only if it has changed
                if (state != mCurrentState)
                {
                    HandleStateChange(state);

                    mCurrentState = state;
                }

                return mVideoTexture;
            }
            else
            {
                VideoPlayerHelper.MediaState state = mVideoPlayer.GetStatus();

                if (state == VideoPlayerHelper.MediaState.PLAYING ||
                    state == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
                {
                    GL.InvalidateState();
                }

                // Set the state only if it has changed
                if (state != mCurrentState)
                {
                    HandleStateChange(state);

                    mCurrentState = state;
                }
                return null;
            }
        }
        return null;
    }

    /// <summary>
    /// Resets the step flags before Start creates the player, so Update begins with Init.
    /// </summary>
    private void Awake()
    {
        mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;
        mIsInited = false;
        mIsPrepared = false;
        mIsLoadOK = false;
    }

    void Start()
    {
        mVideoPlayer = new VideoPlayerHelper();
    }

    void Update()
    {
        if (!mIsInited)
        {
            bool useMetalAPI = false;
            try
            {
                useMetalAPI = (VuforiaRenderer.Instance.GetRendererAPI() == VuforiaRenderer.RendererAPI.METAL);
            }
            catch { useMetalAPI = false; }

            // mIsInited is set even when Init fails, so Init is not retried; the ERROR state is
            // not stored in mCurrentState.
            if (!mVideoPlayer.Init(useMetalAPI))
            {
                HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            }

            mIsInited = true;
        }
        else if (!mIsLoadOK)
        {
            // With no path nothing happens, and the check repeats next frame.
            if (m_path != null && m_path.Length > 0)
            {
                if (mVideoPlayer.Load(m_path, mMediaType, false, 0.0f))
                {
                    mIsLoadOK = true;
                    if (m_LoadFinishAction != null)
                    {
                        m_LoadFinishAction.Invoke(VideoPlayStat.LoadSuccess, 0, 0, 0f);
                    }

                }
                else
                {
                    // A failed Load leaves mIsLoadOK false, so Load is tried again, and LoadFailed
                    // raised again, on every following frame until it succeeds or the path is
                    // cleared.
                    if (m_LoadFinishAction != null)
                    {
                        m_LoadFinishAction.Invoke(VideoPlayStat.LoadFailed, 0, 0, 0f);
                    }
                }
            }

        }
        else if (!mIsPrepared)
        {
            VideoPlayerHelper.MediaState iState = mVideoPlayer.GetStatus();
            // ERROR keeps mIsPrepared false, so it is logged again each frame and ReadyToPlay is
            // never raised.
            if (iState == VideoPlayerHelper.MediaState.ERROR)
            {
                Debug.Log("Could not load video '" + m_path + "' for media type " + mMediaType);
                HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            }
            else if (iState < VideoPlayerHelper.MediaState.NOT_READY)
            {
                bool useMetalAPI = false;
                try
                {
                    useMetalAPI = (VuforiaRenderer.Instance.GetRendererAPI() == VuforiaRenderer.RendererAPI.METAL);
                }
                catch { useMetalAPI = false; }
                InitVideoTexture(useMetalAPI);
                isPlayableOnTexture = mVideoPlayer.IsPlayableOnTexture();

                // Set the video texture as Unity Texture2D object
                if (isPlayableOnTexture)
                {
                    // Binds the newly created texture's native handle; a re-prepare after a pause
                    // creates a new texture, so it is bound again here.
                    mVideoPlayer.SetVideoTexturePtr(mVideoTexture.GetNativeTexturePtr());

                    // Seek to the last stored position
                    if (mSeekPosition > 0.0f)
                    {
                        // mSeekPosition is written in OnApplicationPause and used once, so a later
                        // prepare starts at 0.
                        mVideoPlayer.SeekTo(mSeekPosition);
                        mSeekPosition = 0.0f;
                    }
                }
                else
                {
                    // texture of the keyframe
                    iState = mVideoPlayer.GetStatus();
                    HandleStateChange(iState);
                    mCurrentState = iState;
                }

                mIsPrepared = true;
                if (null != m_LoadFinishAction)
                {
                    // The sizes come from InitVideoTexture above; when the movie is not playable
                    // on texture, mCurrentState has already been set from the status.
                    m_LoadFinishAction.Invoke(VideoPlayStat.ReadyToPlay, m_VideoWidth, m_VideoHeight, m_VideoLength);
                }
            }
        }
    }

    void OnApplicationPause(bool pause)
    {
        // Set before the init check, so GetMovieTexture returns null for the whole pause.
        mAppPaused = pause;

        if (!mIsInited)
        {
            return;
        }

        // On resume nothing happens here beyond clearing mAppPaused above.
        if (pause)
        {
            mVideoPlayer.OnPause();
            mSeekPosition = mVideoPlayer.GetCurrentPosition();
            // The position is read before Deinit tears the player down. mIsLoadOK is cleared too, so
            // after resume Update runs Init, then Load, then prepare, which seeks back to it.
            mVideoPlayer.Deinit();
            mIsInited = false;
            mIsLoadOK = false;
            mIsPrepared = false;
            HandleStateChange(VideoPlayerHelper.MediaState.NOT_READY);
            mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;
        }
    }

    void OnDestroy()
    {
        if (mVideoPlayer != null)
        {
            /* call deinit to free allocated memory inside video player */
            mVideoPlayer.Deinit();
        }
        // Also destroys the video texture, which InitVideoTexture otherwise replaces only on the
        // next prepare.
        if (mVideoTexture != null)
        {
            DestroyImmediate(mVideoTexture);
        }
    }

    private void InitVideoTexture(bool useMetalAPI)
    {
        if (mVideoTexture != null)
        {
            DestroyImmediate(mVideoTexture);
            mVideoTexture = null;
        }

        // Video player supports different media types and the
        // native video texture format might differ depending on
        // the underlying media type
        m_VideoWidth = mVideoPlayer.GetVideoWidth();
        m_VideoHeight = mVideoPlayer.GetVideoHeight();
        m_VideoLength = mVideoPlayer.GetLength();

        // Metal gets an RGBA32 texture at the video's size; otherwise the texture starts at 0 by 0
        // and m_TrueColor picks RGBA32 or RGB565.
        if (useMetalAPI)
        {
            mVideoTexture = new Texture2D(m_VideoWidth, m_VideoHeight, TextureFormat.RGBA32, false);
        }
        else if (m_TrueColor)
        {
            mVideoTexture = new Texture2D(0, 0, TextureFormat.RGBA32, false);
        }
        else
        {
            mVideoTexture = new Texture2D(0, 0, TextureFormat.RGB565, false);
        }

        mVideoTexture.filterMode = FilterMode.Bilinear;
        mVideoTexture.wrapMode = TextureWrapMode.Clamp;
    }

    /// <summary>
    /// Picks the video texture for PLAYING and PAUSED, and the keyframe texture or null for every
    /// other state; the callers here discard the result.
    /// </summary>
    Texture HandleStateChange(VideoPlayerHelper.MediaState newState)
    {
        if (newState == VideoPlayerHelper.MediaState.PLAYING || newState == VideoPlayerHelper.MediaState.PAUSED)
        {
            // Set the video texture
            return mVideoTexture;
        }
        else
        {
            // Currently fullscreen playback is supported only on Android
            // so set our keyframe here
            if (mKeyframeTexture != null)
            {
                return mKeyframeTexture;
            }
            else
            {
                return null;
            }
        }
    }
}
