/*
 * Drives the whole AR scene through SceneFixture text commands and checks the visible and audible
 * results. The commands cover button presses, card on/off, waiting by frames or seconds, and raw
 * pointer down, move and up. The tests check the info panel's slide and page scroll, locale
 * switching, voice mute and replay, camera switching, help pages and the timed notice. Run notes
 * the trace length before its commands and returns only the lines printed after it, so an
 * assertion sees the audio lines that one action caused. Two tests build ARObjInfoPanel and
 * ARObjCommentaryClass by hand on a fresh UnityHost, to pin down page lookup and voice fallback
 * without the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

/// <summary>Info panel, language, voice and camera buttons, help pages, notices.</summary>
public class PanelAndVoiceTests
{
    /// <summary>
    /// Positions are read locally, in the parent's space, which is where the panel and button moves
    /// are measured.
    /// </summary>
    static float X(string name) { return SceneFixture.Find(name).transform.localPosition.x; }
    static float Y(string name) { return SceneFixture.Find(name).transform.localPosition.y; }
    static string Notice() { return SceneFixture.Get<Text>("NotifyText").text; }
    /// <summary>
    /// The title sprite's texture name identifies both the card and the locale, for example
    /// dpc_title1.
    /// </summary>
    static string Title() { return SceneFixture.Get<Image>("InfoTitle").sprite.texture.name; }
    static ARObjManager Manager() { return SceneFixture.Get<ARObjManager>("ARManager"); }

    /// <summary>Runs the commands and gives the trace lines they printed.</summary>
    static List<string> Run(params string[] lines)
    {
        int mark = SceneFixture.Trace.Count;
        SceneFixture.Run(lines);
        return SceneFixture.Since(mark);
    }

    /// <summary>The combine material's two pages and blend, as "tex1 tex2 z".</summary>
    static string Pages(Material m)
    {
        // The blend z is printed with at most three decimals, so a half page reads 0.5 and no
        // blend reads 0.
        return m.GetTexture("_PageTex1").name + " " + m.GetTexture("_PageTex2").name + " " + m.GetVector("_PageProperties").z.ToString("0.###");
    }

    static void AssertPage(string tex1, string tex2, float z)
    {
        // Reads the combine material that ARInfoPanelManager on the ARManager object draws the two
        // pages with.
        Assert.Equal(tex1 + " " + tex2 + " " + z.ToString("0.###"), Pages(SceneFixture.Get<ARInfoPanelManager>("ARManager").m_CombineMat));
    }

    [Fact]
    public void InfoPanelSlidesInScrollsSlidesOutAndClosesWhenItsCardIsLost()
    {
        SceneFixture.Start();
        // With no card found, the button only shows the notice, and InfoBg stays at its hidden x
        // of 250.
        Run("press OpenInfoButton", "frames 5");
        Assert.Equal("请扫描卡片！", Notice());
        Assert.Equal(250f, X("InfoBg"));

        // Missile is found first and DPC after it, and the panel that opens shows DPC's title and
        // pages.
        Run("card Missile on -6 0 20", "wait 2", "card DPC on 6 0 20", "wait 3", "press OpenInfoButton", "frames 3");
        // 4 frames into 0.2 s from 250 to -340 (m_MiddlePos), then 1 frame into 0.4 s on to -300.
        Assert.InRange(X("InfoBg"), -144f, -143f);
        // After three more frames the panel is in its second stage, coming back from -340 toward
        // its rest at -300.
        Run("frames 3");
        Assert.InRange(X("InfoBg"), -337f, -336f);
        Run("wait 1");
        // After a full second the slide has ended exactly at -300, and DPC's first two pages show
        // with no blend.
        Assert.Equal(-300f, X("InfoBg"));
        Assert.Equal("dpc_title0", Title());
        AssertPage("dpc_page0_0", "dpc_page0_1", 0f);

        // 480-high page: 240 pixels up is half a page; past the last page it stops there.
        Run("down 0 980 100", "move 0 980 340");
        AssertPage("dpc_page0_0", "dpc_page0_1", 0.5f);
        // Moving to 640 is 540 pixels from the press, which is 1.125 pages, so after release page
        // 1 shows blended 0.125 toward page 2.
        Run("move 0 980 640", "up 0");
        AssertPage("dpc_page0_1", "dpc_page0_2", 0.125f);
        // A further 500-pixel drag would pass the last page, so the scroll stops on page 2 with
        // that page in both slots and a blend of 0.
        Run("down 0 980 100", "move 0 980 600", "up 0");
        AssertPage("dpc_page0_2", "dpc_page0_2", 0f);

        // InfoMoveButton slides the open panel back to its hidden x of 250.
        Run("press InfoMoveButton", "wait 1");
        Assert.Equal(250f, X("InfoBg"));
        // Losing the card while the panel is open closes it, both on screen and in ARObjManager's
        // state.
        Run("press OpenInfoButton", "wait 1", "card DPC off", "wait 1");
        Assert.Equal(250f, X("InfoBg"));
        Assert.False(Manager().IsInfoPanelOpened());
    }

    [Fact]
    public void LocaleButtonsSwitchPagesTitleAndVoiceOrFallBackToTheDefault()
    {
        SceneFixture.Start();
        Run("card DPC on", "wait 3", "press OpenInfoButton", "wait 1");
        // LocaleButton1 stops the locale-0 voice and plays the locale-1 one, and it swaps the
        // title and pages.
        List<string> heard = Run("press LocaleButton1");
        Assert.Contains("audio stop dpcVoice0: dpc_voice0", heard);
        Assert.Contains("audio play dpcVoice1: dpc_voice1", heard);
        Assert.Equal("dpc_title1", Title());
        AssertPage("dpc_page1_0", "dpc_page1_1", 0f);
        // The choice is stored under the PlayerPrefs key "Locale".
        Assert.Equal(1, PlayerPrefs.GetInt("Locale"));
        Run("wait 0.5");
        // The panel stays open through the locale switch.
        Assert.True(Manager().IsInfoPanelOpened());

        // The rocket has locale 0 only.
        Assert.Contains("audio play huojianVoice0: huojian_voice0", Run("card DPC off", "card HuoJian on", "wait 3"));
        // Locale 1 is still stored, yet the rocket's title and pages are its locale-0 ones,
        // because they are the default.
        Assert.Equal("huojian_title0", Title());
        AssertPage("huojian_page0_0", "huojian_page0_1", 0f);
    }

    [Fact]
    public void VoiceButtonMutesStopVoiceButtonUnmutesReplayButtonReplays()
    {
        SceneFixture.Start();
        // With no card, VoiceButton only shows the notice and leaves the listener volume at 1.
        Run("press VoiceButton");
        Assert.Equal("请扫描卡片！", Notice());
        Assert.Equal(1f, AudioListener.volume);

        Run("card DPC on", "wait 3");
        // With DPC's voice playing, VoiceButton stops it and mutes through AudioListener.volume.
        // The two buttons then trade places: VoiceButton moves out to -200 and StopVoiceButton
        // comes in at -18.
        Assert.Equal("audio stop dpcVoice0: dpc_voice0", Run("press VoiceButton").FindLast(l => l.Contains("Voice")));
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(-200f, Y("VoiceButton"));
        Assert.Equal(-18f, Y("StopVoiceButton"));

        // The mute lasts across a change of card: the rocket's voice stays silent.
        Run("card DPC off", "card HuoJian on", "wait 3");
        Assert.Equal(0f, AudioListener.volume);

        // StopVoiceButton replays the current card's voice, restores volume 1 and swaps the
        // buttons back, with VoiceButton at -18.4.
        Assert.Contains("audio play huojianVoice0: huojian_voice0", Run("press StopVoiceButton"));
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal(-18.4f, Y("VoiceButton"));
        Assert.Equal(-200f, Y("StopVoiceButton"));

        // ReplayButton plays the current voice again a second later.
        Assert.Contains("audio play huojianVoice0: huojian_voice0", Run("wait 1", "press ReplayButton"));
    }

    [Fact]
    public void CameraButtonSwitchesDirectionAndRestartsOnlyARunningTracker()
    {
        SceneFixture.Start();
        ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        // The tracker is running, so the switch to the front camera restarts the camera and
        // tracker, and focus starts as trigger-auto.
        Run("press CameraButton");
        Assert.Equal(CameraDevice.CameraDirection.CAMERA_FRONT, CameraDevice.Instance.CurrentDirection);
        Assert.True(CameraDevice.Instance.IsStarted);
        Assert.True(tracker.IsActive);
        Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO, CameraDevice.Instance.CurrentFocusMode);
        // About 1.1 s later focus has moved on to continuous auto.
        Run("wait 1.1");
        Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.CurrentFocusMode);

        // After the tracker is stopped by hand, switching back to the rear camera leaves it
        // stopped.
        tracker.Stop();
        Run("press CameraButton");
        Assert.Equal(CameraDevice.CameraDirection.CAMERA_BACK, CameraDevice.Instance.CurrentDirection);
        Assert.False(tracker.IsActive);
    }

    [Fact]
    public void HelpButtonOpensTheModelsPageAndOperationButtonFadesThePanel()
    {
        SceneFixture.Start();
        // With no card found, CaoZuoButton leaves the help page inactive.
        Run("press CaoZuoButton", "frames 2");
        Assert.False(SceneFixture.Find("PatternPage").activeSelf);

        // Losing the card centres the DPC (id 3) and shows its help once by itself.
        Run("card DPC on", "wait 3", "card DPC off", "wait 1", "press PatternCloseButton", "frames 3");
        // Three frames after the close button the page is still partly faded. A second later it
        // has been deactivated.
        Assert.InRange(SceneFixture.Get<CanvasGroup>("PatternPage").alpha, 0.01f, 0.99f);
        Run("wait 1");
        Assert.False(SceneFixture.Find("PatternPage").activeSelf);

        // Pressing CaoZuoButton now fades the help page in, reaching full alpha within a second,
        // with the help_4 image.
        Run("press CaoZuoButton", "frames 3");
        Assert.InRange(SceneFixture.Get<CanvasGroup>("PatternPage").alpha, 0.01f, 0.99f);
        Run("wait 1");
        Assert.Equal(1f, SceneFixture.Get<CanvasGroup>("PatternPage").alpha);
        Assert.Equal("help_4", SceneFixture.Get<RawImage>("PatternImage").texture.name);

        // After ChangeButton, each help page is closed again before CaoZuoButton is pressed, and
        // it then shows help_5.
        Run("press PatternCloseButton", "wait 1", "press ChangeButton", "wait 1",
            "press PatternCloseButton", "wait 1", "press CaoZuoButton", "wait 1");
        Assert.True(SceneFixture.Find("PatternPage").activeSelf);
        Assert.Equal("help_5", SceneFixture.Get<RawImage>("PatternImage").texture.name);

        CanvasGroup operation = SceneFixture.Get<CanvasGroup>("OperationPanel");
        // OperationButton toggles the fade of OperationPanel. It is partway in after 10 frames,
        // full after a second, and back to 0 after a second press and 1.1 s.
        Run("press OperationButton", "frames 10");
        Assert.InRange(operation.alpha, 0.01f, 0.99f);
        Run("wait 1");
        Assert.Equal(1f, operation.alpha);
        Run("press OperationButton", "wait 1.1");
        Assert.Equal(0f, operation.alpha);
    }

    [Fact]
    public void NoticeShowsForItsTimeAndANewOneRestartsIt()
    {
        SceneFixture.Start();
        // The replay notice comes 1 s after the first one. At 2.5 s after the first it is still
        // shown, so the timer restarted.
        Run("press VoiceButton", "wait 1", "press ReplayButton", "wait 1.5");
        Assert.Equal("请扫描卡片！", Notice());
        Run("wait 0.6");
        // At 2.1 s after the restart the notice text has been cleared, so it lasts between 1.5 s
        // and 2.1 s.
        Assert.Equal("", Notice());
    }

    [Fact]
    public void InfoPagesAreOrderedPerLocaleClampedAndFallBackToTheDefault()
    {
        UnityHost.Reset();
        ARObjInfoPanel info = new GameObject("info").AddComponent<ARObjInfoPanel>();
        Texture2D[] tex = new Texture2D[7];
        for (int i = 0; i < tex.Length; i++)
        {
            tex[i] = new Texture2D(4, 4);
            tex[i].name = "t" + i;
        }
        // Locale 0 has t1, t2, t0 as its pages 0, 1, 2, and locale 1 has t4, t3 as its pages 0, 1.
        // Titles t5 and t6 go with locales 0 and 1.
        info.m_Pages = tex[0..5];
        info.m_PageIndex = new[] { 2, 0, 1, 1, 0 };
        info.m_LocaleIndex = new[] { 0, 0, 0, 1, 1 };
        info.m_Titles = new[] { tex[5], tex[6] };
        info.InitPages(7);

        // (locale used, page value) for a locale, a page value and a default locale.
        (int, float) Pos(int locale, float v, int defaultLocale)
        {
            int used = info.GetRollPos(locale, ref v, defaultLocale);
            return (used, v);
        }
        // Locale 0 clamps 5 to its last page, 2, and clamps -1 to 0. Locale 2 has no pages, so
        // default 1 is used and 1.5 clamps to its last page, 1. With a missing default as well the
        // result is -1 and the value is set to 0.
        Assert.Equal((0, 2f), Pos(0, 5f, 1));
        Assert.Equal((0, 0f), Pos(0, -1f, 1));
        Assert.Equal((1, 1f), Pos(2, 1.5f, 1));
        Assert.Equal((-1, 0f), Pos(2, 1.5f, 3));

        RenderTexture rt = new RenderTexture(4, 4, 0, RenderTextureFormat.ARGB32);
        Material mat = new Material();
        Vector4 props = Vector4.zero;
        Texture2D title = null;
        // Page value 1.25 in locale 0 gives page 1 (t2) blended 0.25 toward page 2 (t0), with
        // title t5.
        info.GetRollPage(0, 1.25f, ref rt, ref mat, tex[6], ref props, ref title);
        Assert.Equal("t2 t0 0.25 t5", Pages(mat) + " " + title.name);
        info.GetRollPage(1, 1f, ref rt, ref mat, tex[5], ref props, ref title);
        // Page 1 is locale 1's last page, so t3 fills both slots with no blend, and the title is
        // t6.
        Assert.Equal("t3 t3 0 t6", Pages(mat) + " " + title.name);

        // Arrays of different lengths give no locale at all.
        info.m_PageIndex = new[] { 2, 0, 1, 1 };
        info.InitPages(7);
        // With four page numbers against five pages and locales, even locale 0, which had pages
        // before, reports no content.
        Assert.False(info.HasLocaleContent(0));
    }

    [Fact]
    public void CommentaryReplaysOnlyWhenDoneOrForcedAndFallsBackToTheDefault()
    {
        UnityHost.Reset();
        UnityHost.Loading = true;
        ARObjCommentaryClass comm = new GameObject("voice").AddComponent<ARObjCommentaryClass>();
        comm.m_CommAudios = new AudioSource[2];
        for (int i = 0; i < 2; i++)
        {
            comm.m_CommAudios[i] = new GameObject("v" + i).AddComponent<AudioSource>();
            comm.m_CommAudios[i].clip = new AudioClip("c" + i, 2f);
        }
        // Source 0 is locale 1's voice and source 1 is locale 0's, and both clips are 2 s long.
        comm.m_AudioLocale = new[] { 1, 0 };
        UnityHost.Loading = false;

        // Locale 1 starts source 0 and returns 1.
        Assert.Equal(1, comm.PlayVoice(1, false, 0));
        Assert.True(comm.m_CommAudios[0].isPlaying);
        // While source 0 is still playing, a second unforced call returns 0, and a forced one
        // restarts it and returns 1.
        Assert.Equal(0, comm.PlayVoice(1, false, 0));
        Assert.Equal(1, comm.PlayVoice(1, true, 0));
        UnityHost.Step(2.1f);
        // After 2.1 s the 2-s clip has ended, so an unforced call plays it again.
        Assert.Equal(1, comm.PlayVoice(1, false, 0));

        // Locale 2 has no voice: the default's (locale 0) plays; with no default it stops.
        Assert.Equal(1, comm.PlayVoice(2, false, 0));
        Assert.True(comm.m_CommAudios[1].isPlaying);
        // Default 3 has no voice either, so the call returns -1 and stops source 1. StopVoice then
        // finds nothing playing and returns false.
        Assert.Equal(-1, comm.PlayVoice(2, false, 3));
        Assert.False(comm.m_CommAudios[1].isPlaying);
        Assert.False(comm.StopVoice());
    }

    [Fact]
    public void InfoPanelIsTheManagersOnlyMutexPanelAndRefusesDuringAFade()
    {
        SceneFixture.Start();
        ARObjManager manager = Manager();
        Run("card DPC on", "wait 3");
        // Opening returns 1, and a close asked for at once, during the fade, is refused with 0.
        Assert.Equal(1, manager.OpenInfoPanel());
        Assert.Equal(0, manager.CloseInfoPanel());
        Assert.True(manager.IsInfoPanelOpened());
        Run("wait 1");
        // CloseLocalePanel returns 0 and leaves the info panel open.
        Assert.Equal(0, manager.CloseLocalePanel());
        Assert.True(manager.IsInfoPanelOpened());
        Assert.Equal(1, manager.CloseInfoPanel());
        Assert.False(manager.IsInfoPanelOpened());
        // An open asked for straight after a close is refused, and a second later the panel sits
        // hidden at 250.
        Assert.Equal(0, manager.OpenInfoPanel());
        Run("wait 1");
        Assert.Equal(250f, X("InfoBg"));
        // An instant open puts the whole panel at its shown place, its page where it was.
        SceneFixture.Get<ARInfoPanelManager>("ARManager").OpenPanelInstant();
        Assert.Equal(-300f, X("InfoBg"));
        Assert.Equal(0f, X("InfoPanel"));
        // After the instant open, OpenInfoPanel returns 1 again.
        Assert.Equal(1, manager.OpenInfoPanel());
    }

    [Fact]
    public void CommentaryManagerKeepsTheSameSourcePlayingAndOnlyUnsetsItsOwn()
    {
        SceneFixture.Start();
        // The DPC voice is set first, then TKMK's voice, whose source holds fydVoice0.
        Run("card DPC on", "wait 3", "card DPC off", "card TKMK on", "wait 3");
        CommentaryManager voices = SceneFixture.Get<CommentaryManager>("ARManager");
        ARObjCommentaryClass dpc = SceneFixture.Find("dpcVoice0").GetComponentInParent<ARObjCommentaryClass>();
        ARObjCommentaryClass chamber = SceneFixture.Find("fydVoice0").GetComponentInParent<ARObjCommentaryClass>();

        // A forced replay restarts it; the same source again then leaves it playing.
        Assert.True(voices.ReplaySound(true));
        int mark = SceneFixture.Trace.Count;
        // Setting the source that is already current returns false, and so does unsetting a source
        // that is not current. Neither call prints an audio line.
        Assert.False(voices.SetSoundSource(chamber));
        Assert.False(voices.UnsetSoundSource(dpc));
        Assert.Empty(SceneFixture.Since(mark));
        // Switching to dpc stops the chamber's voice first, then plays DPC's.
        Assert.True(voices.SetSoundSource(dpc));
        Assert.Equal(new[] { "audio stop fydVoice0: fyd_voice0", "audio play dpcVoice0: dpc_voice0" }, SceneFixture.Since(mark));
        // Null clears the source once, and a second null changes nothing. ReplaySound then has no
        // source and returns false.
        Assert.True(voices.SetSoundSource(null));
        Assert.False(voices.SetSoundSource(null));
        Assert.False(voices.ReplaySound(true));
    }
}
