/*
 * Tests drive the scene through SceneFixture. Start boots it, Run plays scripted steps (a card
 * seen or lost, waits in seconds, frame counts), and Trace logs events in order. Each test
 * restarts the scene, then reads state through Get, Find and Model, where Model gives the model
 * under the named object or null. Since(mark) limits trace checks to entries logged after a
 * recorded count.
 */
using System.Linq;
using UnityEngine;
using Vuforia;
using Xunit;

/// <summary>Start-up, scanning a card, losing it.</summary>
public class StartTests
{
    [Fact]
    public void StartUpLoadsTheDataSetAndMakesOneDummyPerCard()
    {
        SceneFixture.Start();
        Assert.True(Singleton<Toolbox>.Instance.m_bDatasetLoadFinish);
        Assert.True(SceneFixture.Get<VuforiaBehaviour>("ARCamera").enabled);

        ARObjManager manager = SceneFixture.Get<ARObjManager>("ARManager");
        // Sorting the parent names makes the check hold whatever order m_ConnectedObjScript was
        // filled in, and it requires exactly one dummy under each of the four cards.
        Assert.Equal(new[] { "DPC", "HuoJian", "Missile", "TKMK" },
            manager.m_ConnectedObjScript.Select(d => d.transform.parent.name).OrderBy(n => n).ToArray());
        // Passing true also searches inactive children, so Poster has no dummy even on a hidden
        // object.
        Assert.Empty(SceneFixture.Find("Poster").GetComponentsInChildren<ARObjDummy>(true));

        int trigger = SceneFixture.Trace.IndexOf("camera focus FOCUS_MODE_TRIGGERAUTO");
        int continuous = SceneFixture.Trace.IndexOf("camera focus FOCUS_MODE_CONTINUOUSAUTO");
        // Checking continuous > trigger also proves the continuous entry exists, and that trigger
        // focus was requested before continuous focus.
        Assert.True(trigger >= 0 && continuous > trigger);
        Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.CurrentFocusMode);

        // The dummies watch their cards: a card seen now shows its model.
        SceneFixture.Run("card Missile on", "frames 2");
        Assert.NotNull(SceneFixture.Model("Missile"));
    }

    [Fact]
    public void ScanningACardShowsItsModelAfterTheDelay()
    {
        SceneFixture.Start();
        // Trace entries logged during start-up fall before this mark, so the Since checks below
        // only see what the scan caused.
        int mark = SceneFixture.Trace.Count;
        SceneFixture.Run("card TKMK on", "wait 0.5");
        // At 0.5 s the card's delay has not run out, so only the intro particle and its sound have
        // appeared.
        Assert.Null(SceneFixture.Model("TKMK"));
        Assert.Contains("shown IntroParticle(Clone)", SceneFixture.Since(mark));
        Assert.Contains("audio play IntroParticle(Clone): intro_particle", SceneFixture.Since(mark));

        // About 1.5 s have now passed since the card was seen, which is past the delay.
        SceneFixture.Run("wait 1");
        ARObjScript model = SceneFixture.Model("TKMK");
        Assert.Equal(2, model.m_ObjID);
        Assert.True(model.m_VisbleGameObj.activeInHierarchy);
        Assert.True(model.GetComponent<Animation>().IsPlaying("fyd_idle"));
        Assert.Contains("audio play fydVoice0: fyd_voice0", SceneFixture.Since(mark));
        Assert.Contains("hidden IntroParticle(Clone)", SceneFixture.Since(mark));
        Assert.True(SceneFixture.Get<ARInfoPanelManager>("ARManager").HasContent());

        // The missile's card has no delay; with two cards seen, the last one goes to the centre.
        SceneFixture.Run("card Missile on", "frames 2");
        Assert.NotNull(SceneFixture.Model("Missile"));
        SceneFixture.Run("card TKMK off", "card Missile off", "frames 2");
        // TKMK has id 2 and Missile has id 1, so id 1 in the centre means Missile, the card seen
        // last, was picked.
        Assert.Equal(1, SceneFixture.Model("CenterModelRoot").m_ObjID);
    }

    [Fact]
    public void LosingTheCardMovesTheModelToTheCentreView()
    {
        SceneFixture.Start();
        SceneFixture.Run("card TKMK on", "wait 1.5", "card TKMK off", "frames 2");
        GameObject root = SceneFixture.Find("CenterModelRoot");
        Assert.Equal(2, SceneFixture.Model("CenterModelRoot").m_ObjID);
        Assert.True(SceneFixture.Find("CenterCam").activeSelf);
        // The cast to Vector4 adds a w of 0, so the shader's global offset must equal the root's
        // position with w set to 0.
        Assert.Equal((Vector4)root.transform.position, Shader.GetGlobalVector("_WorldCenterOffset"));
        // In the centre view the button sits at -305; it goes back to -450 once a card is seen
        // again.
        Assert.Equal(-305f, SceneFixture.Find("ChangeButton").transform.localPosition.y);
        Assert.Equal("互动模式", SceneFixture.Find("ChangeButton").transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(SceneFixture.Find("PatternPage").activeSelf);

        // Seeing a card again puts the model back and closes the centre view.
        SceneFixture.Run("card TKMK on", "wait 1.5");
        Assert.Equal(2, SceneFixture.Model("TKMK").m_ObjID);
        Assert.False(SceneFixture.Find("CenterCam").activeSelf);
        Assert.Equal(-450f, SceneFixture.Find("ChangeButton").transform.localPosition.y);

        // The help page opens the first time only, also after a restart with the same PlayerPrefs.
        string prefs = Application.persistentDataPath;
        // Restarting with the same data path keeps the stored prefs, so the second loss must not
        // reopen the help page.
        SceneFixture.Start(prefs);
        SceneFixture.Run("card TKMK on", "wait 1.5", "card TKMK off", "frames 2");
        Assert.Equal(2, SceneFixture.Model("CenterModelRoot").m_ObjID);
        Assert.False(SceneFixture.Find("PatternPage").activeSelf);
    }
}
