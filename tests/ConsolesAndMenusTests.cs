/*
 * Drives the built game scene through simulated pointer, mouse and key input and checks the
 * consoles, their buttons, the secret code, the menu fades, the camera, the cursor and the
 * rotating console row. Each test builds the scene, sends input with EngineHost, advances time
 * with Frames, and then asserts on component state, log lines and the AudioNode objects present.
 * The static helpers below wrap these steps. Each helper leaves input released, so the tests can
 * chain them.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class ConsolesAndMenusTests : EngineTest
{
    /// <summary>
    /// The button names clicked, in order, to enter the secret sequence on the Mitaro console. The
    /// wrong-code test uses its own array, which differs only in the last entry.
    /// </summary>
    static readonly string[] Code = { "0_1", "1_6", "2_0", "3_4", "4_0", "5_1" };

    /// <summary>
    /// Counts the AudioNode components currently found with a clip of that name. It measures the
    /// sounds present at the moment, not how many were ever played, which is why repeated checks
    /// can return the same count.
    /// </summary>
    static int Playing(string clip) =>
        Object.FindObjectsOfType(typeof(AudioNode)).Cast<AudioNode>().Count(n => n.audioClip && n.audioClip.name == clip);

    /// <summary>
    /// Releases the left mouse button and steps one frame so the release is seen before the next
    /// action.
    /// </summary>
    static void Up() { EngineHost.SetMouseButton(0, false); Frames(1); }

    /// <summary>
    /// A full click takes two frames: one with the pointer down on the named object, and one after
    /// the release.
    /// </summary>
    static void Click(string name) { EngineHost.PointerDown(GameScene.Find(name)); Frames(1); Up(); }

    /// <summary>
    /// Holds the key for exactly one frame. The release is not stepped here, so the caller's next
    /// Frames call sees it.
    /// </summary>
    static void Key(KeyCode k) { EngineHost.SetKey(k, true); Frames(1); EngineHost.SetKey(k, false); }

    static ArduboyCollection Row => Find<ArduboyCollection>("Consoles");

    /// <summary>
    /// From the starting index 0, SwitchToLeft wraps to index 3 (see ConsoleRow_WrapsAtBothEnds).
    /// One frame is stepped before the Mitaro controller is looked up by name.
    /// </summary>
    static ArduboyConntroller4Mitaro Mitaro()
    {
        Row.SwitchToLeft();
        Frames(1);
        return Find<ArduboyConntroller4Mitaro>("ArduboyConntroller4Mitaro");
    }

    /// <summary>
    /// Searches inactive children too, since hidden menus are inactive. First throws when no group
    /// has that name.
    /// </summary>
    static CanvasGroup Group(string name) =>
        GameScene.Find("Menus").GetComponentsInChildren<CanvasGroup>(true).First(g => g.name == name);

    static bool Flags(CanvasGroup g) => g.blocksRaycasts && g.interactable;

    /// <summary>
    /// Projects a world point to screen pixels, assuming a vertical field of view of 60 degrees
    /// (tan 30°) and a 1280 by 720 screen. A point straight ahead of the camera (l.x = l.y = 0)
    /// maps to (640, 360), the screen centre.
    /// </summary>
    static Vector3 ScreenPoint(Vector3 world)
    {
        var cam = Camera.main.transform;
        var l = Quaternion.Inverse(cam.rotation) * (world - cam.position);
        float t = Mathf.Tan(30 * Mathf.Deg2Rad);
        return new Vector3((l.x / l.z / (t * 1280f / 720) + 1) * 640, (l.y / l.z / t + 1) * 360);
    }

    /// <summary>
    /// Total rotation angle from the quaternion: 2·acos|w|. Identity (w = 1) gives 0°, and w = cos
    /// 15° gives 30°. Min caps rounding above 1, which would make Acos return NaN.
    /// </summary>
    static float Angle(Transform t) => 2 * System.MathF.Acos(Mathf.Min(1, Mathf.Abs(t.rotation.w))) * Mathf.Rad2Deg;

    /// <summary>
    /// Moves the mouse 10 pixels right on each of 10 frames, 100 pixels in all, then reports how
    /// far the transform has turned.
    /// </summary>
    static float Drag(Transform t)
    {
        for (int i = 0; i < 10; i++) { EngineHost.SetMousePosition(Input.mousePosition + Vector3.right * 10); Frames(1); }
        return Angle(t);
    }

    [Fact]
    public void ConsoleButtons_PointerPressHoldsUntilMouseUp()
    {
        BuildGame();
        var up = GameScene.Find("upArrow");
        var c = ArduboyController.current;
        EngineHost.PointerDown(up);
        Frames(1);
        Assert.True(c.GetButton("upArrow"));
        Assert.Equal(2, Playing("Click"));
        Frames(30);
        Assert.True(c.GetButton("upArrow"));
        // While held, the button sits 0.1 below its resting local y of -2, which is restored 30
        // frames after release.
        Assert.Equal(-2.1f, up.transform.localPosition.y, 2);
        Up();
        Assert.False(c.GetButton("upArrow"));
        // Still two after the release, so releasing adds no Click node.
        Assert.Equal(2, Playing("Click"));
        Frames(30);
        Assert.Equal(-2f, up.transform.localPosition.y, 2);
    }

    [Fact]
    public void ConsoleButton_LockStopsPresses_HoldPressesWithoutPointerUntilRelease()
    {
        BuildGame();
        var b = Find<ArduboyButton>("aButton");
        var c = ArduboyController.current;
        // A locked button ignores the pointer. Unlocking while the pointer is still down makes the
        // button read pressed on the next frame.
        b.Lock();
        EngineHost.PointerDown(b.gameObject);
        Frames(2);
        Assert.False(c.GetButton("aButton"));
        b.Unlock();
        Frames(1);
        Assert.True(c.GetButton("aButton"));
        Up();
        Frames(1);
        // Hold keeps the button pressed with no pointer until Release. Only one Click node remains
        // at the end of the test.
        b.Hold();
        Frames(5);
        Assert.True(c.GetButton("aButton"));
        b.Release();
        Frames(1);
        Assert.False(c.GetButton("aButton"));
        Assert.Equal(1, Playing("Click"));
    }

    [Fact]
    public void ConsoleRow_KeysSlideConsolesAndCurrentFollows()
    {
        BuildGame();
        var row = Row;
        var consoles = row.Arduboys.Select(a => a.gameObject).ToArray();
        Key(KeyCode.E);
        Frames(90);
        Assert.Equal(1, row.currentArduboyIndex);
        // Consoles are spaced 20 apart along x. The one that slides off to -20 is deactivated, and
        // ArduboyController.current switches to the new console's controller type.
        Assert.Equal(0f, consoles[1].transform.position.x, 1);
        Assert.Equal(-20f, consoles[0].transform.position.x, 1);
        Assert.False(consoles[0].activeSelf);
        Assert.IsType<ArduboyConntroller4Elnoren>(ArduboyController.current);
        Key(KeyCode.Q);
        Frames(90);
        Assert.Equal(0, row.currentArduboyIndex);
        Assert.False(consoles[1].activeSelf);
        Assert.IsType<ArduboyController>(ArduboyController.current);
        row.Focus();
        Frames(60);
        // Focus brings the row from z 10 to 8.5. UnFocus returns it to 10.
        Assert.Equal(8.5f, row.transform.position.z, 1);
        row.UnFocus();
        Frames(60);
        Assert.Equal(10f, row.transform.position.z, 1);
    }

    [Fact]
    public void ConsoleRow_WrapsAtBothEnds()
    {
        BuildGame();
        var row = Row;
        row.SwitchToLeft();
        Assert.Equal(3, row.currentArduboyIndex);
        // The check runs with no frames stepped, so xPosition holds the target slot as soon as the
        // switch is made. Wrapping from index 0 to 3 shifts every console so that index 3 sits at
        // 0.
        Assert.Equal(new[] { -60f, -40f, -20f, 0f }, row.Arduboys.Select(a => a.xPosition));
        row.SwitchToRight();
        Assert.Equal(0, row.currentArduboyIndex);
        Assert.Equal(new[] { 0f, 20f, 40f, 60f }, row.Arduboys.Select(a => a.xPosition));
    }

    [Fact]
    public void SecretCode_StartsEasterEgg_AllHeldReleasesAndRecounts()
    {
        BuildGame();
        var m = Mitaro();
        foreach (var n in Code) Click(n);
        Assert.Equal(1, Playing("Surprise"));
        Frames(60);
        Assert.All(m.surpriseButtons, t => Assert.Same(m.surpriseMaterial, t.GetComponent<MeshRenderer>().material));
        var all = m.buttonsParent.GetComponentsInChildren<ArduboyButton>();
        // After the code is entered, 31 buttons under buttonsParent are held. Clicking each
        // surprise button releases them all within 40 frames.
        Assert.Equal(31, all.Count(b => b.hold));
        foreach (var t in m.surpriseButtons) Click(t.name);
        Frames(40);
        Assert.DoesNotContain(all, b => b.hold);
        foreach (var n in Code) Click(n);
        // The count is 1 again, not 2, so after the release the code can be entered anew.
        Assert.Equal(1, Playing("Surprise"));
    }

    [Fact]
    public void SecretCode_WrongButtonFailsAndSixHeldReleaseAndRecount()
    {
        // Builds the bare scene instead of BuildGame so the controller's Buttons can be swapped
        // for just six buttons. The last of the six is wrong.
        GameScene.Build();
        var six = new[] { "0_1", "1_6", "2_0", "3_4", "4_0", "5_2" };
        GameScene.Set(Find<ArduboyConntroller4Mitaro>("ArduboyConntroller4Mitaro"), "Buttons",
            six.Select(n => (ArduboyButton)Find<ArduboyButton4Mitaro>(n)).ToArray());
        Frames(1);
        var m = Mitaro();
        foreach (var n in six) Click(n);
        Frames(10);
        Assert.DoesNotContain(m.buttonsParent.GetComponentsInChildren<ArduboyButton>(), b => b.hold);
        foreach (var n in six) Click(n);
        // The log names the index of the wrong entry, 5, once for each of the two attempts. No
        // Surprise sound is ever present.
        Assert.Equal(2, Logs.Count(l => l == "fialed verification with num: 5"));
        Assert.Equal(0, Playing("Surprise"));
    }

    [Fact]
    public void MenuFades_ByNameThroughUIManagerAndArduboyUI()
    {
        BuildGame();
        var pause = Group("Pause Menu");
        Find<UIManager>("Canvas").AdditiveFadeInAndOut("Pause Menu");
        Frames(30);
        // Halfway through the additive fade the pause menu is at about half alpha. It peaks at 1
        // and ends hidden and deactivated.
        Assert.Equal(0.5f, pause.alpha, 1);
        float max = 0;
        for (int i = 0; i < 92; i++) { Frames(1); max = Mathf.Max(max, pause.alpha); }
        Assert.Equal(1f, max);
        Assert.Equal(0f, pause.alpha);
        Assert.False(pause.gameObject.activeSelf);
        Find<ArduboyUI>("Canvas").FadeIn("Game Over Menu");
        Frames(16);
        Assert.Equal(1f, Group("Game Over Menu").alpha);
        GameManager.Instance.StartGame();
        // The late ArduboyUI is activated after the pause menu was faded in with 0. The final
        // check shows that the menu's alpha is still 0 after the late component is enabled.
        Find<ArduboyUI>("Canvas").FadeIn("Pause Menu", 0f);
        var late = GameScene.Make("Late UI", null);
        late.SetActive(false);
        late.AddComponent<ArduboyUI>().MenuParent = Find<UIComponent>("Menus");
        late.SetActive(true);
        Assert.Equal(0f, Group("Pause Menu").alpha);
    }

    [Fact]
    public void MenuFade_UnknownNameOnlyWarns()
    {
        BuildGame();
        var ui = Find<UIManager>("Canvas");
        var aui = Find<ArduboyUI>("Canvas");
        ui.AdditiveFadeIn("Nope");
        ui.AdditiveFadeOut("Nope");
        aui.FadeIn("Nope");
        aui.FadeOut("Nope");
        // Each of the four calls with an unknown name logs one warning, and nothing else changes:
        // the camera lock stays on.
        Assert.Equal(4, Logs.Count(l => l == "Warning: Cannot find canvas of name \"Nope\""));
        Assert.True(aui.IsCameraLock());
    }

    [Fact]
    public void CanvasGroupComponent_FlagsAtFadeBeginAndEnd_AutoHide()
    {
        BuildGame();
        var g = Group("Pause Menu");
        var c = g.GetComponent<CanvasGroupComponent>();
        c.FadeIn(0.5f);
        Frames(1);
        // Raycasts and interaction are off while a fade in runs and come on only at its end.
        // During and after a fade out they stay off.
        Assert.False(g.blocksRaycasts || g.interactable);
        Frames(30);
        Assert.True(Flags(g));
        c.FadeOut(0.5f);
        Frames(1);
        Assert.False(g.blocksRaycasts || g.interactable);
        Frames(30);
        Assert.False(g.blocksRaycasts || g.interactable);
        c.FadeIn(0.5f);
        Frames(1);
        Assert.True(Flags(g));
        // In AutoHide mode with Duration 1.5, SetColor shows the group: it holds alpha 1 for at
        // least 84 frames and is hidden and deactivated 72 frames later.
        c.mode = CanvasGroupComponent.Mode.AutoHide;
        c.Duration = 1.5f;
        c.SetColor(Color.white);
        Frames(84);
        Assert.Equal(1f, g.alpha);
        Frames(72);
        Assert.Equal(0f, g.alpha);
        Assert.False(g.gameObject.activeSelf);
    }

    [Fact]
    public void UIComponent_DelayedFadesRunCallback_DisableOnlyOnExitDisable()
    {
        BuildGame();
        var start = Group("Start Menu");
        var c = start.GetComponent<UIComponent>();
        bool outDone = false, inDone = false, parentDone = false;
        // After 27 frames the alpha is still 1 and the callback has not run. By frame 63 the
        // callback has run and the menu is inactive.
        c.FadeOut(0.5f, 0.5f, () => outDone = true);
        Frames(27);
        Assert.Equal(1f, start.alpha);
        Assert.False(outDone);
        Frames(36);
        Assert.True(outDone);
        Assert.False(start.gameObject.activeSelf);
        c.FadeIn(0.2f, 0.3f, () => inDone = true);
        Assert.True(start.gameObject.activeSelf);
        Frames(15);
        Assert.Equal(0f, start.alpha);
        Frames(20);
        Assert.True(inDone);
        Assert.Equal(1f, start.alpha);
        GameManager.Instance.PauseGame();
        Frames(60);
        // These callbacks set the flags back to false, so the false checks show that the fades
        // finish and run their callbacks while the game is paused.
        c.FadeOut(0.1f, 0.2f, () => outDone = false);
        Frames(30);
        Assert.False(outDone || start.gameObject.activeSelf);
        c.FadeIn(0.1f, 0.2f, () => inDone = false);
        Frames(30);
        Assert.False(inDone);
        Assert.Equal(1f, start.alpha);
        var pause = Group("Pause Menu").GetComponent<UIComponent>();
        var menus = Find<UIComponent>("Menus");
        // A zero-length fade out runs its callback at once and leaves the Menus object itself
        // active.
        menus.FadeOut(0f, () => parentDone = true);
        Assert.True(parentDone && menus.gameObject.activeSelf);
        menus.gameObject.SetActive(false);
        pause.FadeOut(0.1f);
        // Fading out a child of the now inactive Menus object only logs this message.
        Assert.Contains("You are trying to fade out a UI component that is not active", Logs);
    }

    [Fact]
    public void CameraLock_OnlyArduboyUILeavesStartMenu()
    {
        BuildGame();
        var ui = Find<UIManager>("Canvas");
        var aui = Find<ArduboyUI>("Canvas");
        Assert.True(ui.IsCameraLock() && aui.IsCameraLock() && GameManager.Instance.IsCameraLock());
        // Only ArduboyUI drops its camera lock when the start button starts the game. UIManager
        // and GameManager keep theirs.
        Find<GameManagerBehaviour>("Start Button").StartGame();
        Assert.False(aui.IsCameraLock());
        Assert.True(ui.IsCameraLock() && GameManager.Instance.IsCameraLock());
    }

    [Fact]
    public void MoreGames_OpensAddress()
    {
        BuildGame();
        Find<UIManager>("Canvas").GotoMoreGames();
        Find<ArduboyUI>("Canvas").GotoMoreGames();
        // Both menu classes open the same address, each logging it once.
        Assert.Equal(2, Logs.Count(l => l == "OpenURL http://www.baidu.com"));
    }

    [Fact]
    public void TextSwitcher_StepsTextsAndQuitsOnlyAfterLast()
    {
        BuildGame();
        var t = Find<TextSwitcher>("Title Button");
        var label = Find<TextMeshProUGUI>("Title Button");
        t.ChangeText("Hi");
        Assert.Equal("Hi", label.text);
        // Each ChangeToNextText shows the next entry in texts without quitting. One more call past
        // the last entry shows the closing text, requests quit and leaves the save file in the
        // data folder.
        foreach (var s in t.texts)
        {
            t.ChangeToNextText();
            Assert.Equal(s, label.text);
            Assert.False(EngineHost.QuitRequested);
        }
        t.ChangeToNextText();
        Assert.Equal("Good luck", label.text);
        Assert.True(EngineHost.QuitRequested);
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(DataFolder, "SaveManager", "gameData.gd")));
    }

    [Fact]
    public void ScoreCountUp_OneTickPerNumber()
    {
        GameScene.Build();
        var score = Find<ScoreDisplay>("Score");
        // Sets the score's textClip to a clip named Tick so its sound nodes can be counted below.
        GameScene.Set(score, "textClip", GameScene.Clip("Tick", 10f));
        Frames(1);
        GameManager.Instance.GameOver();
        // The high score is set after GameOver, and the display counts up to it: 1 after 60 frames
        // and 3 after 130.
        Find<PlayerDataBehaviour>("Player").data.highScore = 3;
        var text = Find<TextMeshProUGUI>("Score");
        Frames(60);
        Assert.Equal("1", text.text);
        Frames(70);
        Assert.Equal("3", text.text);
        var ticks = Object.FindObjectsOfType(typeof(AudioNode)).Cast<AudioNode>().Where(n => n.audioClip && n.audioClip.name == "Tick")
            .Select(n => n.audioSource.pitch).OrderBy(p => p).ToArray();
        // One tick per number counted, three in all. Sorted by pitch, the highest is 0.4.
        Assert.Equal(3, ticks.Length);
        Assert.Equal(0.4f, ticks[2], 2);
    }

    [Fact]
    public void Camera_FollowsTargetRisesWithBlocksAndBounds()
    {
        BuildGame();
        var cam = Find<CameraController>("Main Camera");
        GameScene.Find("Player").transform.position = new Vector3(4, 0, 2);
        Frames(180);
        var p = cam.transform.position;
        Assert.Equal(4f, p.x, 1);
        // The camera follows the player to x 4 and z -8 (6 behind its z of 2), rising to y 24.8.
        // UpdateZoom(20) lifts it to 32.
        Assert.Equal(24.8f, p.y, 1);
        Assert.Equal(-8f, p.z, 1);
        cam.UpdateZoom(20);
        Frames(180);
        Assert.Equal(32f, cam.transform.position.y, 1);
        var probe = new GameObject("probe").transform;
        // A point 14 to the right of the camera and 19 ahead is inside the bounds. Two more units
        // right is outside.
        probe.position = new Vector3(cam.transform.position.x + 14, 0, cam.transform.position.z + 19);
        Assert.True(cam.IsWithinBounds(probe));
        probe.position += Vector3.right * 2;
        Assert.False(cam.IsWithinBounds(probe));
        Assert.Equal("Console Screen", Find<Camera>("Game Camera").targetTexture.name);
    }

    [Fact]
    public void Cursor_SwitchesOverColliderAndRestores()
    {
        BuildGame();
        EngineHost.SetMousePosition(ScreenPoint(GameScene.Find("Screen").transform.position));
        Frames(1);
        // Over the screen's collider the cursor texture becomes Hand. Moving away restores the
        // default, which reads as null.
        Assert.Equal("Hand", EngineHost.CursorTexture.name);
        EngineHost.SetMousePosition(Vector3.zero);
        Frames(1);
        Assert.Null(EngineHost.CursorTexture);
    }

    [Fact]
    public void ObjectRotator_DragOnEmptySpaceSpinsThenEasesBack()
    {
        BuildGame();
        var row = GameScene.Find("Consoles").transform;
        EngineHost.SetMouseButton(0, true);
        Frames(1);
        // Dragging on empty space turns the row more than 20 degrees. After the release it eases
        // back to within 2 degrees over 120 frames.
        Assert.True(Drag(row) > 20);
        Up();
        Frames(120);
        Assert.True(Angle(row) < 2);
    }

    [Fact]
    public void ObjectRotator_PressOnCullingMaskDoesNotDrag_OwnMouseDownDoes()
    {
        BuildGame();
        var row = GameScene.Find("Consoles").transform;
        var button = GameScene.Find("upArrow");
        EngineHost.SetMousePosition(ScreenPoint(button.transform.position));
        EngineHost.PointerDown(button);
        Frames(1);
        // A press that starts on a console button turns the row less than 0.01 degrees. A press on
        // the row itself does turn it.
        Assert.True(Drag(row) < 0.01f);
        Up();
        EngineHost.PointerDown(row.gameObject);
        Frames(1);
        Assert.True(Drag(row) > 20);
    }
}
