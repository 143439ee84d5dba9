// The phone's and the person's part: commands, one a line, standing in for the camera image (cards),
// the touch screen, the buttons, the gyro and the app going to the background.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// Drives the app from text commands: Run trims and splits a line, then passes it to the engine
/// host as touches, a gyro reading, pause events, a Vuforia card status or a button click, or
/// prints an object's state. Touches go through s_Fingers, which keeps every finger from one
/// command to the next. Finger writes one touch and runs a frame; Frames hands the sorted touches
/// to UnityHost, steps the engine, then turns each touch to Stationary or drops it once it has been
/// reported as Ended. Time moves only in whole frames of FrameTime, through frames, wait, press and
/// the finger commands, while gyro, pause, resume, card and show run no frame. Show formats what it
/// finds with Describe, Mat and the F and V helpers.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Every frame is stepped by this fixed amount, so wait rounds seconds to whole frames: "wait
    /// 1" gives round(1 / 0.0333) = 30 frames, and "wait 0.01" gives round(0.3) = 0 frames, so
    /// nothing runs.
    /// </summary>
    const float FrameTime = 1.0f / 30.0f;

    /// <summary>Where a card is placed in front of the AR camera when no place is given.</summary>
    static readonly Vector3 DefaultCardPlace = new Vector3(0.0f, 0.0f, 20.0f);

    /// <summary>The fingers on the screen, as the next frame reports them.</summary>
    static Dictionary<int, Touch> s_Fingers = new Dictionary<int, Touch>();

    /// <summary>Lifts every finger (MainScene.Build calls it).</summary>
    public static void Reset()
    {
        s_Fingers.Clear();
    }

    public static void Run(string line)
    {
        line = line.Trim();
        // Trimming comes first, so an indented "#" line is still a comment, and a line of spaces
        // is skipped.
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return;
        }
        // A null separator splits on any whitespace, and empty entries are dropped, so "tap  10
        // 20" gives three tokens. A missing argument later throws IndexOutOfRangeException, and a
        // bad number throws FormatException.
        string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        switch (a[0])
        {
            case "frames":
                Frames(int.Parse(a[1]));
                break;
            case "wait":
                Frames((int)Math.Round(F(a[1]) / FrameTime));
                break;
            case "card":
                Card(a);
                break;
            case "down":
                // "down 0 100 200" starts finger 0 at (100, 200) and runs one frame. On the
                // following frames the finger is reported as Stationary there until it is lifted.
                Finger(int.Parse(a[1]), TouchPhase.Began, new Vector2(F(a[2]), F(a[3])));
                break;
            case "move":
                Finger(int.Parse(a[1]), TouchPhase.Moved, new Vector2(F(a[2]), F(a[3])));
                break;
            case "up":
                // The finger lifts where it last was, so its delta is zero. An id that is not held
                // makes the dictionary indexer throw KeyNotFoundException.
                Finger(int.Parse(a[1]), TouchPhase.Ended, s_Fingers[int.Parse(a[1])].position);
                break;
            case "tap":
                // Takes the lowest free id: with fingers 0 and 2 held, the tap uses 1.
                int id = 0;
                while (s_Fingers.ContainsKey(id))
                {
                    id++;
                }
                // The tap takes two frames, Began and then Ended, at the same point and with zero
                // delta.
                Finger(id, TouchPhase.Began, new Vector2(F(a[1]), F(a[2])));
                Finger(id, TouchPhase.Ended, new Vector2(F(a[1]), F(a[2])));
                break;
            case "press":
                // The listeners run at once, outside any frame, and one frame then follows. No
                // touch is sent, so nothing between the finger and the button takes part.
                UnityHost.FindAny(a[1]).GetComponent<Button>().onClick.Invoke();
                Frames(1);
                break;
            case "gyro":
                // The four numbers are taken in Quaternion constructor order: x, y, z, then w. No
                // frame runs here.
                UnityHost.SetGyro(new Quaternion(F(a[1]), F(a[2]), F(a[3]), F(a[4])));
                break;
            case "pause":
                // Only the pause message is sent; the next frames command lets scripts react to
                // it.
                UnityHost.SendApplicationPause(true);
                break;
            case "resume":
                UnityHost.SendApplicationPause(false);
                break;
            case "show":
                Show(a[1]);
                break;
            default:
                throw new ArgumentException("unknown command: " + a[0]);
        }
    }

    /// <summary>Runs n frames; a finger that began or moved is then held still, one that ended is gone.</summary>
    static void Frames(int n)
    {
        // With n zero or negative, no frame runs.
        for (int i = 0; i < n; i++)
        {
            // Copies the fingers before the frame, so the loop below can change s_Fingers while
            // walking the copy.
            Touch[] touches = new List<Touch>(s_Fingers.Values).ToArray();
            // In the order the fingers are numbered, as the phone lists them (the dictionary reuses freed slots).
            Array.Sort(touches, (a, b) => a.fingerId.CompareTo(b.fingerId));
            UnityHost.SetTouches(touches);
            UnityHost.Step(FrameTime);
            // After each frame a finger that began or moved becomes Stationary with zero delta, so
            // the next frame reports it as held. A finger that ended is removed, so its Ended
            // phase is seen for exactly one frame.
            foreach (Touch t in touches)
            {
                if (t.phase == TouchPhase.Ended)
                {
                    s_Fingers.Remove(t.fingerId);
                }
                else
                {
                    // Touch is a struct, so the copy is changed and then written back into the
                    // dictionary.
                    Touch held = t;
                    held.phase = TouchPhase.Stationary;
                    held.deltaPosition = Vector2.zero;
                    s_Fingers[t.fingerId] = held;
                }
            }
        }
        UnityHost.SetTouches();
    }

    /// <summary>Finger id touches, moves or lifts at pos, for one frame.</summary>
    static void Finger(int id, TouchPhase phase, Vector2 pos)
    {
        Touch last;
        // A finger that is already held measures its delta from its last position: finger 0 at
        // (100, 200), then "move 0 130 180", gives a delta of (30, -20). A new finger uses pos, so
        // its first delta is zero.
        Vector2 from = s_Fingers.TryGetValue(id, out last) ? last.position : pos;
        Touch t = new Touch();
        t.fingerId = id;
        t.phase = phase;
        t.position = pos;
        t.deltaPosition = pos - from;
        // Replaces any held state, so "down" on a finger that is already held starts it again as
        // Began.
        s_Fingers[id] = t;
        Frames(1);
    }

    /// <summary>card NAME on [X Y Z] / card NAME off: what the camera sees of that card.</summary>
    static void Card(string[] a)
    {
        TrackableBehaviour card = null;
        // Scans every trackable. If two have the same name, the last one wins.
        foreach (TrackableBehaviour tb in TrackerManager.Instance.GetStateManager().GetTrackableBehaviours())
        {
            if (tb.TrackableName == a[1])
            {
                card = tb;
            }
        }
        if (card == null)
        {
            throw new ArgumentException("no card " + a[1] + " in the loaded data sets");
        }
        // Any third word other than "on" turns the card off. With no third word, this line throws
        // IndexOutOfRangeException.
        if (a[2] == "on")
        {
            // X Y Z are used only when all three are given. "card A on 1 2" has five tokens and
            // falls back to DefaultCardPlace without an error.
            Vector3 place = a.Length >= 6 ? new Vector3(F(a[3]), F(a[4]), F(a[5])) : DefaultCardPlace;
            // GameObject.Find returns only active objects. If ARCamera is inactive or missing, the
            // next line throws NullReferenceException.
            Transform cam = GameObject.Find("ARCamera").transform;
            // The place is in the camera's own space, so the default puts the card 20 units
            // straight ahead of wherever the camera points, facing the same way as the camera.
            card.transform.position = cam.TransformPoint(place);
            card.transform.rotation = cam.rotation;
            card.SetStatus(TrackableBehaviour.Status.TRACKED);
        }
        else
        {
            card.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
        }
    }

    /// <summary>Prints what a person could see of the object NAME.</summary>
    static void Show(string name)
    {
        GameObject go = UnityHost.FindAny(name);
        if (go == null)
        {
            throw new ArgumentException("no object " + name);
        }
        Transform t = go.transform;
        // activeSelf and activeInHierarchy differ when the object is on but a parent is off.
        Console.WriteLine(name + ": activeSelf " + go.activeSelf + ", activeInHierarchy " + go.activeInHierarchy);
        // These are world values: eulerAngles and lossyScale include every parent's rotation and
        // scale.
        Console.WriteLine("  position " + V(t.position) + ", rotation " + V(t.eulerAngles) + ", scale " + V(t.lossyScale));
        // Components are printed in the order GetComponents returns them. Those Describe gives
        // null for are left out.
        foreach (Component c in go.GetComponents<Component>())
        {
            string s = Describe(c);
            if (s != null)
            {
                Console.WriteLine("  " + s);
            }
        }
    }

    /// <summary>
    /// The first matching type wins, so order matters: the Behaviour test comes last, so a disabled
    /// Text or Camera is still printed by its own branch and not as "disabled". Transform and any
    /// enabled script not listed give null.
    /// </summary>
    static string Describe(Component c)
    {
        if (c is RectTransform)
        {
            return "RectTransform localPosition " + V(((RectTransform)c).localPosition);
        }
        if (c is Text)
        {
            return "Text \"" + ((Text)c).text + "\"";
        }
        if (c is CanvasGroup)
        {
            return "CanvasGroup alpha " + F(((CanvasGroup)c).alpha) + ", interactable " + ((CanvasGroup)c).interactable;
        }
        if (c is Image)
        {
            Sprite sprite = ((Image)c).sprite;
            return "Image " + (sprite != null ? sprite.texture.name : "(none)");
        }
        if (c is RawImage)
        {
            Texture tex = ((RawImage)c).texture;
            return "RawImage " + (tex != null ? tex.name : "(none)");
        }
        if (c is AudioSource)
        {
            AudioSource a = (AudioSource)c;
            return "AudioSource " + (a.isPlaying ? "playing " : "stopped ") + (a.clip != null ? a.clip.name : "(no clip)")
                + (a.isPlaying ? " at " + F(a.time) : "");
        }
        if (c is Animation)
        {
            string s = "Animation";
            // Lists every state that is playing. With none playing, the result is just
            // "Animation".
            foreach (AnimationState state in (Animation)c)
            {
                if (state.enabled)
                {
                    s += " playing " + state.name + " at " + F(state.time);
                }
            }
            return s;
        }
        if (c is Animator)
        {
            Animator an = (Animator)c;
            // Only layer 0 is read.
            AnimatorStateInfo info = an.GetCurrentAnimatorStateInfo(0);
            return "Animator enabled " + an.enabled + ", normalizedTime " + F(info.normalizedTime);
        }
        if (c is Camera)
        {
            Camera cam = (Camera)c;
            return "Camera enabled " + cam.enabled + ", orthographic " + cam.orthographic + ", fieldOfView " + F(cam.fieldOfView)
                + ", orthographicSize " + F(cam.orthographicSize);
        }
        if (c is Renderer)
        {
            Renderer r = (Renderer)c;
            return "Renderer enabled " + r.enabled + ", " + Mat(r.sharedMaterial);
        }
        if (c is Light)
        {
            return "Light intensity " + F(((Light)c).intensity);
        }
        if (c is ParticleSystem)
        {
            return "ParticleSystem playing " + ((ParticleSystem)c).isPlaying;
        }
        if (c is TrackableBehaviour)
        {
            return "TrackableBehaviour " + ((TrackableBehaviour)c).CurrentStatus;
        }
        if (c is VideoPlaybackScript)
        {
            Texture movie = ((VideoPlaybackScript)c).GetMovieTexture();
            return "VideoPlaybackScript enabled " + ((VideoPlaybackScript)c).enabled + ", IsPlaying " + ((VideoPlaybackScript)c).IsPlaying()
                + ", texture " + (movie != null ? "shown" : "(none)");
        }
        if (c is ARInfoPanelManager)
        {
            return "ARInfoPanelManager page " + Mat(((ARInfoPanelManager)c).m_CombineMat);
        }
        // Any other component is printed only when it is a disabled Behaviour, and then by its
        // type name.
        if (c is Behaviour && !((Behaviour)c).enabled)
        {
            return c.GetType().Name + " disabled";
        }
        return null;
    }

    /// <summary>A material's name, colour and the textures the scripts set.</summary>
    static string Mat(Material m)
    {
        if (m == null)
        {
            return "no material";
        }
        string s = "material " + m.name + " color (" + F(m.color.r) + ", " + F(m.color.g) + ", " + F(m.color.b) + ", " + F(m.color.a) + ")";
        // Only the textures that are set are listed, so a fresh material shows just its name and
        // colour.
        foreach (string prop in new string[] { "_MainTex", "_PageTex1", "_PageTex2" })
        {
            Texture tex = m.GetTexture(prop);
            if (tex != null)
            {
                s += ", " + prop + " " + tex.name;
            }
        }
        Vector4 pp = m.GetVector("_PageProperties");
        // A zero vector counts as unset and is left out. Of _PageProperties only z is printed, and
        // of _UVClipValue only x and y.
        if (pp != Vector4.zero)
        {
            s += ", _PageProperties.z " + F(pp.z);
        }
        Vector4 uv = m.GetVector("_UVClipValue");
        if (uv != Vector4.zero)
        {
            s += ", _UVClipValue (" + F(uv.x) + ", " + F(uv.y) + ")";
        }
        return s;
    }

    static float F(string s)
    {
        // Invariant culture keeps "0.5" valid on any machine locale. "0,5" throws FormatException.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static string F(float f)
    {
        // Up to two decimals, with trailing zeros dropped: 0.333 prints as "0.33", 2.0 as "2" and
        // 1.5 as "1.5".
        return f.ToString("0.##", CultureInfo.InvariantCulture);
    }

    static string V(Vector3 v)
    {
        return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";
    }
}
