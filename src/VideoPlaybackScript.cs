/*
 * Plays the movie at m_path through a VideoPlayerHelper and hands its frames to callers as a Unity
 * texture. Setup is spread over frames: Start creates the player, the first Update inits and loads
 * it, and later Updates poll its status until it has loaded, then build the texture and mark it
 * prepared. The public methods start, stop, unload and report playback. GetMovieTexture must be
 * polled each frame to push frames and track state. Pausing the app tears the player down and
 * stores its position, so Update rebuilds the player and seeks back after resume.
 */
using UnityEngine;
using Vuforia;

/// <summary>
/// This script manages video playback in the local Unity game view 
/// during compile time or at runtime on device (See VideoPlaybackBehaviour 
/// or ImageTargetBehaviour for rendering playback as a texture)
/// </summary>

public class VideoPlaybackScript : MonoBehaviour
{
    /// <summary>
    /// Path handed to the player; Start requires it to be non-empty.
    /// </summary>
    public string m_path;
    private VideoPlayerHelper mVideoPlayer = null;
    private bool mIsInited = false;
    private bool mIsPrepared = false;
    private bool mAppPaused = false;

    private Texture2D mVideoTexture = null;
    [HideInInspector][SerializeField] Texture mKeyframeTexture = null;

    private VideoPlayerHelper.MediaType mMediaType;

    /// <summary>
    /// Playback position saved in OnApplicationPause and sought to when the player is prepared
    /// again.
    /// </summary>
    private float mSeekPosition = 0.0f;
    private bool isPlayableOnTexture = false;
    VideoPlayerHelper.MediaState mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;

    public int m_VideoHeight;
    public int m_VideoWidth;
    public float m_VideoLength;

    public VideoPlayerHelper VideoPlayer { get { return mVideoPlayer; } }
    public VideoPlayerHelper.MediaState CurrentState { get { return mCurrentState; } }
    public VideoPlayerHelper.MediaType MediaType { get { return mMediaType; } set { mMediaType = value; } }
    public Texture KeyframeTexture { get { return mKeyframeTexture; } set { mKeyframeTexture = value; } }

    void Start()
    {
        // An empty path disables the component, so Update never runs and the player is never
        // initialised; the player object is still created below, so the public methods find a
        // non-null player.
        if (m_path == null || m_path.Length == 0)
        {
            Debug.Log("Please set a video url in the Inspector");
            HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            mCurrentState = VideoPlayerHelper.MediaState.ERROR;
            this.enabled = false;
        }
        else
        {
            HandleStateChange(VideoPlayerHelper.MediaState.NOT_READY);
            mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;
        }

        mVideoPlayer = new VideoPlayerHelper();
        mVideoPlayer.SetFilename(m_path);
    }

    void Update()
    {
        // Init and Load both run in the same frame, and mIsInited is set even when either fails,
        // so neither is retried and later frames only poll the status.
        if (!mIsInited)
        {
            bool useMetalAPI = false;
            // Any exception while querying the Vuforia renderer falls back to the non-Metal path.
            try
            {
                useMetalAPI = (VuforiaRenderer.Instance.GetRendererAPI() == VuforiaRenderer.RendererAPI.METAL);
            }
            catch { useMetalAPI = false; }
            if (!mVideoPlayer.Init(useMetalAPI))
            {
                Debug.Log("Could not initialize video player");
                HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            }
            // Give the player some time to initialise internally
            // (Vuforia will be called as soon as possible when this is complete)

            if (!mVideoPlayer.Load(m_path, mMediaType, false, 0.0f))
            {
                Debug.Log("Could not load video '" + m_path + "' for media type " + mMediaType);
                HandleStateChange(VideoPlayerHelper.MediaState.ERROR);

            }
            mIsInited = true;
        }
        else if (!mIsPrepared)
        {
            VideoPlayerHelper.MediaState iState = mVideoPlayer.GetStatus();
            // ERROR leaves mIsPrepared false, so this branch logs again on each following frame.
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
                    // Binds the native handle of the texture just created; every prepare creates a
                    // new texture, so binding must follow each one.
                    mVideoPlayer.SetVideoTexturePtr(mVideoTexture.GetNativeTexturePtr());

                    // Seek to the last stored position
                    if (mSeekPosition > 0.0f)
                    {
                        // Zero means start from the beginning; a positive value exists only after
                        // an app pause has stored one.
                        mVideoPlayer.SeekTo(mSeekPosition);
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
            }
        }
    }


    public bool StartPlayMovie()
    {
        // Returns false until Update has inited and prepared the player, so callers must retry on
        // later frames.
        if (!mIsInited || !mIsPrepared)
        {
            return false;
        }

        // An already playing clip returns true without calling Play again.
        VideoPlayerHelper.MediaState state = mVideoPlayer.GetStatus();
        if (state == VideoPlayerHelper.MediaState.PLAYING ||
            state == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
        {
            return true;
        }

        return mVideoPlayer.Play(false, 0.0f);
    }

    public void StopPlayMovie()
    {
        // Stop and Unload only check that a player exists, so they may be called before it is
        // prepared.
        if (mVideoPlayer != null)
        {
            mVideoPlayer.Stop();
        }
    }
    public void UnloadMovie()
    {
        if (mVideoPlayer != null)
        {
            mVideoPlayer.Unload();
        }
    }
    //
    // -3:error or not ready
    // -2:stopped or ready
    // -1:reached end
    // 0:pause
    // 1:playing
    //
    public int IsPlaying()
    {
        // A missing player, or a state not listed in the mapping, gives -65535.
        if (mVideoPlayer != null)
        {
            VideoPlayerHelper.MediaState state = mVideoPlayer.GetStatus();
            if (state == VideoPlayerHelper.MediaState.PLAYING ||
                state == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
            {
                return 1;
            }
            else if (state == VideoPlayerHelper.MediaState.ERROR || state == VideoPlayerHelper.MediaState.NOT_READY)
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
        }
        return -65535;
    }

    public Texture GetMovieTexture()
    {
        // Returns null while the app is paused, so the player is not touched between pause and
        // resume.
        if (mAppPaused)
        {
            return null;
        }

        if (mIsPrepared && mIsInited)
        {
            // A texture-capable player gets the shared texture returned on every call, whatever
            // its state; otherwise null is returned and only the state is tracked.
            if (isPlayableOnTexture)
            {
                // UpdateVideoData pushes the next frame into the texture and returns the state.
                // The field is updated below only on a change.
                VideoPlayerHelper.MediaState state = mVideoPlayer.UpdateVideoData();

                if (state == VideoPlayerHelper.MediaState.PLAYING ||
                    state == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
                {
                    // Tells Unity to drop its cached render state while frames are flowing, so
                    // later Unity rendering does not rely on state the native player may have
                    // changed.
                    GL.InvalidateState();
                }

                // Set the state only if it has changed
                if (state != mCurrentState)
                {
                    // The texture returned by HandleStateChange is not used here; only
                    // mCurrentState records the change.
                    HandleStateChange(state);

                    mCurrentState = state;
                }

                // Update video texture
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

    void OnApplicationPause(bool pause)
    {
        mAppPaused = pause;

        if (!mIsInited)
        {
            return;
        }

        // Only pausing does work; on resume mIsInited is already false, so the next Update
        // re-inits and reloads from m_path.
        if (pause)
        {
            mVideoPlayer.OnPause();
            // The position must be read before Deinit frees the player's native state.
            mSeekPosition = mVideoPlayer.GetCurrentPosition();
            mVideoPlayer.Deinit();
            mIsInited = false;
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
    }

    private void InitVideoTexture(bool useMetalAPI)
    {
        if (mVideoTexture != null)
        {
            // Destroys the texture from an earlier prepare before making a new one, so
            // re-preparing after a pause does not leave the old texture alive.
            DestroyImmediate(mVideoTexture);
            mVideoTexture = null;
        }

        // Video player supports different media types and the
        // native video texture format might differ depending on
        // the underlying media type
        m_VideoWidth = mVideoPlayer.GetVideoWidth();
        m_VideoHeight = mVideoPlayer.GetVideoHeight();
        m_VideoLength = mVideoPlayer.GetLength();

        // With Metal the texture is created at the video's size in RGBA32; otherwise it starts at
        // 0 by 0 in RGB565.
        if (useMetalAPI)
        {
            mVideoTexture = new Texture2D(m_VideoWidth, m_VideoHeight, TextureFormat.RGBA32, false);
        }
        else
        {
            mVideoTexture = new Texture2D(0, 0, TextureFormat.RGB565, false);
        }

        mVideoTexture.filterMode = FilterMode.Bilinear;
        mVideoTexture.wrapMode = TextureWrapMode.Clamp;
    }

    Texture HandleStateChange(VideoPlayerHelper.MediaState newState)
    {
        // Maps a state to the texture to show: the video texture while playing or paused, else the
        // keyframe texture, or null if none is set. PLAYING_FULLSCREEN falls in the keyframe case.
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
