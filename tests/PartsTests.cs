/*
 * Unit tests for standalone pieces: an XML-serializable dictionary, the main-thread dispatcher,
 * the hyphenator, Settings encoding and file handling, and the button, slider, switch and dialog
 * components. Tests that touch the engine first call Helpers.NewEngine for fresh scene objects and
 * an empty data folder. Component tests build an inactive GameObject with Helpers.Inactive, call
 * Set with each named part, then activate it and step Engine.Frame or call Click to drive it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using garlenia.Tools;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PartsTests {
    [Fact]
    public void XmlSerializableDictionaryRoundTripsThroughXmlSerializer() {
        var d = new XmlSerializableDictionary<string, int> { { "one", 1 }, { "two", 2 } };
        var xs = new XmlSerializer(typeof(XmlSerializableDictionary<string, int>));
        var sw = new StringWriter();
        xs.Serialize(sw, d);
        var back = (XmlSerializableDictionary<string, int>)xs.Deserialize(new StringReader(sw.ToString()));
        // A dictionary serialized with XmlSerializer and read back must equal the original.
        Assert.Equal(d, back);

        // An empty root element reads as an empty dictionary rather than failing.
        var empty = (XmlSerializableDictionary<string, int>)xs.Deserialize(new StringReader("<Dictionary />"));
        Assert.Empty(empty);
    }

    [Fact]
    public void GrandCentralDispatchRunsOneActionAFrameAndSurvivesAThrowingOne() {
        Helpers.NewEngine();
        var gcd = new GameObject("dispatch", typeof(GrandCentralDispatch)).GetComponent<GrandCentralDispatch>();
        // sharedInstance stays null until the component has run a frame.
        Assert.Null(GrandCentralDispatch.sharedInstance());
        var ran = new List<int>();
        gcd.DispatchMainThread(() => ran.Add(1));
        gcd.DispatchMainThread(() => { throw new InvalidOperationException("boom"); });
        gcd.DispatchMainThread(() => ran.Add(3));

        // One queued action runs per frame: frame 1 runs the first, frame 2 the throwing one,
        // whose exception does not escape Engine.Frame, and frame 3 the third.
        Engine.Frame();
        Assert.Same(gcd, GrandCentralDispatch.sharedInstance());
        Assert.Equal(new[] { 1 }, ran);
        Engine.Frame();
        Assert.Equal(new[] { 1 }, ran);
        Engine.Frame();
        Assert.Equal(new[] { 1, 3 }, ran);

        // Worker threads dispatch while the main thread runs the queue.
        int done = 0;
        // The barrier releases all eight workers together so that their enqueues overlap.
        var start = new Barrier(8);
        var workers = Enumerable.Range(0, 8).Select(_ => new Thread(() => {
            start.SignalAndWait();
            // 8 × 25000 = 200000 actions; done++ runs inside Engine.Frame on the test thread, so
            // it needs no lock.
            for (int i = 0; i < 25000; i++) gcd.DispatchMainThread(() => done++);
        })).ToList();
        workers.ForEach(w => w.Start());
        // With one action per frame, at least 200000 frames are needed; the cap of 300000 ends the
        // loop if actions are lost, and it also waits until every worker has exited.
        for (int f = 0; f < 300000 && (done < 200000 || workers.Any(w => w.IsAlive)); f++) Engine.Frame();
        // A lost or doubled enqueue under contention would change this count.
        Assert.Equal(200000, done);
    }

    [Fact]
    public void HyphenatorSplitsAtSyllables() {
        // Russian words split at open syllables and after й, the English word splits between two
        // consonants, and a one-syllable word comes back whole as a single part.
        Assert.Equal(new[] { "мо", "ло", "ко" }, Hyphenator.hyphenateWord("молоко"));
        Assert.Equal(new[] { "вой", "на" }, Hyphenator.hyphenateWord("война"));
        Assert.Equal(new[] { "con", "tent" }, Hyphenator.hyphenateWord("content"));
        Assert.Equal(new[] { "sky" }, Hyphenator.hyphenateWord("sky"));
    }

    [Fact]
    public void SettingsEncodeAndDecodeKeepEverySettingAndNonXmlGivesDefaults() {
        var dir = Helpers.NewEngine();
        var s = new Settings { LaunchNumber = 2, Language = SystemLanguage.Russian };
        s.NightModeEnabled = true;
        s.FontSize = SettingsFontSize.Large;
        // GetItemByName gives an entry that can be written, so per-book state is part of the round
        // trip.
        s.BookState.GetItemByName("Book").currentPageOffset = 1234;

        var back = Settings.DecodeSettings(s.Encode());
        Assert.True(back.NightModeEnabled);
        Assert.Equal(SettingsFontSize.Large, back.FontSize);
        Assert.Equal(SystemLanguage.Russian, back.Language);
        Assert.Equal(2, back.LaunchNumber);
        Assert.Equal(1234, back.BookState.GetItemByName("Book").currentPageOffset);

        // Text that is not XML decodes to default settings instead of throwing.
        var fresh = Settings.DecodeSettings("not xml");
        Assert.False(fresh.NightModeEnabled);
        Assert.Equal(SettingsFontSize.Normal, fresh.FontSize);
        // Decoding bad text also leaves a settings.xml in the data folder.
        Assert.True(File.Exists(Path.Combine(dir, "settings.xml")));
        // A settings file already there is kept.
        s.Save();
        var file = File.ReadAllText(Path.Combine(dir, "settings.xml"));
        Settings.DecodeSettings("");
        // The saved file is read before and after decoding an empty string, and the two texts must
        // match.
        Assert.Equal(file, File.ReadAllText(Path.Combine(dir, "settings.xml")));
    }

    [Fact]
    public void BButtonShowsTheChildOfItsStateOnTheNextFrame() {
        Helpers.NewEngine();
        var go = Helpers.Inactive("button", typeof(BButton));
        var on = new GameObject("on");
        var off = new GameObject("off");
        on.transform.SetParent(go.transform);
        off.transform.SetParent(go.transform);
        // Only off is inactive, while on starts active, so the first frame must set both children
        // from the state.
        off.SetActive(false);
        var button = go.GetComponent<BButton>().Set("_goOn", on).Set("_goOff", off);
        int clicks = 0;
        button.OnClick = () => clicks++;
        go.SetActive(true);

        Engine.Frame();
        // IsOn is false at first, so after a frame off is shown and on is hidden.
        Assert.True(off.activeSelf);
        Assert.False(on.activeSelf);
        button.IsOn = true;
        button.Click();
        Engine.Frame();
        Assert.True(on.activeSelf);
        Assert.False(off.activeSelf);
        // Click ran OnClick once, and after a frame the children show the on state.
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void BSliderKeepsItsStateInTheAnimator() {
        Helpers.NewEngine();
        var go = Helpers.Inactive("slider", typeof(Animator), typeof(BSlider));
        var imgOff = new GameObject("off", typeof(Image)).GetComponent<Image>();
        var imgOn = new GameObject("on", typeof(Image)).GetComponent<Image>();
        var slider = go.GetComponent<BSlider>().Set("imgOff", imgOff).Set("imgOn", imgOn);
        go.SetActive(true);
        var animator = go.GetComponent<Animator>();
        int events = 0;
        slider.OnSlider += () => events++;

        slider.Init(false);
        Assert.False(slider.IsOn);
        slider.Init(true);
        Assert.True(slider.IsOn);
        // Init(true) sets IsOn and fires the OnNow trigger on the animator.
        Assert.Contains("OnNow", animator.triggers);
        slider.Click();
        Assert.False(slider.IsOn);
        // Click flips the state and raises OnSlider once; events is 1, so neither Init call raised
        // it.
        Assert.Equal(1, events);
        slider.IsOn = true;
        Assert.True(animator.GetBool("IsOn"));
        Assert.Equal(Color.white, imgOn.color);
        // Setting IsOn writes the animator's IsOn bool and colours the on image white and the off
        // image some other colour.
        Assert.NotEqual(Color.white, imgOff.color);
    }

    [Fact]
    public void SwitchButtonAndDialogCallBackWithTheNewState() {
        Helpers.NewEngine();
        var go = Helpers.Inactive("switch", typeof(SwitchButton), typeof(DialogOkCancel));
        var imgOn = new GameObject("on", typeof(Image)).GetComponent<Image>();
        var imgOff = new GameObject("off", typeof(Image)).GetComponent<Image>();
        var sw = go.GetComponent<SwitchButton>().Set("_imgOn", imgOn).Set("_imgOff", imgOff);
        go.SetActive(true);
        bool seen = false;
        sw.OnSwitch = () => seen = sw.IsOn;

        sw.Click();
        // The switch is already on when OnSwitch runs, so the callback reads IsOn true.
        Assert.True(seen);
        Assert.Equal(1F, imgOn.color.a);
        // The on image gets full alpha and the off image half.
        Assert.Equal(0.5F, imgOff.color.a);

        var dialog = go.GetComponent<DialogOkCancel>();
        var said = new List<string>();
        // With no handlers set, ClickOk must not throw, and it records nothing.
        dialog.ClickOk();
        dialog.OnOkClick = () => said.Add("ok");
        dialog.OnCancelClick = () => said.Add("cancel");
        dialog.ClickOk();
        dialog.ClickCancel();
        Assert.Equal(new[] { "ok", "cancel" }, said);
    }
}
