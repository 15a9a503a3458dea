/*
 * Runs the built example in its own dotnet process for each test, writes the taps to its standard
 * input and checks what it prints: the loading bar lines, then one state line per tap. Values are
 * pulled from a state line by name and compared as whole fields.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Each test runs the start afresh, as its user does, with its taps separated by ';'.
public class GameTests {
    /// <summary>
    /// Closing input makes the example's ReadLine return null, so it ends and ReadToEnd returns;
    /// the added newline ends the last tap.
    /// </summary>
    static string[] Run(string taps) {
        using var example = Process.Start(new ProcessStartInfo("dotnet", AppContext.BaseDirectory + "Example.dll") {
            RedirectStandardInput = true, RedirectStandardOutput = true
        });
        example.StandardInput.Write(taps.Replace(';', '\n') + "\n");
        example.StandardInput.Close();
        return example.StandardOutput.ReadToEnd().Split('\n');
    }

    // The state line printed after each tap.
    static string[] States(string taps) => Run(taps).Where(l => l.StartsWith("timeScale=")).ToArray();

    /// <summary>
    /// The value runs up to the next space; \b stops a name from matching the tail of a longer
    /// name, and an absent name gives empty text.
    /// </summary>
    static string Get(string state, string name) => Regex.Match(state, $@"\b{name}=(\S*)").Groups[1].Value;

    static int Score(string state) => int.Parse(Get(state, "score"));

    /// <summary>
    /// Verbatim text, so the \n here is two characters, backslash and n, matching how the state
    /// line writes a newline.
    /// </summary>
    static string Best(object score) => $@"Best\n<size=75%>{score}</size>";

    /// <summary>
    /// Padding both sides with spaces makes each pair match a whole field, so 'score=2' will not
    /// match 'score=25'.
    /// </summary>
    static void Has(string state, params string[] pairs) {
        foreach(var pair in pairs)
            Assert.Contains($" {pair} ", $" {state} ");
    }

    [Fact]
    public void LoadingBarFillsOverTwoSecondsThenMainIsBuilt() {
        var lines = Run("wait 0");
        var bars = lines.TakeWhile(l => l.StartsWith("bar=")).Select(l => float.Parse(l[4..])).ToArray();
        Assert.Equal(0, bars[0]);
        Assert.InRange(bars[^1], 1, 1.05f);
        Assert.Equal(bars.OrderBy(b => b), bars);
        // Five prints at frames 0 to 120 plus the one after the loop mean main is built in the
        // 121st to 150th frame, about two to two and a half seconds.
        Assert.Equal(6, bars.Length);
        Assert.StartsWith("timeScale=0 ", lines[bars.Length]);
    }

    [Fact]
    public void MainMenuPopsInFrozenWithBestsAndLockedPlanets() {
        var s = States("wait 0.1;wait 1");
        // After 0.1 s, the first two menu elements are partway grown and the last two are still at
        // 0.
        Assert.Matches(@" menu=0\.\d+,0\.\d+,0,0 ", s[0]);
        Has(s[1], "timeScale=0", "menu=1,1,1,1", "shop=0,0", "best1=" + Best(0), "share1=" + Best(0), "blocker0=False", "blocker2=True");
        Assert.Contains(@" open2=<size=75%>Rich</size>\n<size=125%>6</size>", s[1]);
    }

    [Fact]
    public void StartHidesMenusFliesCameraInThenRunsTimeIgnoringAnotherStart() {
        // s[i] is the state after tap i, counting from 0; the second start comes while timeScale
        // is still 0, before the run has begun.
        var s = States("wait 1;start;wait 1.2;start;wait 1.3;wait 1.5");
        Has(s[2], "timeScale=0", "menu=0,0,0,0");
        Has(s[4], "camX=0", "camZ=0", "camTurn=0");
        Has(s[5], "timeScale=1", "scoreShown=True", "preview=False");
    }

    [Fact]
    public void PlayCountsScoreAndRigFollowsPlayer() {
        var s = States("start;wait 4;wait 6");
        Assert.True(Score(s[2]) > Score(s[1]));
        Has(s[2], "rig=-10.39,6,-6");
        Assert.True(float.Parse(Get(s[2], "facing")) > float.Parse(Get(s[1], "facing")));
    }

    [Fact]
    public void DeathStopsRunAndSavesNewBest() {
        var s = States("start;wait 5.5;die;wait 2");
        Has(s[3], "timeScale=0", "camZ=-8", "rig=" + Get(s[2], "rig"), "score=" + Score(s[2]), "death=1,1,1",
            "secondActive=True", "best0=" + Best(Score(s[2])), "share0=" + Best(Score(s[2])));
    }

    [Fact]
    public void SecondChanceResumesRunOnlyOnce() {
        // s[6] is the second death, and s[7] shows the second chance is no longer offered.
        var s = States("start;wait 2.8;die;wait 2;second;wait 3;die;wait 1");
        Has(s[5], "timeScale=1", "camZ=0", "death=0,0,0");
        Assert.True(Score(s[5]) > Score(s[3]));
        Assert.NotEqual(Get(s[3], "rig"), Get(s[5], "rig"));
        Has(s[7], "secondActive=False");
    }

    [Fact]
    public void RestartStartsScoreAgainWithSecondChance() {
        var s = States("start;wait 6;die;wait 1;second;wait 1;die;wait 1;restart;wait 2;die;wait 1");
        Has(s[9], "timeScale=1", "camZ=0", "death=0,0,0");
        // A lower score after the restart than just before it shows that counting began again from
        // zero.
        Assert.True(Score(s[9]) < Score(s[7]));
        Has(s[11], "secondActive=True");
    }

    [Fact]
    public void HomeReturnsToSideViewAndMenu() {
        var s = States("start;wait 5;die;wait 1;home;wait 3");
        Has(s[5], "camX=1", "camZ=-10", "camTurn=90", "scoreShown=False", "menu=1,1,1,1", "death=0,0,0", "preview=True",
            "best0=" + Best(Score(s[3])));
    }

    [Fact]
    public void GarageSwitchesMenusAndIgnoresTapsMidSwitch() {
        var s = States("wait 1;garage;back;wait 2;back;wait 2");
        Has(s[3], "menu=0,0,0,0", "shop=1,1", "select=False");
        Has(s[5], "menu=1,1,1,1", "shop=0,0");
    }

    [Fact]
    public void ChosenPlanetShowsItsBestAndCountsRuns() {
        var s = States("start;wait 6;die;wait 1;home;wait 3;planet 1;wait 1;start;wait 5;die");
        Has(s[7], "bestBubble0=0", "bestBubble1=1");
        Has(s[10], "best0=" + Get(s[7], "best0"), "best1=" + Best(Score(s[10])));
    }

    [Fact]
    public void LockedPlanetTapOpensInfoAndDoesNotChooseIt() {
        var s = States("wait 1;planet 2;wait 1;background;wait 1;start;wait 5;die");
        Has(s[2], "info1=0", "info2=1", "bestBubble2=0", "bg=True");
        Has(s[4], "info2=0", "bg=False");
        Has(s[7], "best0=" + Best(Score(s[7])), "best2=" + Best(0));
    }

    [Fact]
    public void PlanetOpensWhenPreviousBestReachesItsScoreAndBestOnlyRises() {
        // The best on planet 0 goes 2, 3, 3: a score of 2 leaves planet 1 locked, 3 reaches its
        // scoreToOpen and opens it while planet 2 still needs 6 on planet 1, and a later 1 does
        // not lower the best.
        var s = States("start;wait 5;die;restart;wait 4;die;restart;wait 2;die");
        Has(s[2], "score=2", "blocker1=True");
        Has(s[5], "score=3", "blocker1=False", "blocker2=True");
        Has(s[8], "score=1", "best0=" + Best(3));
    }

    [Fact]
    public void CrystalsCounterShowsItsText() {
        Has(States("crystals 120")[0], "crystals=120");
    }

    [Fact]
    public void RateOpensTheStorePage() {
        Assert.Contains("OpenURL market://details?id=com.example.spacegame", Run("rate"));
    }
}
