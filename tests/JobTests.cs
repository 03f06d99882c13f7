/*
 * The tests drive the example host: each run feeds typed lines to its entry point through a
 * redirected console and compares the printed menu lines or per-frame curls with fixed strings.
 * The constructor runs before every test, so each starts in its own empty temporary folder with
 * the clock at zero and the mod's underscore-named static arrays cleared. Settings are checked in
 * the preferences file written in that folder, or by running the host twice in one test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Il2CppSLZ.Marrow;
using UnityEngine;
using WigglesHandSigns;
using Xunit;

// One test a job of ../shared/jobs.md, typed into the example host; each clears the mod's static
// state and starts in a new empty folder.
public class JobTests
{
    /// <summary>
    /// Curls read in Curls' order: thumb, index, middle, ring, pinky; 0 means the finger is
    /// straight.
    /// </summary>
    private const string Rock = "1 0 1 1 0", Peace = "1 0 0 1 1", Middle = "1 1 0 1 1", CallMe = "0 1 1 1 0";

    // Curls for grip 1 and trigger 1 with no sign shown.
    private const string Fist = "1 1 1 1 1", Grip = "right grip=1 trigger=1\n";
    /// <summary>
    /// A relative path, so it resolves inside the folder that the constructor makes current.
    /// </summary>
    private const string Prefs = "UserData/MelonPreferences.cfg";

    // A sign that a tap clears in update still shows in that frame: fixed update wrote it first.
    private const string Tap = "right stick=1\nright stick=0\n";

    public JobTests()
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        Time.unscaledTime = 0f;

        // The mod's state is static, so a run in one test would otherwise carry its signs into the
        // next; Array.Clear zeroes the elements and keeps each array's length.
        foreach (FieldInfo f in typeof(HandSignsMod).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
        {
            if (f.Name.StartsWith("_") && f.FieldType.IsArray)
            {
                Array.Clear((Array)f.GetValue(null));
            }
        }
    }

    private static string[] Run(string input)
    {
        StringWriter output = new StringWriter();
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        // This runs the host's whole loop, which returns once ReadLine gives null at the end of
        // the input.
        Assembly.Load("Example").EntryPoint.Invoke(null, new object[] { new string[0] });
        return output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
    }

    // The right hand's curls after each frame.
    private static string[] Right(string input)
    {
        // Only frame lines start with "left "; the menu lines printed at start are dropped.
        return Run(input).Where(l => l.StartsWith("left ")).Select(l => l.Split("right ")[1]).ToArray();
    }

    [Fact]
    public void LoadCreatesTheModFromMelonInfoAndBuildsItsPage()
    {
        Assert.Equal(
            new[] { "Enabled: True", "Button: StickClick", "Show When: Fist", "Left Hand: None", "Right Hand: None", "Clear Both" },
            Run(""));
    }

    [Fact]
    public void TapStepsTheSignOnReleaseButNotWhileHolding()
    {
        // The fifth release wraps to no sign, but its frame still shows CallMe; after hold=1 the
        // host's fist shows and the tap steps nothing.
        Assert.Equal(
            new[] { Fist, Fist, Rock, Rock, Peace, Peace, Middle, Middle, CallMe, CallMe, CallMe, Fist, Fist, Fist, Fist },
            Right(Grip + Tap + Tap + Tap + Tap + Tap + "right hold=1\n" + Tap + "right hold=0"));
    }

    [Fact]
    public void HoldingTheButtonClearsAtOnceAndReleaseDoesNotStep()
    {
        // After 0.6 seconds held, the sign clears, though that frame still shows Rock; the release
        // then gives Fist, not Peace.
        Assert.Equal(
            new[] { Fist, Fist, Rock, Rock, Rock, Rock, Fist },
            Right(Grip + Tap + "right stick=1\nwait 0.5\nwait 0.1\nright stick=0"));
    }

    [Fact]
    public void SignIsWrittenInEachUpdateButNotWhileHolding()
    {
        Assert.Equal(new[] { Fist, Fist, Rock, Fist, Rock }, Right(Grip + Tap + "right hold=1\nright hold=0"));
        BaseController c = BoneLib.Player.RightHand.Controller;
        HandSignsMod mod = new HandSignsMod();

        // The new mod still writes Rock with no menu press, since the sign lives in the static
        // arrays left from the run above.
        foreach (Action update in new Action[] { mod.OnUpdate, mod.OnLateUpdate, mod.OnFixedUpdate })
        {
            c._processedIndex = 1f;
            update();
            Assert.Equal(0f, c._processedIndex);
        }
    }

    [Fact]
    public void TurningOffSavesClearsAndStopsInputAndShowing()
    {
        Assert.Equal(
            new[] { Fist, Fist, Rock, Fist, Fist, Fist, Fist, Fist, Fist },
            Right(Grip + Tap + "menu Enabled\n" + Tap + "menu Enabled\nmenu Enabled\nmenu Right Hand"));
        Assert.Contains("Enabled = False", File.ReadAllLines(Prefs));
    }

    [Fact]
    public void OnlyTheChosenButtonCycles()
    {
        Assert.Equal(
            new[] { Fist, Fist, Fist, Fist, Fist, Rock, Rock, Rock, Rock, Rock, Peace },
            Right(Grip + "menu Button\n" + Tap + "right upper=1\nright upper=0\nmenu Button\n"
                + "right upper=1\nright upper=0\nright lower=1\nright lower=0"));
        Assert.Contains("Button = LowerButton", File.ReadAllLines(Prefs));
    }

    [Fact]
    public void ShowWhenRuleFollowsTheMenu()
    {
        // Under Fist, trigger 0.5 does not show the sign but 0.6 does; under GripOnly, grip 0.6
        // does not but 0.7 does; under Always, grip 0 shows it.
        Assert.Equal(
            new[] { "0 0 0 0 0", "1 0.5 1 1 1", Rock, Rock, "0.6 0 0.6 0.6 0.6", Rock, Rock, Rock },
            Right("menu Right Hand\nright grip=1 trigger=0.5\nright trigger=0.6\nmenu Show When\n"
                + "right grip=0.6 trigger=0\nright grip=0.7\nmenu Show When\nright grip=0"));
        Assert.Contains("ShowWhen = Always", File.ReadAllLines(Prefs));
    }

    [Fact]
    public void HandMenusSetEachHandsSign()
    {
        Assert.Equal(
            "left 1 0 0 1 1  right 1 0 1 1 0",
            Run("left grip=1 trigger=1\n" + Grip + "menu Left Hand\nmenu Left Hand\nmenu Right Hand").Last());
    }

    [Fact]
    public void ClearBothClearsBothSigns()
    {
        Assert.Equal(
            "left 1 1 1 1 1  right 1 1 1 1 1",
            Run("left grip=1 trigger=1\n" + Grip + "menu Left Hand\nmenu Right Hand\nmenu Clear Both").Last());
    }

    [Fact]
    public void SettingsPersistAndUnknownValuesFallBack()
    {
        Run("menu Enabled\nmenu Button\nmenu Show When");
        Assert.Equal(new[] { "Enabled: False", "Button: UpperButton", "Show When: GripOnly" }, Run("").Take(3));
        // With both values unreadable, stick click still steps and the sign waits for a full fist,
        // as under the defaults.
        File.WriteAllText(Prefs, "[WigglesHandSigns]\nButton = Bogus\nShowWhen = Bogus\n");
        Assert.Equal(
            new[] { "1 0 1 1 1", "1 0 1 1 1", "1 0 1 1 1", Rock },
            Right("right grip=1 trigger=0\n" + Tap + "right trigger=1"));
    }
}
