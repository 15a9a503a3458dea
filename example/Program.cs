// The start: builds the scenes on the stand-ins in stubs/, runs frames at 60 a second and turns the
// taps read from standard input, one a line, into the calls that the scenes' buttons make.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program {
    static GUIManager gui;
    static ShopManager shop;
    static Transform cam, rig;

    static T Add<T>() where T : Component, new() => new GameObject().AddComponent<T>();

    static Transform Node(float scale) {
        var node = new GameObject().transform;
        node.localScale = new Vector3(scale, scale, scale);
        return node;
    }

    static void Main() {
        // Fixes the decimal point to '.', so F's output and the float.TryParse of taps read the
        // same on any machine, and the tests can parse them.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The chained assignment leaves bar holding the zero-scale node given to StartManager as
        // its ProgressBar.
        var bar = Add<StartManager>().ProgressBar = Node(0);
        SceneManager.sceneLoaded += BuildMain;
        // gui is set only in BuildMain, which runs inside Engine.Frame, so every field is filled
        // before the condition is checked again.
        for(int frame = 0; gui == null; frame++) {
            // One line each half second: frames 0, 30, 60 and on.
            if(frame % 30 == 0)
                Console.WriteLine("bar=" + F(bar.localScale.x));
            Engine.Frame(1 / 60f);
        }
        Console.WriteLine("bar=" + F(bar.localScale.x));

        // PrintState is the loop step, so each input line, even one matching no case, prints one
        // state line, and end of input ends Main.
        for(string line; (line = Console.ReadLine()) != null; PrintState()) {
            var tap = line.Split(' ');
            // A last word that does not parse leaves 0, so 'start' gives arg 0, and 'planet 1'
            // gives num 1.
            float.TryParse(tap[^1], out float arg);
            int num = (int)arg;
            switch(tap[0]) {
                case "start": gui.StartButton(); break;
                case "second": gui.SecondChanceButton(); break;
                case "restart": gui.RestartButton(); break;
                case "home": gui.HomeButton(); break;
                case "garage": gui.GarageButton(false); break;
                case "back": gui.GarageButton(true); break;
                case "rate": gui.RateButton(); break;
                case "die": EventManager.Death(); break;
                case "background": gui.ChoosePlanetBlocker(0); break;
                // Cases are tried in order: while the planet's blocker is active, the tap goes to
                // ChoosePlanetBlocker; otherwise it falls to the next case.
                case "planet" when gui.PlanetButtons[num].blocker.activeSelf: gui.ChoosePlanetBlocker(num); break;
                case "planet": gui.ChoosePlanet(num); break;
                case "wait":
                    // Runs round(seconds × 60) frames: 'wait 1.2' is 72 frames, and 'wait 0' is
                    // none.
                    for(int i = 0; i < MathF.Round(arg * 60); i++)
                        Engine.Frame(1 / 60f);
                    break;
                // Skips the eight letters and the space and passes the rest as text: 'crystals
                // 120' gives "120".
                case "crystals": gui.ChangeCrystals(line[9..]); break;
            }
        }
    }

    static void BuildMain(string scene) {
        var follow = Add<SmoothFollow>();
        follow.offset = new Vector3(0, 12, -6);
        rig = follow.transform;
        rig.position = new Vector3(0, 20, 0);
        cam = Add<Camera>().transform;
        cam.localPosition = new Vector3(1, 0, -10);
        cam.localEulerAngles = new Vector3(0, 90, 0);
        var player = Node(1);
        player.localEulerAngles = new Vector3(0, 0, 60);
        Add<GameManager>().Player = player;
        Add<ScoreManager>();
        Add<DifficultyManager>();
        shop = Add<ShopManager>();
        shop.Skins = new[] { new GameObject(), new GameObject() };
        shop.SelectButton = Add<Button>();
        shop.BackButton();

        gui = Add<GUIManager>();
        gui.CurrentScore = Add<Text>();
        gui.Crystals = Add<Text>();
        gui.DeathScreen = Add<CanvasGroup>();
        gui.SkinPreview = Node(1);
        gui.PreviewCam = Add<Camera>();
        gui.BGButton = Add<Image>();
        gui.BGButton.enabled = false;
        gui.MainMenuElements = new[] { Node(0), Node(0), Node(0), Node(0) };
        gui.ShopElements = new[] { Node(0), Node(0) };
        gui.DeathScreenElements = new[] { Node(0), Node(0), Node(0) };
        gui.ShareBest = new[] { Add<TMP_Text>(), Add<TMP_Text>(), Add<TMP_Text>() };
        // Three planets with scoreToOpen 0, 3 and 6; only planets 1 and 2 get an info bubble and a
        // score-to-open text, and only planet 0's best bubble starts at scale 1.
        gui.PlanetButtons = Enumerable.Range(0, 3).Select(i => new GUIManager.PlanetInterface {
            btn = Add<Button>(),
            blocker = new GameObject(),
            InfoBubble = i > 0 ? Node(0) : null,
            BestBubble = Node(i == 0 ? 1 : 0),
            BestText = Add<TMP_Text>(),
            ScoreToOpenText = i > 0 ? Add<TMP_Text>() : null,
            scoreToOpen = 3 * i
        }).ToArray();
    }

    /// <summary>
    /// Rounds to two places; adding 0f turns -0 into 0, so -0.001 prints '0', not '-0'.
    /// </summary>
    static string F(float value) => (MathF.Round(value, 2) + 0f).ToString();

    static string Scales(Transform[] elements) => string.Join(",", elements.Select(e => F(e.localScale.x)));

    static void PrintState() {
        var at = rig.position;
        // facing is the dot of the rig's forward with the unit vector from the rig to the origin,
        // which is 1 when the rig looks straight at the origin.
        var state = $"timeScale={F(Time.timeScale)} camX={F(cam.localPosition.x)} camZ={F(cam.localPosition.z)} camTurn={F(cam.localEulerAngles.y)}"
            + $" rig={F(at.x)},{F(at.y)},{F(at.z)} facing={F(System.Numerics.Vector3.Dot(rig.forward, -at.normalized))}"
            + $" score={gui.CurrentScore.text} scoreShown={gui.CurrentScore.enabled} menu={Scales(gui.MainMenuElements)} shop={Scales(gui.ShopElements)}"
            + $" death={Scales(gui.DeathScreenElements)} secondActive={gui.DeathScreenElements[0].gameObject.activeSelf} preview={gui.SkinPreview.gameObject.activeSelf}";
        for(int i = 0; i < 3; i++) {
            var planet = gui.PlanetButtons[i];
            state += $" best{i}={planet.BestText.text} share{i}={gui.ShareBest[i].text} open{i}={planet.ScoreToOpenText?.text} blocker{i}={planet.blocker.activeSelf}"
                + $" bestBubble{i}={F(planet.BestBubble.localScale.x)} info{i}={(planet.InfoBubble == null ? "-" : F(planet.InfoBubble.localScale.x))}";
        }
        // Newlines inside texts are written as a backslash and n, so each state stays on one
        // output line.
        Console.WriteLine((state + $" bg={gui.BGButton.enabled} select={shop.SelectButton.interactable} crystals={gui.Crystals.text}").Replace("\n", "\\n"));
    }
}
