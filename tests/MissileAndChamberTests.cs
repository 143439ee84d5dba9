/*
 * Tests entering and leaving the missile and vacuum chamber modes with SceneFixture, which runs
 * scripted input and records trace lines. ModelInCentre starts a fresh scene with the phone
 * upright and shows a card for 2.5 s and then loses it, which leaves that card's model in the
 * centre view for ChangeButton to switch from. The small helpers read a UI object's local height,
 * the mode button's label and the name of the help picture, so each test can check where the UI
 * moved to after a switch. Timed checks use wait and frames commands, and trace lines are read
 * only after a saved mark.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Entering and leaving a mode, the missile mode and the vacuum chamber with its movie.</summary>
public class MissileAndChamberTests
{
    /// <summary>Phone upright, the card seen and lost: its model is in the centre view.</summary>
    static void ModelInCentre(string card)
    {
        SceneFixture.Start();
        SceneFixture.Run("gyro 0.7071 0 0 0.7071", "card " + card + " on", "wait 2.5", "card " + card + " off", "wait 1");
    }

    static float Y(string name)
    {
        return SceneFixture.Find(name).transform.localPosition.y;
    }

    static string ModeText()
    {
        // The mode label is the Text component on the child named Text under ChangeButton.
        return SceneFixture.Find("ChangeButton").transform.Find("Text").GetComponent<Text>().text;
    }

    static string HelpPicture()
    {
        return SceneFixture.Get<RawImage>("PatternImage").texture.name;
    }

    [Fact]
    public void MissileModeFollowsTheGyroAndShowsTargetAndBomber()
    {
        ModelInCentre("Missile");
        SceneFixture.Run("press PatternCloseButton", "press OpenInfoButton", "wait 1");
        Assert.Equal(-300f, SceneFixture.Find("InfoBg").transform.localPosition.x);
        int mark = SceneFixture.Trace.Count;
        // Entering the mode stops the missile voice, hides the Body model and turns on GyroCam in
        // place of CenterCam.
        SceneFixture.Run("press ChangeButton", "frames 3");
        Assert.Contains("audio stop missileVoice0: missile_voice0", SceneFixture.Since(mark));
        Assert.False(SceneFixture.Find("Body").activeSelf);
        Assert.Equal("观看模式", ModeText());
        Assert.True(SceneFixture.Find("GyroCam").activeSelf);
        Assert.False(SceneFixture.Find("CenterCam").activeSelf);
        Assert.Equal(-500f, Y("OpenInfoButton"));
        Assert.Equal("help_1", HelpPicture());
        Assert.Equal(-210f, Y("JoyStack"));
        Assert.True(SceneFixture.Get<JoystackCc>("Joystack").enabled);
        // The target appears at the origin right away, while the bomber is only cloned later and
        // exists 0.3 s after entering.
        Assert.Equal(Vector3.zero, SceneFixture.Find("Target(Clone)").transform.position);
        Assert.Null(SceneFixture.Find("Bomber(Clone)"));

        SceneFixture.Run("wait 0.3");
        Transform bomber = SceneFixture.Find("Bomber(Clone)").transform;
        // With the phone upright the camera looks along +z, so the bomber sits 4 units ahead and
        // faces +x.
        Assert.True((bomber.position - new Vector3(0, 0, 4)).magnitude < 0.01f);
        Assert.True((bomber.forward - Vector3.right).magnitude < 0.01f);
        Assert.Equal(30f, SceneFixture.Find("UIBG").transform.localPosition.x);
        // This gyro turns the camera round to look along -z, which the next bomber placement uses.
        SceneFixture.Run("gyro 0 -0.7071 -0.7071 0", "frames 1");
        Assert.True((SceneFixture.Find("GyroCam").transform.forward - new Vector3(0, 0, -1)).magnitude < 0.01f);

        SceneFixture.Run("press PatternCloseButton", "wait 1");
        Assert.Equal(250f, SceneFixture.Find("InfoBg").transform.localPosition.x);
        SceneFixture.Run("press ChangeButton", "wait 1");
        Assert.Equal("互动模式", ModeText());
        Camera gyroCam = SceneFixture.Get<Camera>("GyroCam");
        Assert.False(gyroCam.gameObject.activeSelf);
        // Leaving restores the gyro camera's 60° field of view and identity rotation and destroys
        // the target, but only hides the bomber.
        Assert.Equal(60f, gyroCam.fieldOfView);
        Assert.Equal(Quaternion.identity, gyroCam.transform.rotation);
        Assert.True(SceneFixture.Find("CenterCam").activeSelf);
        Assert.True(SceneFixture.Find("Body").activeSelf);
        Assert.Equal(60f, Y("OpenInfoButton"));
        Assert.Equal(-124.5f, SceneFixture.Find("UIBG").transform.localPosition.x);
        Assert.Equal(-510f, Y("JoyStack"));
        Assert.Null(SceneFixture.Find("Target(Clone)"));
        Assert.False(bomber.gameObject.activeSelf);

        // Back in: the same bomber, placed along the new view; the help page does not open again.
        SceneFixture.Run("press ChangeButton", "wait 0.3");
        // Coming back reuses the hidden bomber rather than cloning a new one and places it 4 units
        // along the new -z view.
        Assert.Same(bomber.gameObject, SceneFixture.Find("Bomber(Clone)"));
        Assert.True(bomber.gameObject.activeSelf);
        Assert.True((bomber.position - new Vector3(0, 0, -4)).magnitude < 0.01f);
        Assert.False(SceneFixture.Find("PatternPage").activeSelf);

        // A bomber made again after a hide can be hidden as well.
        ARObjCloneManager clones = SceneFixture.Get<ARObjCloneManager>("CloneManager");
        clones.HideBomber();
        clones.CloneMissile();
        SceneFixture.Run("wait 0.3");
        // The second HideBomber must reach the bomber cloned by CloneMissile, so no active
        // Bomber(Clone) is left.
        clones.HideBomber();
        Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "Bomber(Clone)" && t.gameObject.activeSelf);
    }

    [Fact]
    public void ModesEndWhenACardIsSeenAndTargetsTurnHalfTheTime()
    {
        ModelInCentre("Missile");
        HashSet<float> turns = new HashSet<float>();
        for (int i = 0; i < 12; i++)
        {
            SceneFixture.Run("press ChangeButton");
            // The yaw is rounded so that float noise cannot add extra values to the set.
            turns.Add((float)System.Math.Round(SceneFixture.Find("Target(Clone)").transform.eulerAngles.y));
            SceneFixture.Run("press ChangeButton");
        }
        // If each entry picks one of the two turns with even odds, twelve tries miss one of them
        // only about 2 × 0.5^12 ≈ 0.05% of the time.
        Assert.Equal(new HashSet<float> { 0f, 35f }, turns);

        SceneFixture.Run("press ChangeButton", "wait 0.5", "card TKMK on", "wait 0.9");
        Assert.True(SceneFixture.Find("GyroCam").activeSelf);
        // The chamber shows 1 s after its card is seen; the mode ends 0.1 s after that.
        SceneFixture.Run("wait 0.17");
        Assert.True(SceneFixture.Find("GyroCam").activeSelf);
        // The card was seen 1.07 s before the first check and 1.17 s before this one, which places
        // the end of the mode after the 1 s plus 0.1 s.
        SceneFixture.Run("wait 0.1");
        Assert.False(SceneFixture.Find("GyroCam").activeSelf);
        Assert.Equal("互动模式", ModeText());
        Assert.Null(SceneFixture.Find("Target(Clone)"));
        // Once the card's model shows, ChangeButton is moved down to -450.
        Assert.Equal(-450f, Y("ChangeButton"));
    }

    [Fact]
    public void ChamberStagesRunInTurnAndTheMoviePlays()
    {
        ModelInCentre("TKMK");
        SceneFixture.Run("press ChangeButton", "wait 0.2");
        Camera gyroCam = SceneFixture.Get<Camera>("GyroCam");
        Assert.True(gyroCam.orthographic);
        // The chamber mode switches the gyro camera to orthographic with size 0.35; leaving turns
        // orthographic off again.
        Assert.Equal(0.35f, gyroCam.orthographicSize);
        Assert.Equal("help_3", HelpPicture());
        Assert.True(SceneFixture.Find("TKMKInteract(Clone)").activeSelf);
        Assert.Equal(-305f, Y("TKMKMovieButton"));

        // Btn1 is repeated at the end so that buttons[i + 1] exists for the fourth stage.
        string[] buttons = { "Btn1", "Btn2", "Btn3", "Btn4", "Btn1" };
        for (int i = 0; i < 4; i++)
        {
            // A ready button sits at 65 and drops to -90 once pressed.
            Assert.Equal(65f, Y(buttons[i]));
            SceneFixture.Run("press " + buttons[i], "wait 0.3");
            Assert.Equal(-90f, Y(buttons[i]));
            if (i < 3)
            {
                // Stages one to three show TitlePanel0 to TitlePanel2, and the fourth raises the
                // two lights instead.
                Assert.True(SceneFixture.Find("TitlePanel" + i).activeSelf);
            }
            else
            {
                Assert.True(SceneFixture.Get<Light>("light").intensity >= 4f);
                Assert.True(SceneFixture.Get<Light>("light02").intensity >= 0.5f);
            }
            // 3.7 s after a press the next button is at -90, and by 4.1 s every panel and neibu
            // are hidden again.
            SceneFixture.Run("wait 3.4");
            Assert.Equal(-90f, Y(buttons[i + 1]));
            SceneFixture.Run("wait 0.4");
            Assert.False(SceneFixture.Find("TitlePanel0").activeSelf || SceneFixture.Find("TitlePanel1").activeSelf
                || SceneFixture.Find("TitlePanel2").activeSelf || SceneFixture.Find("neibu").activeSelf);
        }
        Assert.Equal(65f, Y("Btn1"));
        // Both lights are back at zero intensity after the last stage.
        Assert.Equal(0f, SceneFixture.Get<Light>("light").intensity + SceneFixture.Get<Light>("light02").intensity);

        // The movie: panel in over 0.4 s, first frame m_SkipFrame frames after play, pause and go on.
        int mark = SceneFixture.Trace.Count;
        SceneFixture.Run("press TKMKMovieButton");
        while (!SceneFixture.Since(mark).Contains("video play movie.mp4 from 0.0"))
        {
            SceneFixture.Run("frames 1");
        }
        // The copy into MovieRT lands on the sixth frame after the play line and not on the fifth.
        SceneFixture.Run("frames 5");
        Assert.DoesNotContain("first frame copied into MovieRT", SceneFixture.Since(mark));
        SceneFixture.Run("frames 1");
        Assert.Contains("first frame copied into MovieRT", SceneFixture.Since(mark));
        SceneFixture.Run("wait 0.2");
        Assert.Equal(0f, Y("MoviePanel"));
        // Sent to the background and back, the player loads the movie again.
        SceneFixture.Run("wait 1", "press MoviePauseButton", "pause", "resume", "wait 1");
        mark = SceneFixture.Trace.Count;
        SceneFixture.Run("press MovieResumeButton", "wait 3.5");
        // After the pause and the trip to the background, play resumes from the 1.4 s position
        // that the player kept.
        Assert.Contains("video play movie.mp4 from 1.4", SceneFixture.Since(mark));
        // By 3.5 s later the movie has ended, the panel is back up at 720 and a stop line is
        // traced.
        Assert.Equal(720f, Y("MoviePanel"));
        Assert.Contains("video stop movie.mp4", SceneFixture.Since(mark));

        // Closed early, no timer is left to act later.
        SceneFixture.Run("press TKMKMovieButton", "wait 1", "press MovieCloseButton", "wait 0.5");
        // After an early close, the panel stays at 720, so no timer set by the open brings it
        // back.
        Assert.Equal(720f, Y("MoviePanel"));
        // A card seen just before the movie starts is dropped while the models are held.
        SceneFixture.Run("card Missile on", "frames 1", "press TKMKMovieButton", "wait 4.7", "card Missile off");
        // The Missile card seen one frame before the movie starts neither ends the mode nor stops
        // the movie.
        Assert.Equal(0f, Y("MoviePanel"));
        Assert.True(gyroCam.gameObject.activeSelf);

        // Leaving mid-stage resets the chamber; no stage timer fires afterwards.
        SceneFixture.Run("wait 1", "press Btn1", "wait 1", "press ChangeButton", "wait 5");
        Assert.False(SceneFixture.Find("TKMKInteract(Clone)").activeSelf);
        Assert.False(gyroCam.orthographic);
        Assert.False(SceneFixture.Find("TitlePanel0").activeSelf);
        foreach (string b in new[] { "Btn1", "Btn2", "Btn3", "Btn4" })
        {
            Assert.Equal(-90f, Y(b));
        }
        Assert.Equal(-450f, Y("TKMKMovieButton"));
    }

    [Fact]
    public void ChamberOpensAndClosesInOrderAndIgnoresTapsMidWay()
    {
        ModelInCentre("TKMK");
        Animation anim = SceneFixture.Find("tkmk").GetComponent<Animation>();
        // Back while idle has nothing to close, so idle keeps playing.
        SceneFixture.Run("press TKMKBackButton");
        Assert.True(anim.IsPlaying("tkmk_idle"));
        // Presses during the opening animation, both open and back, are ignored until it reaches
        // the open loop.
        SceneFixture.Run("press TKMKOpenButton", "wait 1", "press TKMKOpenButton", "press TKMKBackButton");
        Assert.True(anim.IsPlaying("tkmk_opening"));
        SceneFixture.Run("wait 1");
        Assert.True(anim.IsPlaying("tkmk_open"));
        // The back press 1 s in also falls during closing, so it does nothing; closing is back at
        // idle after 1.1 s.
        SceneFixture.Run("press TKMKBackButton", "wait 1", "press TKMKOpenButton");
        Assert.True(anim.IsPlaying("tkmk_closing"));
        SceneFixture.Run("wait 1.1");
        Assert.True(anim.IsPlaying("tkmk_idle"));
        // From the open loop the open button closes it too.
        SceneFixture.Run("press TKMKOpenButton", "wait 2.1", "press TKMKOpenButton");
        Assert.True(anim.IsPlaying("tkmk_closing"));
    }
}
