/*
 * Covers scene scripts that run by themselves and the handling of pause and resume. These are the
 * two video players, the hex byte serializer, the UV clip materials, the DPC marker and line
 * animations, and the waypoint router. Scene tests use SceneFixture commands such as pause,
 * resume, frames and wait, and read the trace it records. The routing tests build PathNodeManager
 * graphs by hand and run one frame after building. They then compare ComputeRoute and
 * GenRouteCoroutine results with routes worked out from the node positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;
using Xunit;

/// <summary>The scripts no other script calls, and pause handling.</summary>
public class StandaloneScriptsTests
{
    [Fact]
    public void VideoPlayerLoadsByItselfPlaysAndKeepsItsPlaceOverAPause()
    {
        SceneFixture.Start();
        VideoPlaybackScript video = SceneFixture.Get<VideoPlaybackScript>("VideoPlayer");
        // IsPlaying gives -2 while the movie is loaded but not yet played, and 1 once it plays.
        Assert.Equal(-2, video.IsPlaying());
        Assert.NotNull(video.GetMovieTexture());
        Assert.True(video.StartPlayMovie());
        Assert.Equal(1, video.IsPlaying());
        // The trace shows playback starting at position 0.0.
        Assert.Contains("video play movie.mp4 from 0.0", SceneFixture.Trace);

        // After 3 s, a pause drops the movie texture and IsPlaying turns to -3.
        SceneFixture.Run("wait 3", "pause");
        Assert.Null(video.GetMovieTexture());
        Assert.Equal(-3, video.IsPlaying());
        // Two frames after resume the texture is back, IsPlaying is -2 again, and the position is
        // still about 3.0 s.
        SceneFixture.Run("resume", "frames 2");
        Assert.Equal(-2, video.IsPlaying());
        Assert.Equal(3.0f, video.VideoPlayer.GetCurrentPosition(), 1);
        Assert.NotNull(video.GetMovieTexture());
        video.VideoPlayer.Pause();
        // StartPlayMovie succeeds from a paused player, and pausing again makes IsPlaying give 0.
        Assert.True(video.StartPlayMovie());
        video.VideoPlayer.Pause();
        Assert.Equal(0, video.IsPlaying());
    }

    [Fact]
    public void VideoIsNotReadyBeforeItIsPreparedAndAnEmptyPathDisablesIt()
    {
        SceneFixture.Start();
        VideoPlaybackScript video = new GameObject("Video2").AddComponent<VideoPlaybackScript>();
        // m_path is set right after AddComponent, before any frame has run.
        video.m_path = "movie.mp4";
        VideoPlaybackScript missing = new GameObject("Video3").AddComponent<VideoPlaybackScript>();
        missing.m_path = "none.mp4";
        VideoPlaybackScript empty = new GameObject("Video4").AddComponent<VideoPlaybackScript>();
        int mark = SceneFixture.Trace.Count;
        SceneFixture.Run("frames 1");
        // One frame is not enough, so StartPlayMovie refuses and there is no texture yet. After a
        // second frame it plays.
        Assert.False(video.StartPlayMovie());
        Assert.Null(video.GetMovieTexture());
        SceneFixture.Run("frames 1");
        Assert.True(video.StartPlayMovie());
        // A file that cannot be loaded gives -3 and refuses to play, and it logs the
        // could-not-load line.
        Assert.Equal(-3, missing.IsPlaying());
        Assert.False(missing.StartPlayMovie());
        Assert.Contains("log: Could not load video 'none.mp4' for media type ON_TEXTURE", SceneFixture.Since(mark));
        Assert.Contains("log: Please set a video url in the Inspector", SceneFixture.Since(mark));
        // The script with no path logs a request for a URL and disables itself.
        Assert.False(empty.enabled);
        Assert.Equal(-3, empty.IsPlaying());
    }

    [Fact]
    public void MoviePanelPlayerReportsLoadAndReadyOrFailure()
    {
        SceneFixture.Start();
        VideoPlaybackScript_Alt alt = SceneFixture.Get<VideoPlaybackScript_Alt>("MoviePanel");
        List<string> calls = new List<string>();
        // The callback receives a status, a width, a height and a length.
        alt.SetMovieName("none.mp4", (stat, w, h, len) => calls.Add(stat + " " + w + " " + h + " " + len));
        SceneFixture.Run("frames 1");
        // A missing file gives exactly one LoadFailed callback, with zeros.
        Assert.Equal(new[] { "LoadFailed 0 0 0" }, calls);

        calls.Clear();
        alt.SetMovieName("movie.mp4", (stat, w, h, len) => calls.Add(stat + " " + w + " " + h + " " + len));
        SceneFixture.Run("frames 3");
        // Over three frames a good file reports LoadSuccess, then ReadyToPlay at 640 by 360 with a
        // length of 10.
        Assert.Equal(new[] { "LoadSuccess 0 0 0", "ReadyToPlay 640 360 10" }, calls);

        // Back from the background it goes on at its place; a movie set after that starts at 0.
        alt.StartPlayMovie();
        SceneFixture.Run("wait 2", "pause", "resume", "frames 3");
        Assert.Equal(2f, alt.VideoPlayer.GetCurrentPosition(), 1);
        // This second SetMovieName passes no callback.
        alt.UnloadMovie();
        alt.SetMovieName("movie.mp4");
        SceneFixture.Run("frames 3");
        Assert.Equal(0f, alt.VideoPlayer.GetCurrentPosition());
    }

    [Fact]
    public void ByteSerializatorWritesUpperCaseHexAndReadsEitherCase()
    {
        ByteSerializator s = new ByteSerializator();
        // Each byte becomes two uppercase hex digits, in order.
        Assert.Equal("0A00FF3F", s.Serialization(new byte[] { 0x0A, 0x00, 0xFF, 0x3F }));
        // Reading accepts either case.
        Assert.Equal(new byte[] { 0x0A, 0x00, 0xFF, 0x3F }, s.Deserialization("0a00Ff3F"));
        // An empty string gives an empty array, while an odd length or a non-hex digit throws
        // InvalidCastException.
        Assert.Empty(s.Deserialization(""));
        Assert.Throws<InvalidCastException>(() => s.Deserialization("0A0"));
        Assert.Throws<InvalidCastException>(() => s.Deserialization("0G"));
    }

    [Fact]
    public void UVClipPlaneSendsItsClipValuesEveryFrame()
    {
        SceneFixture.Start();
        Material mat = SceneFixture.Find("UVClipPlane").GetComponent<Renderer>().sharedMaterial;
        // Before any change the vector holds 0.5 and 1 in x and y, with z and w at 1.
        Assert.Equal(new Vector4(0.5f, 1.0f, 1.0f, 1.0f), mat.GetVector("_UVClipValue"));
        UVClipScript clip = SceneFixture.Get<UVClipScript>("UVClipPlane");
        clip.m_UClip = 0.25f;
        clip.m_VClip = 0.75f;
        SceneFixture.Run("frames 1");
        // One frame copies m_UClip and m_VClip into x and y, and z and w stay at 1.
        Assert.Equal(new Vector4(0.25f, 0.75f, 1.0f, 1.0f), mat.GetVector("_UVClipValue"));
    }

    [Fact]
    public void DPCMarkersPulseAndItsLinesDrawOn()
    {
        SceneFixture.Start();
        // After this card and button sequence, Marker and Line1 can be found in the scene.
        SceneFixture.Run("card DPC on", "wait 2", "card DPC off", "wait 1", "press ChangeButton", "wait 0.5");
        Transform marker = SceneFixture.Find("Marker").transform;
        float min = 10.0f, max = 0.0f;
        // Over 90 frames the marker's x and y scales stay equal and z stays 1. The scale swings
        // from about 0.78 to 1.22.
        for (int i = 0; i < 90; i++)
        {
            SceneFixture.Run("frames 1");
            min = Math.Min(min, marker.localScale.x);
            max = Math.Max(max, marker.localScale.x);
            Assert.Equal(marker.localScale.x, marker.localScale.y);
            Assert.Equal(1.0f, marker.localScale.z);
        }
        Assert.InRange(min, 0.77f, 0.8f);
        Assert.InRange(max, 1.2f, 1.23f);

        UVTest line = SceneFixture.Get<UVTest>("Line1");
        Material mat = line.GetComponent<Renderer>().sharedMaterial;
        line._speed = 0.6f;
        line.m_UClip = 0.5f;
        line.gameObject.SetActive(true);
        SceneFixture.Run("wait 1");
        Assert.InRange(line.m_UClip, 0.0f, 0.5f);
        Assert.InRange(mat.GetVector("_UVClipValue").x, 0.0f, 0.99f);
        // With m_UClip at 1.5, a further second of frames leaves it unchanged.
        line.m_UClip = 1.5f;
        SceneFixture.Run("wait 1");
        Assert.Equal(1.5f, line.m_UClip);
    }

    [Fact]
    public void RocketRouteRunsAlongTheWaypoints()
    {
        SceneFixture.Start();
        SceneFixture.Run("card HuoJian on", "wait 2", "card HuoJian off", "wait 1", "press ChangeButton", "wait 1");
        PathNodeManager route = SceneFixture.Get<PathNodeManager>("Route");
        List<int> ids = route.ComputeRoute(3, 7);
        // On the rocket route, 3 to 7 passes every id in between, and the reverse comes back the
        // same way.
        Assert.Equal(new[] { 3, 4, 5, 6, 7 }, ids);
        Assert.Equal(new[] { 5, 4, 3 }, route.ComputeRoute(5, 3));
        // A start equal to the end gives just that id, and id 0 gives null.
        Assert.Equal(new[] { 78 }, route.ComputeRoute(78, 78));
        Assert.Null(route.ComputeRoute(0, 5));
    }

    [Fact]
    public void RouteTakesTheShorterWayAndTheCoroutineGivesTheSame()
    {
        SceneFixture.Start();
        PathNodeManager manager = new GameObject("Graph").AddComponent<PathNodeManager>();
        // Nodes 10 to 13 form a loop, and 14 is isolated. Going 10 to 13 by 11 costs about 10.05 +
        // 10.2 = 20.25, against 12.81 + 11.18 = 23.99 by 12.
        Vector3[] at = { new Vector3(0, 0, 0), new Vector3(10, 1, 0), new Vector3(10, 8, 0), new Vector3(20, 3, 0), new Vector3(5, 5, 5) };
        manager.m_WayPoints = new PathNodeClass[78];
        for (int i = 0; i < at.Length; i++)
        {
            manager.m_WayPoints[i] = new GameObject("Way" + (i + 1)).AddComponent<PathNodeClass>();
            manager.m_WayPoints[i].transform.position = at[i];
            manager.m_WayPoints[i].m_ID = 10 + i;
        }
        PathNodeClass[] w = manager.m_WayPoints;
        // Every link is listed from both ends. Node 10 lists 12 before 11, so the cheaper route is
        // not simply the first link.
        w[0].m_ConnectNodes = new[] { w[2], w[1] };
        w[1].m_ConnectNodes = new[] { w[0], w[3] };
        w[2].m_ConnectNodes = new[] { w[0], w[3] };
        w[3].m_ConnectNodes = new[] { w[2], w[1] };
        w[4].m_ConnectNodes = new PathNodeClass[0];
        SceneFixture.Run("frames 1");

        Assert.Equal(new[] { 10, 11, 13 }, manager.ComputeRoute(10, 13));
        Assert.Equal(new[] { 13, 11, 10 }, manager.ComputeRoute(13, 10));
        // Going 11 to 12 by 13 costs about 10.2 + 11.18 = 21.38, against 10.05 + 12.81 = 22.86 by
        // 10.
        Assert.Equal(new[] { 11, 13, 12 }, manager.ComputeRoute(11, 12));
        // Isolated node 14 gives an empty list, unlike the null for id 0 above.
        Assert.Empty(manager.ComputeRoute(10, 14));

        List<int> result = new List<int>();
        // The coroutine writes its route into result over several frames.
        manager.StartCoroutine(manager.GenRouteCoroutine(10, 13, result, 1));
        SceneFixture.Run("frames 5");
        Assert.Equal(new[] { 10, 11, 13 }, result);
        manager.StartCoroutine(manager.GenRouteCoroutine(13, 10, result, 1));
        SceneFixture.Run("frames 5");
        // The list is reused, and after the second run it holds only the reverse route.
        Assert.Equal(new[] { 13, 11, 10 }, result);
    }

    [Fact]
    public void RouteOnAGridWithEqualCostsIsShortestBetweenEveryPair()
    {
        SceneFixture.Start();
        PathNodeManager manager = new GameObject("Grid").AddComponent<PathNodeManager>();
        PathNodeClass[] w = manager.m_WayPoints = new PathNodeClass[78];
        // An 8 by 8 grid with unit spacing and ids 0 to 63. Each cell links to the neighbours it
        // has to the left, right, below and above.
        for (int i = 0; i < 64; i++)
        {
            w[i] = new GameObject("Cell" + i).AddComponent<PathNodeClass>();
            w[i].transform.position = new Vector3(i % 8, i / 8, 0);
            w[i].m_ID = i;
        }
        for (int i = 0; i < 64; i++)
        {
            w[i].m_ConnectNodes = Array.FindAll(new[] { i % 8 > 0 ? w[i - 1] : null, i % 8 < 7 ? w[i + 1] : null,
                i >= 8 ? w[i - 8] : null, i < 56 ? w[i + 8] : null }, n => n != null);
        }
        SceneFixture.Run("frames 1");

        for (int a = 0; a < 64; a++)
        {
            for (int b = 0; b < 64; b++)
            {
                // Every route crosses the grid distance plus its start node. For example, 0 to 63
                // is 7 + 7 + 1 = 15 nodes, and this holds for all 4096 pairs.
                Assert.Equal(Math.Abs(a % 8 - b % 8) + Math.Abs(a / 8 - b / 8) + 1, manager.ComputeRoute(a, b).Count);
            }
        }
    }

    [Fact]
    public void ResumeSetsTheCameraFocusAgain()
    {
        SceneFixture.Start();
        SceneFixture.Run("pause");
        int mark = SceneFixture.Trace.Count;
        SceneFixture.Run("frames 3");
        // While paused, three frames print no camera focus line.
        Assert.Empty(SceneFixture.Since(mark).FindAll(l => l.StartsWith("camera focus")));
        SceneFixture.Run("resume", "frames 2");
        // Resuming sets trigger-auto focus exactly once.
        Assert.Equal(new[] { "camera focus FOCUS_MODE_TRIGGERAUTO" }, SceneFixture.Since(mark).FindAll(l => l.StartsWith("camera focus")));
        SceneFixture.Run("wait 1");
        // A second later focus has moved on to continuous auto.
        Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.CurrentFocusMode);
    }
}
