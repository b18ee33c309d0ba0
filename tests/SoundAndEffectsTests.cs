/*
 * Exercises the game's audio and visual effects by building scenes through the shared engine
 * helpers, advancing time in fixed steps and checking the results. The music tests share one setup
 * that caches the audio manager and its audio sources, and read them back as percentages. The
 * effect, shake and wheel tests build small scenes of their own inside LoadScene callbacks and
 * keep the created components for later checks. The material factory and object pool tests check
 * caching, reuse, expansion and the null or exception results for unknown names.
 */
using System.Linq;
using Solretor.Events;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;
using static GameScene;

public class SoundAndEffectsTests : EngineTest
{
    /// <summary>
    /// Cached by Music() and read by the helpers below, so every music test must call Music()
    /// before touching them.
    /// </summary>
    AudioManager am;
    AudioSource[] src;

    /// <summary>
    /// Runs 5 frames of 0.5 s after building the game so the starting track has reached full volume
    /// before the first assertion.
    /// </summary>
    void Music()
    {
        BuildGame();
        am = Find<AudioManager>("AudioManager");
        src = am.GetComponents<AudioSource>();
        EngineHost.Frames(5, 0.5f);
    }

    /// <summary>
    /// Lists only the playing sources as clip:volume percent, in component order; a source at
    /// volume 0.5 playing Theme reads "Theme:50".
    /// </summary>
    string Heard() => string.Join(",", src.Where(s => s.isPlaying).Select(s => s.clip.name + ":" + Mathf.RoundToInt(s.volume * 100)));
    (int, int) Level() => (Mathf.RoundToInt(src[0].volume * 100), Mathf.RoundToInt(src[0].pitch * 100));
    /// <summary>
    /// FindObjectsOfType returns only active nodes, so a node that has deactivated itself drops out
    /// of this list.
    /// </summary>
    static AudioNode[] Nodes() => Object.FindObjectsOfType(typeof(AudioNode)).Cast<AudioNode>().ToArray();
    static string[] Sounds() => Nodes().Select(n => n.audioClip.name).ToArray();

    [Fact]
    public void Music_ChangeMusicCrossFadesBetweenSources()
    {
        Music();
        Assert.Equal("Theme:100", Heard());
        am.ChangeMusic(1);
        EngineHost.Step(1f);
        // One second into the change, the old and new tracks are both at half volume; after 2.5 s
        // in total the old one is silent but still playing.
        Assert.Equal("Theme:50,Drift:50", Heard());
        EngineHost.Step(1.5f);
        Assert.Equal("Theme:0,Drift:100", Heard());
        am.ChangeMusic("Chase");
        EngineHost.Frames(5, 0.5f);
        Assert.Equal("Chase:100,Drift:0", Heard());
    }

    [Fact]
    public void Music_UnknownIndexOrNameOrEmptyListChangesNothing()
    {
        Music();
        // Index 3 is past the end of the music list, and per the asserts below it only logs a
        // warning while Theme keeps playing.
        am.ChangeMusic(3);
        am.ChangeMusic("Nope");
        am.BGMList.Clear();
        am.ChangeMusicRandom();
        EngineHost.Step(1f);
        Assert.Equal("Theme:100", Heard());
        Assert.Contains("soundIndex is not exist, use soundIndex3", Logs);
    }

    [Fact]
    public void Music_PauseQuietensAndSlows_ResumeRestores()
    {
        Music();
        var ui = Find<UIManager>("Canvas");
        var aui = Find<ArduboyUI>("Canvas");
        // The same quieten-and-slow check runs for both pause UIs, so each pair must bring volume
        // and pitch back to 100 before the next pair starts.
        foreach (var (pause, resume) in new (System.Action, System.Action)[] { (ui.Pause, ui.Resume), (aui.Pause, aui.Resume) })
        {
            pause();
            EngineHost.Frames(10, 0.25f);
            Assert.Equal((20, 10), Level());
            resume();
            EngineHost.Frames(10, 0.25f);
            Assert.Equal((100, 100), Level());
        }
    }

    [Fact]
    public void Music_ToggleEasesPitchToZeroAndBack_PauseLeavesMutedMusic()
    {
        Music();
        am.ToggleMusic();
        EngineHost.Step(0.25f);
        // A quarter second after toggling, pitch is halfway to zero.
        Assert.Equal(0.5f, src[0].pitch, 3);
        EngineHost.Frames(10, 0.25f);
        Assert.Equal(0f, src[0].pitch);
        Find<UIManager>("Canvas").Pause();
        EngineHost.Frames(2, 0.25f);
        // Pausing while the music is toggled off keeps volume at 100 and pitch at 0 instead of
        // applying the usual pause levels.
        Assert.Equal((100, 0), Level());
        am.ToggleMusic();
        EngineHost.Step(0.25f);
        Assert.Equal(0.5f, src[0].pitch, 3);
        EngineHost.Frames(10, 0.25f);
        Assert.Equal((100, 100), Level());
        // After switching to track 1 the toggle works on the second source.
        am.ChangeMusic(1);
        am.ToggleMusic();
        EngineHost.Frames(11, 0.25f);
        Assert.Equal(0f, src[1].pitch);
    }

    [Fact]
    public void Music_FadeOutSilencesUntilNextChange()
    {
        Music();
        am.FadeOut();
        EngineHost.Step(1f);
        // FadeOut halves the volume after one second and reaches zero without stopping the source;
        // the next ChangeMusic fades Requiem in from silence.
        Assert.Equal("Theme:50", Heard());
        EngineHost.Step(1.5f);
        Assert.Equal("Theme:0", Heard());
        am.ChangeMusic(2);
        EngineHost.Step(1f);
        Assert.Equal("Requiem:50", Heard());
        EngineHost.Frames(3, 0.5f);
        Assert.Equal("Requiem:100", Heard());
    }

    [Fact]
    public void SoundEffects_PlayClipThroughPooledNodeThatFreesItself()
    {
        BuildGame();
        var forward = GameScene.Find("AudioManager").AddComponent<AudioManagerBehaviour>();
        var zap = Clip("Zap", 0.3f);
        // The explicit pitch of 2 is carried onto the node's source, while the later call without
        // a pitch gets 1.
        forward.PlayClip(zap, 2f);
        var node = Nodes().Single();
        Assert.Equal((zap, 2f, true), (node.audioSource.clip, node.audioSource.pitch, node.audioSource.isPlaying));
        // The clip lasts 0.3 s, so the node is still active after 8 frames and gone after 3 more.
        Frames(8);
        Assert.Single(Nodes());
        Frames(3);
        Assert.Empty(Nodes());
        forward.PlayClip(zap);
        // The freed node is handed out again instead of a new one being created.
        Assert.Same(node, Nodes().Single());
        Assert.Equal(1f, node.audioSource.pitch);
    }

    [Fact]
    public void Sfx_PointerAudioDownAndUp_PlayerAudioDeath()
    {
        BuildGame();
        var button = GameScene.Find("upArrow");
        // The pointer clips are private fields, so they are set by reflection.
        Set(button.GetComponent<PointerAudio>(), "pointerDownClip", Clip("Down"));
        Set(button.GetComponent<PointerAudio>(), "pointerUpClip", Clip("Up"));
        EngineHost.PointerDown(button);
        Frames(2);
        Assert.Contains("Down", Sounds());
        // The up clip plays only once the mouse button is released.
        Assert.DoesNotContain("Up", Sounds());
        EngineHost.SetMouseButton(0, false);
        Frames(1);
        Assert.Contains("Up", Sounds());
        Find<GameManager>("GameManager").GameOver();
        Assert.Contains("Death", Sounds());
    }

    /// <summary>
    /// Creates n effects, each with a one second duration and PlayAtAwake set, and lets the caller
    /// adjust each by index before the scene loads.
    /// </summary>
    static Effect[] Fx(int n, System.Action<Effect, int> setup)
    {
        var e = new Effect[n];
        EngineHost.LoadScene(() =>
        {
            for (int i = 0; i < n; i++)
            {
                e[i] = Make("Fx" + i, null, typeof(Effect)).GetComponent<Effect>();
                e[i].Duration = 1;
                e[i].PlayAtAwake = true;
                setup(e[i], i);
            }
        });
        return e;
    }

    [Fact]
    public void EffectTiming_OscillatorSwingsAndParticlesEmit()
    {
        Oscillator o = null;
        ParticleEffect p = null;
        EngineHost.LoadScene(() =>
        {
            o = Make("Osc", null, typeof(Oscillator)).GetComponent<Oscillator>();
            o.transform.localPosition = Vector3.right;
            o.Duration = 1;
            o.PlayAtAwake = true;
            o.Wrap = Effect.WrapMode.PingPong;
            Set(o, "oscillatePosition", true);
            Set(o, "position", new Vector3(2, 0, 0));
            p = Make("Sparks", null, typeof(ParticleEffect), typeof(ParticleSystem)).GetComponent<ParticleEffect>();
        });
        EngineHost.Step(0.25f);
        // Starting at x = 1 with a target offset of 2 on x, the oscillator is at 0 after 0.25 s
        // and at 2 after 1.25 s.
        Assert.Equal(0f, o.transform.localPosition.x, 4);
        EngineHost.Frames(4, 0.25f);
        Assert.Equal(2f, o.transform.localPosition.x, 4);
        p.Play(3);
        // Play(3) is expected to leave 8 particles.
        Assert.Equal(8, p.GetComponent<ParticleSystem>().particleCount);
    }

    [Fact]
    public void Effect_WrapModes_HoldLoopPingPongResetNone()
    {
        // Each effect gets the wrap mode whose enum value equals its index, so e[0] through e[4]
        // cover modes 0 to 4.
        var e = Fx(5, (x, i) => x.Wrap = (Effect.WrapMode)i);
        EngineHost.Frames(5, 0.25f);
        // After 1.25 s on a one second duration, the expected times are 1, 0, 0.75, 0 and 1.25 for
        // modes 0 to 4, and modes 0 and 3 end paused.
        Assert.Equal(new[] { 1f, 0f, 0.75f, 0f, 1.25f }, e.Select(x => x.GetTime()));
        var (on, off) = (Effect.State.Playing, Effect.State.Paused);
        Assert.Equal(new[] { off, on, on, off, on }, e.Select(x => x.CurrentState));
        Assert.Equal(-1f, e[2].GetSpeed());
        e[0].Play();
        Assert.Equal(0f, e[0].GetTime());
        // Reversing speed makes e[0] pause again, while e[1] wraps back from 0 to 1 after one
        // quarter second.
        e[0].SetSpeed(-1);
        e[1].SetSpeed(-1);
        EngineHost.Step(0.25f);
        Assert.Equal(off, e[0].CurrentState);
        Assert.Equal(1f, e[1].GetTime());
        var p = Fx(1, (x, i) => x.Wrap = Effect.WrapMode.PingPong)[0];
        // Two steps are needed here, because ping-pong speed is checked after the 1.2 s step has
        // run past the end.
        EngineHost.Step(1.2f);
        EngineHost.Step(0.1f);
        Assert.Equal(-1f, p.GetSpeed());
    }

    [Fact]
    public void Effect_UnscaledGameManualTimeAndCustomCurve()
    {
        // Index 0 to 2 picks the time update mode, with no wrap so that time is not folded.
        var e = Fx(3, (x, i) => { x.TimeUpdate = (Effect.TimeUpdateMode)i; x.Wrap = Effect.WrapMode.None; });
        Time.timeScale = 0;
        EngineHost.Step(0.5f);
        // With timeScale 0 only e[1] advances, and e[2] reports a delta of -1 and keeps its time
        // until SetTime is called.
        Assert.Equal(new[] { 0f, 0.5f, 0f }, e.Select(x => x.GetTime()));
        Assert.Equal(new[] { 0f, 0.5f, -1f }, e.Select(x => x.GetDeltaTime()));
        e[2].SetTime(0.4f);
        EngineHost.Step(0.5f);
        Assert.Equal(0.4f, e[2].GetTime());
        e[1].Duration = 2;
        // With this curve and a two second duration, SetTime(0.5) yields a time of 1.
        e[1].CustomSampleCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 1));
        e[1].SetTime(0.5f);
        Assert.Equal(1f, e[1].GetTime());
        Assert.Equal(1f, e[1].GetDeltaTime(), 3);
    }

    (Ripple, AutoVibrator) Shakers(float duration)
    {
        // The ripple lives 0.45 s, and the vibrator shakes for the given duration once per one
        // second interval with magnitude 0.1.
        Ripple r = null;
        AutoVibrator v = null;
        EngineHost.LoadScene(() =>
        {
            r = Make("Ripple", null, typeof(Ripple)).GetComponent<Ripple>();
            r.lifetime = 0.45f;
            r.ExpansionV = 0.05f;
            v = Make("Screen", null, typeof(AutoVibrator)).GetComponent<AutoVibrator>();
            v.transform.localPosition = new Vector3(1, 2, 3);
            Set(v, "interval", 1f);
            v.Duration = duration;
            v.Magnitude = 0.1f;
        });
        return (r, v);
    }

    static void AssertShaken(Transform t)
    {
        var p = t.localPosition;
        // Requires x and y within 0.1 of zero, not of the start values 1 and 2, with z left at 3.
        Assert.True(p != new Vector3(1, 2, 3) && p.z == 3 && Mathf.Abs(p.x) <= 0.1f && Mathf.Abs(p.y) <= 0.1f, p.ToString());
    }

    [Fact]
    public void RippleGrowsThenHides_AutoVibratorShakesEveryIntervalAndSettles()
    {
        var (r, v) = Shakers(0.2f);
        EngineHost.Step(0.1f);
        AssertShaken(v.transform);
        EngineHost.Frames(3, 0.1f);
        // At 0.4 s the 0.2 s shake has ended and the start position is back, while the ripple has
        // grown to scale 0.3.
        Assert.Equal(new Vector3(1, 2, 3), v.transform.localPosition);
        Assert.Equal(0.3f, r.transform.localScale.x, 4);
        Assert.True(r.gameObject.activeSelf);
        EngineHost.Step(0.1f);
        // Past the 0.45 s lifetime the ripple deactivates itself, and reactivating it by hand
        // keeps it active.
        Assert.False(r.gameObject.activeSelf);
        r.gameObject.SetActive(true);
        EngineHost.Step(0.1f);
        Assert.True(r.gameObject.activeSelf);
        EngineHost.Frames(6, 0.1f);
        // By 1.2 s the next one second interval has started another shake.
        AssertShaken(v.transform);
    }

    [Fact]
    public void AutoVibrator_StopsOnPlayerDead()
    {
        var (_, v) = Shakers(0.5f);
        EngineHost.Frames(2, 0.1f);
        AssertShaken(v.transform);
        // Vibrate starts a shake early, and 0.6 s later the 0.5 s shake has settled.
        v.Vibrate();
        EngineHost.Frames(6, 0.1f);
        Assert.Equal(new Vector3(1, 2, 3), v.transform.localPosition);
        EngineHost.Frames(3, 0.1f);
        AssertShaken(v.transform);
        EventManager.TriggerEvent(new GameEvent(GameEvent.Type.PlayerDead));
        // For two seconds after the PlayerDead event, covering two intervals, the transform stays
        // at the start position.
        for (int i = 0; i < 20; i++)
        {
            EngineHost.Step(0.1f);
            Assert.Equal(new Vector3(1, 2, 3), v.transform.localPosition);
        }
    }

    [Fact]
    public void Wheel_ArrowsTorqueAndClampedSpinGoesToShader()
    {
        ExampleWheelController w = null;
        EngineHost.LoadScene(() =>
        {
            w = Make("Wheel", null, typeof(Rigidbody), typeof(MeshRenderer), typeof(ExampleWheelController)).GetComponent<ExampleWheelController>();
            w.acceleration = 60;
            w.motionVectorRenderer = w.GetComponent<MeshRenderer>();
            w.motionVectorRenderer.material = new Material(null);
        });
        float Motion() => w.motionVectorRenderer.material.GetFloat("_MotionAmount");
        EngineHost.SetKey(KeyCode.UpArrow, true);
        Frames(10);
        // Holding the up arrow builds spin, and the shader value is clamped at 0.25 once angular
        // velocity reaches -36 on x.
        Assert.Equal(0.12f, Motion(), 3);
        Frames(20);
        Assert.Equal(-36f, w.GetComponent<Rigidbody>().angularVelocity.x, 3);
        Assert.Equal(0.25f, Motion(), 3);
        EngineHost.SetKey(KeyCode.UpArrow, false);
        EngineHost.SetKey(KeyCode.DownArrow, true);
        Frames(40);
        // Forty frames of down arrow reverse the spin and drive the shader value negative.
        Assert.Equal(-0.12f, Motion(), 3);
    }

    [Fact]
    public void MaterialFactory_CachesPerShaderAndDisposeDestroys()
    {
        const string bloom = "Hidden/Post FX/Bloom";
        EngineHost.RegisterShader(bloom);
        var f = new MaterialFactory();
        var m = f.Get(bloom);
        Assert.Same(m, f.Get(bloom));
        // Materials are cached per shader name and marked DontSave so they are not written to the
        // scene.
        Assert.Equal(("PostFX - Bloom", HideFlags.DontSave, bloom), (m.name, m.hideFlags, m.shader.name));
        f.Dispose();
        Frames(1);
        // Unity's bool conversion reports a destroyed object as false, so after Dispose and one
        // frame the cached material is gone and Get builds a new one.
        Assert.False(m);
        Assert.True(f.Get(bloom) != m);
    }

    [Fact]
    public void MaterialFactory_UnknownShaderThrows()
    {
        var e = Assert.Throws<System.ArgumentException>(() => new MaterialFactory().Get("Hidden/Missing"));
        Assert.Equal("Shader not found (Hidden/Missing)", e.Message);
    }

    [Fact]
    public void ObjectPools_HandOutByNameAndTag()
    {
        BuildGame();
        var pools = Find<ObjectPoolManager>("ObjectPoolManager");
        var a = pools.GetPooledObjectByName("PlayerBullet", true);
        var b = pools.GetPooledObjectByTag("Untagged", false);
        // Passing true hands the object out active and false leaves it inactive; the untagged pool
        // holds audio nodes.
        Assert.True(a.activeSelf && a.GetComponent<PlayerBullet>() && !b.activeSelf && b.GetComponent<AudioNode>());
        // The first bullet is still active, so a second request yields a different object.
        Assert.NotSame(a, pools.GetPooledObjectByName("PlayerBullet", false));
        Assert.Null(pools.GetPooledObjectByName("Nope", true));
        Assert.Null(pools.GetPooledObjectByTag("Nope", true));
    }

    [Fact]
    public void Pool_FullGivesNullUnlessItMayExpand()
    {
        BuildGame();
        var pools = Find<ObjectPoolManager>("ObjectPoolManager");
        var item = pools.itemsToPool.Find(i => i.poolName == "Explosion");
        item.shouldExpand = false;
        // The explosion pool gives out eight distinct objects before running dry while expansion
        // is off.
        var got = Enumerable.Range(0, 8).Select(_ => pools.GetPooledObjectByName("Explosion", true)).ToList();
        Assert.Equal(8, got.Distinct().Count());
        Assert.Null(pools.GetPooledObjectByName("Explosion", true));
        item.shouldExpand = true;
        var extra = pools.GetPooledObjectByName("Explosion", true);
        Assert.True(extra.activeSelf && !got.Contains(extra));
        got[2].SetActive(false);
        // Deactivating an object returns it to the pool, so the next request gives back that same
        // object.
        Assert.Same(got[2], pools.GetPooledObjectByName("Explosion", false));
    }
}
