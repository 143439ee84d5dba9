// Plain stand-in for the video player plug-in that VideoPlaybackScript and VideoPlaybackScript_Alt
// drive, written for this project. It decodes nothing: a movie loads when its file exists (under
// Application.streamingAssetsPath, or the path as given), and every movie is taken as 640 x 360
// pixels, 10 seconds long. While playing, the position runs with Time.time; at the length the
// state becomes REACHED_END. Play, pause, stop and the end are traced.
using System;
using System.IO;
using UnityEngine;

public class VideoPlayerHelper
{
    public enum MediaType { ON_TEXTURE = 0, FULLSCREEN = 1 }

    /// <summary>Every loaded state is declared before NOT_READY: the scripts compare with &lt;.</summary>
    public enum MediaState { READY, PLAYING, PLAYING_FULLSCREEN, PAUSED, STOPPED, REACHED_END, NOT_READY, ERROR }

    private const int c_Width = 640;
    private const int c_Height = 360;
    private const float c_Length = 10.0f;

    private string m_Filename;
    private MediaType m_Type;
    private MediaState m_State = MediaState.NOT_READY;
    private float m_Position;
    private float m_PlayStartTime;
    private float m_PlayStartPosition;

    public bool Init(bool isMetalRendering)
    {
        return true;
    }

    public bool Deinit()
    {
        m_State = MediaState.NOT_READY;
        return true;
    }

    public bool SetFilename(string filename)
    {
        m_Filename = filename;
        return true;
    }

    /// <summary>True when the file exists; nothing of it is read or decoded.</summary>
    public bool Load(string filename, MediaType requestedType, bool playOnTextureImmediately, float seekPosition)
    {
        m_Filename = filename;
        m_Type = requestedType;
        string inAssets = Path.Combine(Application.streamingAssetsPath, filename);
        if (!File.Exists(inAssets) && !File.Exists(filename))
        {
            m_State = MediaState.ERROR;
            return false;
        }
        m_State = MediaState.READY;
        m_Position = seekPosition;
        if (playOnTextureImmediately)
        {
            Play(false, seekPosition);
        }
        return true;
    }

    public bool Unload()
    {
        m_State = MediaState.NOT_READY;
        m_Position = 0.0f;
        return true;
    }

    public bool IsPlayableOnTexture()
    {
        return m_Type != MediaType.FULLSCREEN;
    }

    public void SetVideoTexturePtr(IntPtr texturePtr)
    {
    }

    public MediaState GetStatus()
    {
        Advance();
        return m_State;
    }

    public int GetVideoWidth()
    {
        return m_State < MediaState.NOT_READY ? c_Width : 0;
    }

    public int GetVideoHeight()
    {
        return m_State < MediaState.NOT_READY ? c_Height : 0;
    }

    public float GetLength()
    {
        return m_State < MediaState.NOT_READY ? c_Length : 0.0f;
    }

    /// <summary>Plays from seekPosition; only a loaded movie plays.</summary>
    public bool Play(bool fullScreen, float seekPosition)
    {
        if (m_State >= MediaState.NOT_READY)
        {
            return false;
        }
        m_State = fullScreen ? MediaState.PLAYING_FULLSCREEN : MediaState.PLAYING;
        m_PlayStartTime = Time.time;
        m_PlayStartPosition = Mathf.Clamp(seekPosition, 0.0f, c_Length);
        m_Position = m_PlayStartPosition;
        UnityHost.Trace("video play " + m_Filename + " from " + m_Position.ToString("0.0"));
        return true;
    }

    public bool Pause()
    {
        Advance();
        if (!IsPlaying())
        {
            return false;
        }
        m_State = MediaState.PAUSED;
        UnityHost.Trace("video pause " + m_Filename);
        return true;
    }

    public bool Stop()
    {
        if (m_State >= MediaState.NOT_READY)
        {
            return false;
        }
        if (IsPlaying())
        {
            UnityHost.Trace("video stop " + m_Filename);
        }
        m_State = MediaState.STOPPED;
        m_Position = 0.0f;
        return true;
    }

    public bool SeekTo(float position)
    {
        Advance();
        m_Position = Mathf.Clamp(position, 0.0f, c_Length);
        m_PlayStartTime = Time.time;
        m_PlayStartPosition = m_Position;
        return true;
    }

    public float GetCurrentPosition()
    {
        Advance();
        return m_Position;
    }

    /// <summary>Nothing is drawn; gives the state.</summary>
    public MediaState UpdateVideoData()
    {
        return GetStatus();
    }

    public void OnPause()
    {
        Pause();
    }

    private bool IsPlaying()
    {
        return m_State == MediaState.PLAYING || m_State == MediaState.PLAYING_FULLSCREEN;
    }

    private void Advance()
    {
        if (!IsPlaying())
        {
            return;
        }
        m_Position = m_PlayStartPosition + (Time.time - m_PlayStartTime);
        if (m_Position >= c_Length)
        {
            m_Position = c_Length;
            m_State = MediaState.REACHED_END;
            UnityHost.Trace("video end " + m_Filename);
        }
    }
}
