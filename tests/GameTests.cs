/*
 * Drives the game through the stub engine a frame at a time, pressing keys and clicking screen
 * points, then checks Main's static counts, the sounds recorded, the renderers' pictures and the
 * frame's GUI texts. Scene.Load leaves Main's counts as they were, so each test compares with
 * values it reads at its start. StartRound opens a round and finds its panel; the sum Alpha0 +
 * last % 9 + 1 presses another panel's key to close a round as a wrong bite.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Main's counts and the engine's state are static, as in Unity
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
    /// <summary>
    /// xUnit makes a new instance for each test, so this initializer gives every test a freshly
    /// loaded scene.
    /// </summary>
    private readonly Main main = Scene.Load();

    public GameTests() {
        // As the first frame of the new scene, this click also runs every script's Awake and
        // Start.
        Click(95, 580); // about 10 s of waiting, whatever an earlier test left
    }

    private static void Click(float x, float y) {
        Engine.Frame(KeyCode.None, new Vector3(x, y, 0));
    }

    private static Texture Picture(GameObject o) {
        return o.GetComponent<Renderer>().material.mainTexture;
    }

    // starts a round with the key, and finds its panel as a player does: the one that flickers
    private int StartRound(KeyCode key) {
        // The key frame opens the round; the panel number is 1-based, so panel n is main.panel[n -
        // 1], and 50 frames (1 s) without a hidden panel fail the test.
        Engine.Frame(key);
        for (int frame = 0; frame < 50; frame++) {
            Engine.Frame();
            int hidden = Array.FindIndex(main.panel, p => !p.GetComponent<Renderer>().enabled);
            if (hidden >= 0) {
                return hidden + 1;
            }
        }
        throw new Xunit.Sdk.XunitException("no panel flickers");
    }

    // frames between the first two changes of what was seen
    private static int Period<T>(List<T> seen) {
        // Indices where a value differs from the one before: for true, true, false, false, true
        // the changes are at 2 and 4, a period of 2 frames; fewer than two changes throws.
        var changes = Enumerable.Range(1, seen.Count - 1).Where(i => !seen[i].Equals(seen[i - 1])).ToList();
        return changes[1] - changes[0];
    }

    private void AssertWaiting() {
        // The start flag running again after one frame is taken as the sign that the round is over
        // and the game waits for a key.
        Engine.Frame();
        Assert.Equal(FlashAnimStatus.STATE_RUNING, main.flgStart.status);
    }

    [Fact]
    public void AKeyStartsARoundAndPutsTheLastPanelBack() {
        int total = Main.numTotal, last = StartRound(KeyCode.Alpha0);
        // For last 9 this is Alpha1, for last 3 Alpha4: never the target's own key.
        Engine.Frame(KeyCode.Alpha0 + last % 9 + 1);
        Engine.Frame();
        Engine.sounds.Clear();
        Engine.Frame(KeyCode.Keypad0);
        Engine.Frame();
        Assert.Equal(new Vector3(-0.457f, 1.6f, 5), main.bone.transform.position);
        Assert.Same(main.boneBitePic[0], Picture(main.panel[last - 1]));
        Assert.Equal(new[] { "outMic" }, Engine.sounds);
        Assert.Equal(total + 2, Main.numTotal);
        Assert.Equal(FlashAnimStatus.STATE_NONE, main.flgStart.status);
    }

    [Fact]
    public void TheBoneFallsWhileItsPanelFlickersAndTheWallMoves() {
        int target = StartRound(KeyCode.Alpha0);
        float y = main.bone.transform.position.y;
        var shown = new List<bool>();
        var walls = new List<Texture>();
        for (int frame = 0; frame < 80; frame++) {
            Engine.Frame();
            shown.Add(main.panel[target - 1].GetComponent<Renderer>().enabled);
            walls.Add(Picture(main.bgWall));
        }
        Assert.Equal(y - 1.6f / Main.timeWaiting, main.bone.transform.position.y, 3);
        Assert.InRange(Period(shown), 19, 22); // 0.4 s
        Assert.InRange(Period(walls), 24, 27); // 0.5 s
        // Every wall picture seen was a waitPic one, and both of them were seen.
        Assert.True(walls.ToHashSet().SetEquals(main.waitPic.Cast<Texture>()));
    }

    [Theory]
    [InlineData(KeyCode.Alpha0, KeyCode.Alpha0, false)] // left: key n is panel n
    [InlineData(KeyCode.Keypad1, KeyCode.Keypad0, true)] // right: key n is panel 10 - n
    public void ThePanelsKeyBitesIt(KeyCode start, KeyCode keys, bool right) {
        var bitten = new HashSet<int>();
        // Targets are random, so rounds repeat until all nine panels have been bitten, with 200
        // rounds as the cap.
        for (int round = 0; round < 200 && bitten.Count < 9; round++) {
            int bites = Main.numBite, done = Main.numComplete, target = StartRound(start);
            // Odd rounds wait 40 frames (0.8 s) before biting, even rounds none.
            for (int frame = round % 2 * 40; frame > 0; frame--) {
                Engine.Frame(); // every other bite late in the drop, when its wall is on its second picture
            }
            Engine.sounds.Clear();
            // The right key for panel t: on the left Alpha0 + t, on the right Keypad0 + 10 - t, so
            // panel 3 takes Keypad7.
            Engine.Frame(keys + (right ? 10 - target : target));
            var walls = Enumerable.Range(0, 55).Select(frame => { Engine.Frame(); return Picture(main.bgWall); }).ToList();
            Assert.InRange(walls.Count(wall => wall == main.bitePic[1]), 24, 27); // the bite's animation, 0.5 s a picture
            Assert.Equal((bites + 1, done + 1), (Main.numBite, Main.numComplete));
            Assert.Equal(new[] { "sucMic", "biteMic", "hitMic" }, Engine.sounds);
            Assert.Same(main.boneBitePic[1], Picture(main.panel[target - 1]));
            AssertWaiting();
            bitten.Add(target);
        }
        Assert.Equal(9, bitten.Count);
    }

    [Fact]
    public void AnotherKeyIsAWrongBite() {
        int bites = Main.numBite, done = Main.numComplete, target = StartRound(KeyCode.Alpha0);
        Engine.sounds.Clear();
        Engine.Frame(KeyCode.Alpha0 + target % 9 + 1);
        Engine.Frame();
        Assert.Equal((bites, done + 1), (Main.numBite, Main.numComplete));
        Assert.Equal(new[] { "failMic", "hitMic" }, Engine.sounds);
        Assert.Same(main.boneBitePic[2], Picture(main.panel[target - 1]));
        AssertWaiting();
    }

    [Fact]
    public void TheBoneFallingThroughIsAMiss() {
        Click(45, 580); // 0.1 s of waiting
        int done = Main.numComplete, frames = 0;
        Engine.Frame(KeyCode.Alpha0);
        Engine.Frame();
        Engine.sounds.Clear();
        // Counts the frames the bone stays shown after the round opens with 0.1 s of waiting.
        for (; main.bone.GetComponent<Renderer>().enabled; frames++) {
            Engine.Frame();
        }
        Engine.Frame();
        Engine.Frame();
        Assert.InRange(frames, 6, 7); // 1.2 × 0.1 s
        Assert.Equal(main.startPos, main.bone.transform.position);
        Assert.Equal(new[] { "inMic", "hitMic" }, Engine.sounds);
        Assert.Same(main.waitPic[1], Picture(main.bgWall));
        // Exactly one panel, the round's, shows boneBitePic[2], the picture a wrong bite also
        // leaves.
        Assert.Single(main.panel, p => Picture(p) == main.boneBitePic[2]);
        Assert.Equal(done, Main.numComplete);
        AssertWaiting();
        Engine.Frame(KeyCode.Alpha0);
        Engine.Frame();
        Assert.True(main.bone.GetComponent<Renderer>().enabled); // the next round shows it again
    }

    [Fact]
    public void TheWaitingSliderSetsTheTimeShownBesideIt() {
        Click(60, 580);
        // The slider's value is checked to 3 decimals, and the label beside it rounds it to one:
        // 3.085 shows as "3.1s".
        Assert.Equal(3.085f, Main.timeWaiting, 3);
        Assert.Contains("3.1s", Engine.texts);
    }

    [Fact]
    public void TheVolumeSliderSetsTheMusic() {
        // An AudioSource starts at volume 1 and Scene sets none, so 0.15 comes from the game in
        // the constructor's frame.
        Assert.Equal(0.15f, main.bgMusic.volume);
        Click(265, 580);
        Assert.Equal(0.5f, main.bgMusic.volume);
    }

    [Fact]
    public void TheScoreLineCountsBitesAndRounds() {
        int bites = Main.numBite, total = Main.numTotal, target = StartRound(KeyCode.Alpha0);
        Engine.Frame(KeyCode.Alpha0 + target);
        Assert.Contains($"Bite:{bites + 1}   Total:{total + 1}", Engine.texts);
    }

    [Fact]
    public void TheResultsWindowShowsTheCountsAndHoldsTheRound() {
        Engine.Frame(KeyCode.Alpha0 + StartRound(KeyCode.Alpha0) % 9 + 1); // a wrong bite: done differs from bites
        int total = Main.numTotal;
        Click(410, 575);
        var counts = new[] { "", "Bite:", Main.numBite + "", "Done:", Main.numComplete + "", "Total:", total + "" };
        // Compares what follows the Result button: SkipWhile stops at "[Result]" and Skip(1) drops
        // it.
        Assert.Equal(counts.Append("[Restart]").Append("[Quit]"), Engine.texts.SkipWhile(t => t != "[Result]").Skip(1));
        Engine.sounds.Clear();
        Engine.Frame(KeyCode.Alpha0);
        Engine.Frame();
        Assert.Equal(total, Main.numTotal);
        Assert.Empty(Engine.sounds); // no hitMic again and again
    }

    [Fact]
    public void RestartClearsTheCountsAndClosesTheResults() {
        StartRound(KeyCode.Alpha0);
        Click(410, 575);
        // Rects inside GUI.Window are relative to the window's corner, so this point falls on its
        // Restart button.
        Click(350, 345);
        Assert.Equal((0, 0, 0), (Main.numBite, Main.numComplete, Main.numTotal));
        Engine.Frame(KeyCode.Alpha0);
        Engine.Frame();
        Assert.DoesNotContain("[Restart]", Engine.texts);
        Assert.Equal(1, Main.numTotal);
    }

    [Fact]
    public void QuitEndsTheGame() {
        var screen = new StringWriter();
        // Three commands for the top-level program; Quit ends its loop before the key line, so
        // only two reports print "sounds:".
        Console.SetIn(new StringReader("click 410 575\nclick 440 345\nkey Alpha0\n"));
        Console.SetOut(screen);
        typeof(Scene).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
        Assert.Equal(2, screen.ToString().Split("sounds:").Length - 1);
    }

    [Fact]
    public void TheStartFlagRunsItsFramesWhileWaitingAndStandsStillInARound() {
        var pictures = new List<Texture>();
        for (int frame = 0; frame < 20; frame++) {
            Engine.Frame();
            // Records a picture only when it changes, so the list is the animation's sequence.
            if (pictures.LastOrDefault() != Picture(main.flgStart.gameObject)) {
                pictures.Add(Picture(main.flgStart.gameObject));
            }
        }
        // Three frames and back to the first within 20 frames, so the animation loops.
        Assert.Equal(main.flgStart.texs.Append(main.flgStart.texs[0]), pictures);
        Assert.Same(main.flgEnd.tex, Picture(main.flgEnd.gameObject));
        StartRound(KeyCode.Alpha0);
        Assert.Same(main.flgStart.tex, Picture(main.flgStart.gameObject));
    }

    [Fact]
    public void StrayKeysAndClicksChangeNothing() {
        int total = Main.numTotal;
        main.bgameStart = false; // key 0 starts nothing then, keys 2–9 never
        foreach (int key in new[] { 0, 2, 3, 4, 5, 6, 7, 8, 9 }) {
            Engine.Frame(KeyCode.Alpha0 + key);
            Engine.Frame();
        }
        Assert.Equal(total, Main.numTotal);
        StartRound(KeyCode.Keypad1);
        int done = Main.numComplete;
        // Bite keys run from 1 to 9, so Alpha0 bites no panel and leaves the round open.
        Engine.Frame(KeyCode.Alpha0);
        Engine.Frame();
        Assert.Equal(done, Main.numComplete);
        Click(410, 575);
        // A second click on the Result button still leaves the window shown.
        Click(410, 575);
        Assert.Contains("[Restart]", Engine.texts);
    }

    [Fact]
    public void NoPanelIsPickedTwiceInARow() {
        int last = StartRound(KeyCode.Alpha0);
        for (int round = 0; round < 40; round++) {
            Engine.Frame(KeyCode.Alpha0 + last % 9 + 1);
            Engine.Frame();
            int next = StartRound(KeyCode.Alpha0);
            Assert.NotEqual(last, next);
            last = next;
        }
    }
}
