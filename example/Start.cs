using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: builds the game scene from the classes of src/, runs the frame loop and
/// turns typed commands into input.
/// </summary>
public static class Start
{
    /// <summary>
    /// Real seconds handed to each RunFrame; the stub scales them by Time.timeScale, so at scale 1
    /// one game second takes 50 frames.
    /// </summary>
    public const float FrameTime = 0.02f;

    /// <summary>
    /// Root of every UI object; State walks only this tree.
    /// </summary>
    static Transform canvas;
    static ThrophySystem trophies;
    static OptionHandler options;

    public static void Main(string[] args)
    {
        // Only the first argument is read; one that is not an integer throws FormatException
        // before anything is built.
        if (args.Length > 0) UnityEngine.Random.InitState(int.Parse(args[0]));
        Load();
        Console.Write(State());
        string line;
        // The loop ends on end of input, which reaches Application.Quit below; a Quit click
        // returns out of Main without it.
        while ((line = Console.ReadLine()) != null)
        {
            if (!Run(line)) return;
        }
        Application.Quit();
    }

    /// <summary>
    /// Registers the scene as scene 0, loads it and runs its first frame.
    /// </summary>
    public static void Load()
    {
        SceneManager.Register(0, Build);
        SceneManager.LoadScene(0);
        // This first frame runs Start and then Update on every active behaviour, so the state Main
        // prints first already shows one frame.
        Frame();
    }

    /// <summary>
    /// Runs one command and prints the state; false once the game has quit.
    /// </summary>
    public static bool Run(string line)
    {
        // Only spaces separate words and repeated ones are dropped, so a blank line is ignored and
        // prints no state.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        float number = 0;
        // A number counts only with exactly two words, read with a dot as decimal point: "wait
        // 0.5" gives 0.5, while "wait 1 2" and "wait 0,5" fail and give an error.
        bool hasNumber = words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        List<KeyCode> keys = new List<KeyCode>();
        switch (words[0])
        {
            case "press":
                for (int i = 1; i < words.Length; i++)
                {
                    // Enum.TryParse is case-sensitive here and also accepts digits, so "99"
                    // parses; IsDefined then rejects any value outside KeyCode.
                    if (!Enum.TryParse(words[i], out KeyCode key) || !Enum.IsDefined(key)) return Error("unknown key: " + words[i]);
                    keys.Add(key);
                }
                if (keys.Count == 0) return Error("press needs a key");
                // All listed keys go down in the same frame, so "press LeftControl R" is seen as a
                // combination.
                Press(keys.ToArray());
                break;
            case "scroll":
                if (!hasNumber) return Error("scroll needs a number");
                // The wheel value lasts one frame; Input.EndFrame resets it to 0.
                Input.Scroll(number);
                Frame();
                break;
            case "wait":
                if (!hasNumber) return Error("wait needs seconds");
                Wait(number);
                break;
            case "click":
                // Click already ran the frame; for Quit it ran none, and Run returns false before
                // printing any state.
                if (words.Length != 2 || !Click(words[1])) return Error("unknown button: " + string.Join(" ", words, 1, words.Length - 1));
                if (words[1] == "Quit") return false;
                break;
            case "volume":
                if (!hasNumber) return Error("volume needs a value");
                options.slider.value = number;
                options.handleAudio();
                Frame();
                break;
            case "difficulty":
                if (!hasNumber) return Error("difficulty needs a value");
                GameLogic.singleton.roundHandler.SetDifficulty(number);
                Frame();
                break;
            default:
                return Error("unknown command: " + words[0]);
        }
        Console.Write(State());
        return true;
    }

    /// <summary>
    /// Returns true so a bad line keeps the session going; the state is not printed again.
    /// </summary>
    static bool Error(string message)
    {
        Console.WriteLine("error: " + message);
        return true;
    }

    public static void Frame()
    {
        Engine.RunFrame(FrameTime);
    }

    public static void Press(params KeyCode[] keys)
    {
        foreach (KeyCode key in keys)
        {
            Input.Press(key);
        }
        Frame();
    }

    // Frames until that much game time has passed.
    public static void Wait(float seconds)
    {
        // The count advances after each frame by that frame's deltaTime, so it measures game time:
        // at timeScale 2 each frame adds 0.04 and Wait(1) takes 25 frames. The 1e-4 tolerance
        // keeps float sums such as five steps of 0.02 from costing a sixth frame for Wait(0.1).
        for (float passed = 0; passed < seconds - 1e-4f; passed += Time.deltaTime)
        {
            Frame();
        }
    }

    /// <summary>
    /// Does what the scene's button would. Every button but Quit runs a frame after.
    /// </summary>
    public static bool Click(string button)
    {
        GameLogic logic = GameLogic.singleton;
        switch (button)
        {
            case "Play":
                // The menu is hidden before StartGame runs.
                logic.MainMenuGroup.SetActive(false);
                logic.StartGame();
                break;
            case "Bonus1":
            case "Bonus2":
                // Bonus1 selects 1 and Bonus2 selects 2; both bonus labels and the start panel are
                // hidden after either choice.
                logic.SelectBonus(button == "Bonus1" ? 1 : 2);
                logic.BonusOne.SetActive(false);
                logic.BonusTwo.SetActive(false);
                logic.startOBJ.SetActive(false);
                break;
            case "Sword":
                logic.AssignSword();
                break;
            case "Spear":
                logic.AssignSpear();
                break;
            case "Shield":
                logic.AssignShield();
                break;
            case "Flag":
                logic.AssignFlag();
                break;
            case "Restart":
                logic.Reload();
                break;
            case "Quit":
                logic.QuitApp();
                // Returns without a frame; Run then ends the session.
                return true;
            case "TrophyNext":
                trophies.next();
                break;
            case "TrophyPrev":
                trophies.prev();
                break;
            default:
                // An unknown name runs no frame and Run reports it as an error.
                return false;
        }
        Frame();
        return true;
    }

    /// <summary>
    /// Builds the game scene: prefabs, the board with both teams, the UI and GameLogic. Art is blank:
    /// a sprite, a clip or a model is an empty named object.
    /// </summary>
    public static void Build()
    {
        // Prefabs sit under an inactive root, so only their clones take part in the game.
        Transform prefabs = Create("Prefabs", null).transform;
        prefabs.gameObject.SetActive(false);
        GameObject marker = Create("Marker", prefabs);
        marker.AddComponent<SpriteRenderer>();
        // The root is already inactive, so in the stub this behaviour is not awoken and the frame
        // loop skips it; only clones come alive.
        marker.AddComponent<DirectionWrapper>();
        GameObject deathVFX = Create("DeathVFX", prefabs);
        GameObject redflagReveal = Create("RedFlagReveal", prefabs);
        GameObject blueflagReveal = Create("BlueFlagReveal", prefabs);

        // Made before GameLogic so that State and the UI labels below have a parent.
        canvas = Create("Canvas", null).transform;

        GameObject logicObject = Create("GameLogic", null);
        // The stub awakens a behaviour as soon as it is added to an active object, so GameLogic's
        // Awake runs before any field below is set; its Start waits for the first frame, after
        // Build is done.
        GameLogic logic = logicObject.AddComponent<GameLogic>();
        // Board from (0,0) to (7,2): the teams stand on columns 0, 1, 6 and 7, rows 0 to 2, and
        // State prints one extra column on each side.
        logic.downBound = new Vector3(0, 0, 0);
        logic.topBound = new Vector3(7, 2, 0);
        // Straight ramp from value 0 at time 0 to value 1 at time 1 in the stub's linear Evaluate.
        logic.movementCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        logic.deathVFX = deathVFX;
        logic.redflagReveal = redflagReveal;
        logic.blueflagReveal = blueflagReveal;

        GameObject selector = Create("Selector", null);
        logic.SelectorVisual = selector.AddComponent<SelectorWrapper>();
        logic.SelectorVisual.render = selector.AddComponent<SpriteRenderer>();
        // Yellow at 30% opacity.
        logic.SelectorVisual.render.color = new Color(1, 1, 0, 0.3f);

        SoundBank soundbank = logicObject.AddComponent<SoundBank>();
        soundbank.source = logicObject.AddComponent<AudioSource>();
        soundbank.battlesource = logicObject.AddComponent<AudioSource>();
        soundbank.moveclip = new[] { Clip("Step") };
        soundbank.button = Clip("Confirm");
        soundbank.nullButton = Clip("EmptyButton");
        soundbank.gameBegin = Clip("GameBegin");
        soundbank.gameEnd = Clip("GameEnd");
        soundbank.assignations = new[] { Clip("AssignShield"), Clip("AssignSpear"), Clip("AssignSword"), Clip("AssignFlag") };
        soundbank.shieldattacks = new[] { Clip("ShieldHit") };
        soundbank.swordattacks = new[] { Clip("SwordHit") };
        soundbank.spearattacks = new[] { Clip("SpearHit") };
        logic.soundbank = soundbank;

        // Main menu: play button, tips and the trophy showcase.
        logic.MainMenuGroup = Create("MainMenu", canvas);
        Button("Play", logic.MainMenuGroup.transform);
        GameObject tips = Create("Tips", logic.MainMenuGroup.transform);
        TooltipSystem tooltips = tips.AddComponent<TooltipSystem>();
        tooltips.tipText = tips.AddComponent<Text>();
        tooltips.tooltips = new[] { "Sword beats shield", "Spear beats sword", "Shield beats spear", "Bring your flag across the board to win" };
        GameObject showcase = Create("Trophies", logic.MainMenuGroup.transform);
        trophies = showcase.AddComponent<ThrophySystem>();
        trophies.thropies = new[] { Create("BronzeTrophy", showcase.transform), Create("SilverTrophy", showcase.transform), Create("GoldTrophy", showcase.transform) };

        // Made inactive, so its label and the other inactive panels stay out of State until shown.
        logic.startOBJ = Create("StartPanel", canvas, false);
        logic.StartText = Label("StartText", logic.startOBJ.transform, "");
        logic.BonusOne = Label("Bonus1", canvas, "Extra unit", false).gameObject;
        logic.BonusTwo = Label("Bonus2", canvas, "Extra first move", false).gameObject;
        logic.RedOccluder = Create("RedOccluder", canvas, false);
        logic.BlueOccluder = Create("BlueOccluder", canvas, false);
        logic.redAbilities = Create("RedAbilities", canvas, false);
        logic.blueAbilities = Create("BlueAbilities", canvas, false);
        logic.ConfirmAbilitiesLabel = Label("ConfirmAbilities", canvas, "Press Return to confirm", false).gameObject;
        logic.CountDownText = Label("CountDown", canvas, "3", false);
        logic.reminder = Label("Reminder", canvas, "Sword beats shield, spear beats sword, shield beats spear", false).gameObject;
        logic.EndGamePanel = Create("EndGamePanel", canvas, false);
        logic.redWinText = Label("RedWins", logic.EndGamePanel.transform, "RED wins", false).gameObject;
        logic.blueWinText = Label("BlueWins", logic.EndGamePanel.transform, "BLUE wins", false).gameObject;

        logic.optionPanel = Create("Options", canvas, false);
        GameObject volume = Create("Volume", logic.optionPanel.transform);
        options = volume.AddComponent<OptionHandler>();
        options.slider = volume.AddComponent<Slider>();
        // The slider starts at the current listener volume, 1 by default in the stub.
        options.slider.value = AudioListener.volume;

        GameObject timer = Create("RoundTimer", canvas);
        logic.roundHandler = timer.AddComponent<TimeRoundHandler>();
        // The sliders and label start hidden while the RoundTimer object itself is active.
        logic.roundHandler.blueSlider = Create("BlueSlider", timer.transform, false).AddComponent<Slider>();
        logic.roundHandler.redSlider = Create("RedSlider", timer.transform, false).AddComponent<Slider>();
        logic.roundHandler.label = Label("TimerLabel", timer.transform, "Time left", false).gameObject;

        GameObject hud = Create("TimeScale", canvas);
        hud.AddComponent<TextMeshProUGUI>().text = "Time Scale : 1";
        hud.AddComponent<AdjustTimeScale>();
        Create("Tester", null).AddComponent<tester>();

        // Red has back column 0 and front 1, Blue back 7 and front 6, so each front column faces
        // the centre.
        logic.RedTeam = Team("Red", TeamHandler.TeamType.RED, 0, 1, logic.redAbilities.transform, marker, prefabs);
        logic.BlueTeam = Team("Blue", TeamHandler.TeamType.BLUE, 7, 6, logic.blueAbilities.transform, marker, prefabs);
        // Child 6 is the bonus piece, since Team creates it seventh.
        logic.BonusRedUnit = logic.RedTeam.transform.GetChild(6).gameObject;
        logic.BonusBlueUnit = logic.BlueTeam.transform.GetChild(6).gameObject;
    }

    /// <summary>
    /// A team: six pieces on the back and front columns, then the inactive bonus piece in front of
    /// them, set up as the editor's "Assign" and "Direction Setup" menus do.
    /// </summary>
    static TeamHandler Team(string side, TeamHandler.TeamType type, int back, int front, Transform panel, GameObject marker, Transform prefabs)
    {
        GameObject teamObject = Create(side, null);
        TeamHandler team = teamObject.AddComponent<TeamHandler>();
        team.Type = type;
        team.possibleDirectionPrefab = marker;
        // One visual per GameAbility value from 0 to 4, each named by that value's ToString.
        team.Visuals = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            team.Visuals[i] = Create(((GameAbility)i).ToString(), prefabs);
        }
        team.flagText = Label(side + "FlagCount", panel, "");
        team.swordText = Label(side + "SwordCount", panel, "");
        team.spearText = Label(side + "SpearCount", panel, "");
        team.shieldText = Label(side + "ShieldCount", panel, "");
        team.flagbutton = Button("Flag", panel);
        team.swordbutton = Button("Sword", panel);
        team.spearbutton = Button("Spear", panel);
        team.shieldbutton = Button("Shield", panel);
        team.flagoof = Sprite("FlagOff");
        team.swordoff = Sprite("SwordOff");
        team.spearoff = Sprite("SpearOff");
        team.shieldoff = Sprite("ShieldOff");

        // Indexed by creation order: three back pieces, three front pieces, then the bonus piece.
        GameAbility[] fallBacks = { GameAbility.Shield, GameAbility.Flag, GameAbility.Shield, GameAbility.Sword, GameAbility.Spear, GameAbility.Sword, GameAbility.Spear };
        for (int i = 0; i < 7; i++)
        {
            // Pieces 0 to 2 take the back column and 3 to 5 the front, rows 0, 1, 2 via i % 3; the
            // bonus goes one further forward: Red 1+1-0 = 2, Blue 6+6-7 = 5, both on row 1.
            int x = i < 3 ? back : i < 6 ? front : front + front - back;
            int y = i < 6 ? i % 3 : 1;
            GameObject piece = Create(i < 6 ? $"{side} {x},{y}" : side + " bonus", teamObject.transform);
            piece.transform.position = new Vector3(x, y, 0);
            // This "Model" object is child 0 of the piece, which modelSpot picks up below.
            Create("Model", piece.transform);
        }
        team.AssignTypes();
        team.AddDirections();
        for (int i = 0; i < 7; i++)
        {
            GameIdentity identity = team.transform.GetChild(i).GetComponent<GameIdentity>();
            identity.modelSpot = identity.transform.GetChild(0);
            identity.FallBackAbility = fallBacks[i];
        }
        // Deactivated only after setup, so its components were added while active and their Awake
        // already ran.
        team.transform.GetChild(6).gameObject.SetActive(false);
        return team;
    }

    /// <summary>
    /// Parent first, then activity. A new object starts active, so false deactivates it and true
    /// changes nothing.
    /// </summary>
    static GameObject Create(string name, Transform parent, bool active = true)
    {
        GameObject created = new GameObject(name);
        created.transform.SetParent(parent);
        created.SetActive(active);
        return created;
    }

    static Text Label(string name, Transform parent, string text, bool active = true)
    {
        Text label = Create(name, parent, active).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Image Button(string name, Transform parent)
    {
        // The object name gets a "Button" suffix while the sprite keeps the bare name:
        // Button("Play") shows in State as "PlayButton [Play]".
        Image image = Create(name + "Button", parent).AddComponent<Image>();
        image.sprite = Sprite(name);
        return image;
    }

    static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    /// <summary>
    /// Phase, turn and selection, the board top row first, then every active UI object.
    /// </summary>
    public static string State()
    {
        GameLogic logic = GameLogic.singleton;
        StringBuilder state = new StringBuilder();
        // An index at or past the end of Identities means no selection.
        GameIdentity selected = logic.selectedElement < logic.Identities.Count ? logic.Identities[logic.selectedElement] : null;
        // The Object bool conversion makes a destroyed selection print as "none".
        state.AppendLine($"Phase {logic.Phase}, {(logic.IsLeftPlayerTurn ? "RED" : "BLUE")} to play, selected {(selected ? selected.name : "none")}");
        // Top row first, y 2 down to 0, columns -1 to 8.
        for (int y = 2; y >= 0; y--)
        {
            state.Append(y).Append(" |");
            for (int x = -1; x <= 8; x++)
            {
                // Each cell is 11 wide plus its bar, 12 in all, which matches the PadRight(12)
                // column labels below after the three-character row prefix.
                state.Append(Cell(logic, selected, x, y).PadRight(11)).Append('|');
            }
            state.AppendLine();
        }
        state.Append("   ");
        for (int x = -1; x <= 8; x++)
        {
            state.Append(x.ToString().PadRight(12));
        }
        state.AppendLine();
        foreach (Transform child in Children(canvas))
        {
            AppendUI(state, child, 1);
        }
        return state.ToString();
    }

    // A piece shows "*" when selected, its side, the model it shows and its life points; a
    // direction marker shows "+", or "!" on an enemy.
    static string Cell(GameLogic logic, GameIdentity selected, int x, int y)
    {
        Vector3 square = new Vector3(x, y, 0);
        string mark = "";
        string piece = "";
        foreach (GameIdentity identity in logic.Identities)
        {
            // Every identity is checked for its four direction markers; activeSelf is read, not
            // activeInHierarchy.
            foreach (Transform direction in new[] { identity.up, identity.down, identity.left, identity.right })
            {
                if (direction.gameObject.activeSelf && Round(direction.position) == square)
                {
                    // When several markers or pieces share a square, the last one in Identities
                    // order wins. A marker and a piece on one square print together, the mark
                    // first.
                    mark = direction.GetComponent<DirectionWrapper>().OnEnemy ? "!" : "+";
                }
            }
            if (Round(identity.transform.position) != square) continue;
            string model = "?";
            foreach (GameObject visual in identity.Visual)
            {
                // The last active visual gives the name; with none active the model shows "?".
                if (visual.activeSelf) model = visual.name;
            }
            string chosen = selected == identity ? "*" : "";
            piece = $"{chosen}{(identity.IsRed ? "R" : "B")} {model} {identity.LifePoints}";
        }
        return mark + piece;
    }

    static Vector3 Round(Vector3 position)
    {
        // Math.Round rounds halves to even, so 0.5 becomes 0 and 1.5 becomes 2; z is dropped so
        // only the grid square counts.
        return new Vector3((float)Math.Round(position.x), (float)Math.Round(position.y), 0);
    }

    static void AppendUI(StringBuilder state, Transform item, int depth)
    {
        // An inactive object hides its whole subtree, even children that are themselves active.
        if (!item.gameObject.activeSelf) return;
        // Two spaces per level; children of the canvas start at depth 1.
        state.Append(new string(' ', depth * 2)).Append(item.name);
        Text text = item.GetComponent<Text>();
        TextMeshProUGUI textMesh = item.GetComponent<TextMeshProUGUI>();
        Slider slider = item.GetComponent<Slider>();
        Image image = item.GetComponent<Image>();
        if (text) state.Append(": ").Append(text.text);
        if (textMesh) state.Append(": ").Append(textMesh.text);
        // Two decimals with a dot, whatever the machine's culture.
        if (slider) state.Append(" = ").Append(slider.value.ToString("0.00", CultureInfo.InvariantCulture));
        // An image without a sprite prints empty brackets.
        if (image) state.Append(" [").Append(image.sprite ? image.sprite.name : "").Append(']');
        state.AppendLine();
        foreach (Transform child in Children(item))
        {
            AppendUI(state, child, depth + 1);
        }
    }

    static IEnumerable<Transform> Children(Transform parent)
    {
        // childCount is read on each step, so the sequence follows the hierarchy as it is while
        // being enumerated.
        for (int i = 0; i < parent.childCount; i++)
        {
            yield return parent.GetChild(i);
        }
    }
}
