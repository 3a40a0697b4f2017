/*
 * Runs a two-side board game from one component: a singleton instance drives a phase state machine
 * from Update. Play moves from the main menu through a random pick of the starting side, a start
 * bonus, each side's hidden role assignment and a countdown, then into alternating select-and-move
 * turns until the game ends. The pieces of both sides live in Identities, and selectedElement
 * indexes the one under the selector, so each removal in StartBattle is followed by
 * RefreshSelection to keep that index valid. IsLeftPlayerTurn being true means red is acting; most
 * methods read it to pick a team or to filter pieces by IsRed. Battles happen inside Move through
 * StartBattle and CalculateDamages, and CloseMovement hands the turn over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;


public class GameLogic : MonoBehaviour
{
    /// <summary>
    /// Only the y components of these bounds are read, by CheckBoardLimits.
    /// </summary>
    public Vector3 topBound;
    public Vector3 downBound;

    /// <summary>
    /// Pieces of both sides; battle losses remove entries, which shifts the index of every later
    /// piece.
    /// </summary>
    public List<GameIdentity> Identities = new List<GameIdentity>();

    /// <summary>
    /// Set by the first instance to wake; any later instance removes itself in Awake.
    /// </summary>
    public static GameLogic singleton;
    /// <summary>
    /// True while red acts; it is compared with each piece's IsRed and picks RedTeam or BlueTeam in
    /// the Assign methods.
    /// </summary>
    public bool IsLeftPlayerTurn = true;
    /// <summary>
    /// Added to the selected piece's position to place the selector; RefreshSelection compares only
    /// x and y, so this z shift does not break its lookup.
    /// </summary>
    public Vector3 selectorOffset = new Vector3(0, 0, -2);
    public SelectorWrapper SelectorVisual;
    public Text StartText;
    public Text CountDownText;

    /// <summary>
    /// Last arrow direction read by FindSelectedElement; GetDirection only ever sets it to one of
    /// the four unit vectors.
    /// </summary>
    public Vector2 direction = Vector2.down;
    public int selectedElement;
    public TeamHandler RedTeam;
    public TeamHandler BlueTeam;
    /// <summary>
    /// Update compares this with SelectBonus by underlying value, so the declared order of
    /// GamePhase matters.
    /// </summary>
    public GamePhase Phase;
    public GameObject BonusRedUnit;
    public GameObject BonusBlueUnit;

    public AnimationCurve movementCurve;

    public GameObject MainMenuGroup;
    public GameObject RedOccluder;
    public GameObject BlueOccluder;
    public GameObject redAbilities;
    public GameObject blueAbilities;
    public GameObject ConfirmAbilitiesLabel;
    public GameObject BonusOne;
    public GameObject BonusTwo;
    public GameObject startOBJ;
    public GameObject optionPanel;
    public GameObject EndGamePanel;
    public GameObject redWinText;
    public GameObject blueWinText;

    public Sprite[] icons = new Sprite[0];

    /// <summary>
    /// Per-team caps checked by the Assign methods before a role is given.
    /// </summary>
    public int MaxFlags = 1;

    public int MaxShields = 4;
    public int MaxSwords = 4;
    public int MaxSpears = 4;

    /// <summary>
    /// Set when a side confirms its roles; NextGamePhase reads both flags to choose the next phase.
    /// </summary>
    public bool RedReady;
    public bool BlueReady;

    /// <summary>
    /// Cleared only once the extra opening move from bonus 2 has been used.
    /// </summary>
    bool isFirstTurn = true;

    /// <summary>
    /// Set in SelectBonus: 1 activates a bonus unit for the starting side, and 2 gives that side a
    /// second move on its first turn.
    /// </summary>
    int SelectedBonus;

    /// <summary>
    /// Decremented once per second by CountDown; starting from 3, the text shows 2, then 1, then
    /// Start Match.
    /// </summary>
    int countDownValue = 3;

    public TimeRoundHandler roundHandler;

    /// <summary>
    /// Set by FlagDestroyed or GoalLineReached and read by showWinPanels.
    /// </summary>
    bool redWon;

    public GameObject deathVFX;
    public GameObject reminder;
    public SoundBank soundbank;
    public GameObject blueflagReveal;
    public GameObject redflagReveal;
    /// <summary>
    /// Enables the keyboard shortcuts at the top of Update.
    /// </summary>
    public bool usecheats = true;





    /// <summary>
    /// Scratch list that each FindSelectedElement call rebuilds with the indices of candidate
    /// pieces.
    /// </summary>
    public List<int> elegibleValues = new List<int>();

    void Awake()
    {
        // A second instance destroys only this component, not its GameObject, and the first
        // instance stays the singleton.
        if (singleton)
        {
            DestroyImmediate(this);
            return;
        }

        singleton = this;
    }

    public void GetFirstOfRow()
    {
        // The loop never stops early, so selectedElement ends on the highest index that belongs to
        // the side to play; if that side has no pieces, the old index is kept.
        for (int i = 0; i < Identities.Count; i++)
        {
            if (Identities[i].IsRed == IsLeftPlayerTurn) selectedElement = i;
        }

        Select();
    }

    void Update()
    {
        // Debug shortcuts: Left or Right Control picks red or blue, jumps straight to Selection
        // with each piece's FallBackAbility and gives flags their two lives; R reveals every flag
        // and H hides it again.
        if (usecheats)
        {
            if (Input.GetKeyDown(KeyCode.LeftControl))
            {
                IsLeftPlayerTurn = true;
                GetFirstOfRow();
                SkipToCombat();
                AssignLifePoints();
            }


            if (Input.GetKeyDown(KeyCode.RightControl))
            {
                IsLeftPlayerTurn = false;
                GetFirstOfRow();
                SkipToCombat();
                AssignLifePoints();
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                for (int i = 0; i < Identities.Count; i++)
                {
                    Identities[i].ShowFlag();
                }
            }

            if (Input.GetKeyDown(KeyCode.H))
            {
                for (int i = 0; i < Identities.Count; i++)
                {
                    Identities[i].HideFlag();
                }
            }
        }

        // Arrow navigation and the Space-held reminder work only in phases whose value is above
        // SelectBonus.
        if (Phase > GamePhase.SelectBonus)
        {
            GetDirection();

            reminder.SetActive(Input.GetKey(KeyCode.Space));

        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Outside the main menu, Escape toggles the options panel and disables the round
            // handler component while the panel is open.
            if (Phase != GamePhase.MainMenu)
            {
                if (!optionPanel.activeSelf)
                {
                    roundHandler.enabled = false;
                    optionPanel.SetActive(true);
                }
                else
                {
                    roundHandler.enabled = true;
                    optionPanel.SetActive(false);
                }
            }
        }

        // This dispatch runs every frame, so its SetActive calls are applied again on each frame,
        // not just once when the phase changes.
        switch (Phase)
        {
            case GamePhase.MainMenu:
                MainMenuGroup.SetActive(true);
                break;

            case GamePhase.ChooseFist:
                BlueOccluder.SetActive(false);
                RedOccluder.SetActive(false);

                redAbilities.SetActive(false);
                blueAbilities.SetActive(false);
                break;

            case GamePhase.SelectBonus:
                BonusOne.SetActive(true);
                BonusTwo.SetActive(true);
                break;

            // Blue's pieces are covered while red assigns; Return confirms only once
            // CheckAbilities passes.
            case GamePhase.RoleAssignmentRED:
                BlueOccluder.SetActive(true);
                RedOccluder.SetActive(false);
                redAbilities.SetActive(true);
                blueAbilities.SetActive(false);
                Select();
                RedTeam.UpdateUI();
                if (CheckAbilities())
                {
                    ConfirmAbilitiesLabel.SetActive(true);

                    // RedReady must be set before NextGamePhase, which reads both flags to decide
                    // whether blue assigns next or the match starts; AssignLifePoints then gives
                    // every flag two lives and hides it.
                    if (Input.GetKeyDown(KeyCode.Return))
                    {
                        RedReady = true;
                        NextGamePhase();
                        GetFirstOfRow();
                        ConfirmAbilitiesLabel.SetActive(false);
                        AssignLifePoints();
                        soundbank.ButtonConfirmSound();
                    }
                }
                else
                {
                    ConfirmAbilitiesLabel.SetActive(false);
                }
                break;

            // Mirror of red's assignment, with the occluders and ability panels swapped.
            case GamePhase.RoleAssignmentBLUE:
                BlueOccluder.SetActive(false);
                RedOccluder.SetActive(true);
                redAbilities.SetActive(false);
                blueAbilities.SetActive(true);
                Select();
                BlueTeam.UpdateUI();

                if (CheckAbilities())
                {
                    ConfirmAbilitiesLabel.SetActive(true);

                    if (Input.GetKeyDown(KeyCode.Return))
                    {
                        BlueReady = true;
                        NextGamePhase();
                        GetFirstOfRow();
                        ConfirmAbilitiesLabel.SetActive(false);
                        AssignLifePoints();
                        soundbank.ButtonConfirmSound();
                    }
                }
                else
                {
                    ConfirmAbilitiesLabel.SetActive(false);
                }
                break;

            // GetDirection moves the selection between the side's pieces, and Return inside Select
            // switches to Movement.
            case GamePhase.Selection:
                Select();
                break;

            case GamePhase.Movement:
                Move();
                break;

            case GamePhase.EndGame:
                roundHandler.enabled = false;
                break;
        }
    }


    void showWinPanels()
    {
        soundbank.PlayEndGame();
        EndGamePanel.SetActive(true);
        redWinText.SetActive(redWon);
        blueWinText.SetActive(!redWon);
    }

    public IEnumerator Wait(float time, UnityAction call)
    {
        yield return new WaitForSeconds(time);
        call();
    }

    /// <summary>
    /// isRED is the side whose flag was destroyed, so the other side wins.
    /// </summary>
    public void FlagDestroyed(bool isRED)
    {
        // EndGame stops Update from running Select or Move, and CloseMovement checks it so the
        // turn is not handed over; the winner panels appear after one second through Wait.
        Phase = GamePhase.EndGame;
        redWon = !isRED;

        if (isRED) StartCoroutine(Wait(1f, showWinPanels));
        else StartCoroutine(Wait(1f, showWinPanels));
    }

    public void Reload()
    {
        // The old scene and this instance are destroyed on load, so the static singleton then
        // tests false in the new instance's Awake and is replaced.
        for (int i = 0; i < Identities.Count; i++)
        {
            Identities[i].enabled = false;
        }
        SceneManager.LoadScene(0);
    }

    public void GoalLineReached(bool isRED)
    {
        Phase = GamePhase.EndGame;
        // The side whose flag reaches the goal line wins.
        redWon = isRED;

        if (isRED) StartCoroutine(Wait(1f, showWinPanels));
        else StartCoroutine(Wait(1f, showWinPanels));
    }

    void CalculateDamages(GameIdentity challenger)
    {
        // The selected piece is the attacker and the challenger is the piece on the target square,
        // and each hit costs one life. Sword beats Shield, Spear beats Sword and Shield beats
        // Spear, equal roles both lose one, and any of these three against a flag damages only the
        // flag. A challenger with any other ability takes no damage.
        switch (Identities[selectedElement].IdentityAbility)
        {
            case GameAbility.Sword:

                soundbank.SwordAttack();

                if (challenger.IdentityAbility == GameAbility.Sword)
                {
                    Identities[selectedElement].LifePoints -= 1;

                    challenger.LifePoints -= 1;
                }
                else if (challenger.IdentityAbility == GameAbility.Shield)
                {
                    challenger.LifePoints -= 1;
                }
                else if (challenger.IdentityAbility == GameAbility.Spear)
                {
                    Identities[selectedElement].LifePoints -= 1;
                }
                else if (challenger.IdentityAbility == GameAbility.Flag)
                {
                    challenger.LifePoints -= 1;
                }
                break;
            case GameAbility.Spear:

                soundbank.SpearAttack();
                if (challenger.IdentityAbility == GameAbility.Sword)
                {
                    challenger.LifePoints -= 1;
                }
                else if (challenger.IdentityAbility == GameAbility.Shield)
                {
                    Identities[selectedElement].LifePoints -= 1;
                }
                else if (challenger.IdentityAbility == GameAbility.Spear)
                {
                    Identities[selectedElement].LifePoints -= 1;
                    challenger.LifePoints -= 1;
                }
                else if (challenger.IdentityAbility == GameAbility.Flag)
                {
                    challenger.LifePoints -= 1;
                }
                break;
            case GameAbility.Shield:

                soundbank.ShieldAttack(); 

                if (challenger.IdentityAbility == GameAbility.Sword)
                {
                    Identities[selectedElement].LifePoints -= 1;
                }
                else if (challenger.IdentityAbility == GameAbility.Shield)
                {
                    Identities[selectedElement].LifePoints -= 1;
                    challenger.LifePoints -= 1;
                }
                else if (challenger.IdentityAbility == GameAbility.Spear)
                {
                    challenger.LifePoints -= 1;
                }
                else if (challenger.IdentityAbility == GameAbility.Flag)
                {
                    challenger.LifePoints -= 1;
                }
                break;
            // A flag attacker loses one life unless it attacks a flag that this hit brings to
            // zero. Example: two flags on 2 lives each both end on 1; a defending flag on 1 drops
            // to 0 and the attacker keeps its lives. No attack sound plays here.
            case GameAbility.Flag:
                if (challenger.IdentityAbility == GameAbility.Flag)
                {
                    challenger.LifePoints--;
                    if (challenger.LifePoints == 0)
                    {
                        return;
                    }
                }
                Identities[selectedElement].LifePoints--;
                break;
        }
    }

    void AssignLifePoints()
    {
        for (int i = 0; i < Identities.Count; i++)
        {
            // Only flags are set here; the lives of other pieces are not touched.
            if (Identities[i].IdentityAbility == GameAbility.Flag)
            {
                Identities[i].LifePoints = 2;
                Identities[i].HideFlag();
            }
        }
    }

    void CloseMovement()
    {
        // Runs after every handled move key, including battles in which the attacker did not
        // advance, so an attack always uses up the turn.
        SelectorVisual.render.color = new Color(1, 1, 0, 0.3f);
        Identities[selectedElement].ResetMovesVisual();

        // A flag lost in this move's battle has ended the game.
        if (Phase == GamePhase.EndGame) return;

        // With bonus 2 the turn does not flip and the selection stays put. Example: if WhoStarts
        // picks red and both sides confirm, red moves first, and red's first two moves then come
        // back to back.
        if (isFirstTurn && SelectedBonus == 2)
        {
            Phase = GamePhase.Selection;
            isFirstTurn = false;
        }
        else
        {
            // Otherwise the turn passes and GetFirstOfRow puts the selector on a piece of the
            // other side.
            IsLeftPlayerTurn = !IsLeftPlayerTurn;
            Phase = GamePhase.Selection;
            GetFirstOfRow();
        }


    }

    public void Move()
    {

        // Moves are recomputed every frame, and a direction is usable only while its indicator
        // object is active. Keys are checked left, right, down, up, and the method returns after
        // the first one handled, so there is at most one move per frame.
        Identities[selectedElement].CalculatePossibleMoves();
        SelectorVisual.render.color = Color.red;

        if (Identities[selectedElement].left.gameObject.activeSelf)
        {
            if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
            {
                // When OnEnemy is set, the piece steps in only if StartBattle reports that the
                // defender died while the attacker lived; otherwise it stays where it is.
                if (Identities[selectedElement].leftVisual.OnEnemy)
                {
                    if (StartBattle(Identities[selectedElement].leftVisual))
                    {
                        soundbank.PlayMoveClip();
                        Identities[selectedElement].Move(Vector3.left);
                    }
                }
                else
                {
                    soundbank.PlayMoveClip();
                    Identities[selectedElement].Move(Vector3.left);
                }

                CloseMovement();
                return;
            }
        }

        if (Identities[selectedElement].right.gameObject.activeSelf)
        {
            if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
            {
                if (Identities[selectedElement].rightVisual.OnEnemy)
                {
                    if (StartBattle(Identities[selectedElement].rightVisual))
                    {
                        soundbank.PlayMoveClip();
                        Identities[selectedElement].Move(Vector3.right);
                    }
                }
                else
                {
                    soundbank.PlayMoveClip();
                    Identities[selectedElement].Move(Vector3.right);
                }

                CloseMovement();
                return;
            }
        }

        if (Identities[selectedElement].down.gameObject.activeSelf)
        {
            if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                if (Identities[selectedElement].downVisual.OnEnemy)
                {
                    if (StartBattle(Identities[selectedElement].downVisual))
                    {
                        soundbank.PlayMoveClip();
                        Identities[selectedElement].Move(Vector3.down);
                    }
                }
                else
                {
                    soundbank.PlayMoveClip();
                    Identities[selectedElement].Move(Vector3.down);
                }

                CloseMovement();
                return;
            }
        }

        if (Identities[selectedElement].up.gameObject.activeSelf)
        {
            if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
            {
                if (Identities[selectedElement].upVisual.OnEnemy)
                {
                    if (StartBattle(Identities[selectedElement].upVisual))
                    {
                        soundbank.PlayMoveClip();
                        Identities[selectedElement].Move(Vector3.up);
                    }
                }
                else
                {
                    soundbank.PlayMoveClip();
                    Identities[selectedElement].Move(Vector3.up);
                }

                CloseMovement();
                return;
            }
        }

    }

    public bool StartBattle(DirectionWrapper target)
    {
        // Pieces are matched to the target indicator by x and y only. Damage is applied first,
        // then the life totals pick one of four outcomes, and the return value tells Move whether
        // the attacker should step onto the square.
        Vector2 check = target.transform.position;

        for (int i = 0; i < Identities.Count; i++)
        {
            Vector2 challPos = Identities[i].transform.position;
            if (check == challPos)
            {
                CalculateDamages(Identities[i]);

                GameIdentity challenger = Identities[i];
                GameIdentity originChall = Identities[selectedElement];

                if (challenger.LifePoints == 0 && originChall.LifePoints > 0)
                {
                    // The defender leaves the list before it is destroyed, and RefreshSelection
                    // then finds the attacker's index again, which drops by one if the removed
                    // entry came before it.
                    Identities.Remove(challenger);
                    DestroyImmediate(challenger.gameObject);
                    RefreshSelection();
                    return true;
                }
                else if (challenger.LifePoints > 0 && originChall.LifePoints > 0)
                {
                    // If both survive, any flag taking part is revealed and neither piece moves.
                    if (challenger.IdentityAbility == GameAbility.Flag) challenger.ShowFlag();
                    if (originChall.IdentityAbility == GameAbility.Flag) originChall.ShowFlag();
                    return false;
                }
                else if (challenger.LifePoints > 0 && originChall.LifePoints == 0)
                {
                    // The attacker is gone, so the selector is over no piece; GetFirstOfRow picks
                    // one of the acting side's pieces before CloseMovement passes the turn.
                    Identities.Remove(originChall);
                    DestroyImmediate(originChall.gameObject);
                    RefreshSelection();
                    GetFirstOfRow();
                    return false;
                }
                else if (challenger.LifePoints == 0 && originChall.LifePoints == 0)
                {
                    Identities.Remove(challenger);
                    DestroyImmediate(challenger.gameObject);
                    Identities.Remove(originChall);
                    DestroyImmediate(originChall.gameObject);
                    RefreshSelection();
                    GetFirstOfRow();
                    return false;
                }
            }
        }
        return false;
    }

    void RefreshSelection()
    {
        for (int i = 0; i < Identities.Count; i++)
        {
            // Called on every remaining piece after the list has shrunk.
            Identities[i].SetIndex();
        }

        // The selector still sits over the attacker's square, so matching by x and y finds the
        // attacker's new index; if nothing matches, selectedElement keeps its old value.
        Vector2 check = SelectorVisual.transform.position;

        for (int i = 0; i < Identities.Count; i++)
        {
            Vector2 challPos = Identities[i].transform.position;
            if (check == challPos)
            {
                selectedElement = i;
                break;
            }
        }
    }


    public void Select()
    {
        SelectorVisual.transform.position = Identities[selectedElement].transform.position + selectorOffset;

        if (Phase == GamePhase.Selection)
        {
            Identities[selectedElement].CalculatePossibleMoves();

            // Return starts Movement on the next frame; GetDirection ignores the arrows in that
            // phase, so they steer the piece and not the selection.
            if (Input.GetKeyDown(KeyCode.Return)) Phase = GamePhase.Movement;
        }
    }

    public void Action()
    {

    }

    public void FindSelectedElement()
    {

        int oldSelection = selectedElement;
        elegibleValues.Clear();

        // Candidates are the acting side's other pieces lying strictly beyond the current piece
        // along the pressed axis; the other axis is not checked here.
        for (int i = 0; i < Identities.Count; i++)
        {
            if (Identities[i].IsRed == IsLeftPlayerTurn && i != selectedElement)
            {
                if (direction.x != 0)
                {
                    if (direction.x == 1)
                    {
                        if (Identities[i].transform.position.x > Identities[selectedElement].transform.position.x)
                        {
                            elegibleValues.Add(i);
                        }
                    }
                    else if (direction.x == -1)
                    {
                        if (Identities[i].transform.position.x < Identities[selectedElement].transform.position.x)
                        {
                            elegibleValues.Add(i);
                        }
                    }
                }

                if (direction.y != 0)
                {
                    if (direction.y == 1)
                    {
                        if (Identities[i].transform.position.y > Identities[selectedElement].transform.position.y)
                        {
                            elegibleValues.Add(i);
                        }
                    }
                    else if (direction.y == -1)
                    {
                        if (Identities[i].transform.position.y < Identities[selectedElement].transform.position.y)
                        {
                            elegibleValues.Add(i);
                        }
                    }
                }
            }
        }

        if (elegibleValues.Count == 0) return;

        // The nearest candidate by full distance wins, and ties keep the earlier index. Example:
        // from (0,0), pressing right with pieces at (2,5) and (3,0) makes both eligible; their
        // distances of about 5.39 and 3 pick (3,0).
        int newSelection = elegibleValues[0];
        float distance = Vector3.Distance(Identities[elegibleValues[0]].transform.position, Identities[selectedElement].transform.position);

        for (int i = 0; i < elegibleValues.Count; i++)
        {
            float uDistance = Vector3.Distance(Identities[elegibleValues[i]].transform.position, Identities[selectedElement].transform.position);
            if (distance > uDistance)
            {

                distance = uDistance;
                newSelection = elegibleValues[i];
            }
        }

        selectedElement = newSelection;

    }

    public void GetDirection()
    {
        // Skipped in Attack and Movement so the same keys reach Move instead.
        if (Phase == GamePhase.Attack || Phase == GamePhase.Movement) return;

        if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
        {
            direction = Vector2.left;
            FindSelectedElement();
        }

        if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
        {
            direction = Vector2.right;
            FindSelectedElement();
        }

        if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
        {
            direction = Vector2.down;
            FindSelectedElement();
        }

        if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
        {
            direction = Vector2.up;
            FindSelectedElement();
        }
    }

    public void StartGame()
    {
        Phase = GamePhase.ChooseFist;

            // WhoStarts runs over later frames; the GetFirstOfRow here uses the turn held before
            // the random pick, and WhoStarts calls it again once the pick is made.
            StartCoroutine(WhoStarts());
            GetFirstOfRow();
    }


    public void AssignSpear()
    {
        // The cap is checked against the current count before the piece's old role is released, so
        // a team at its cap cannot assign that role, even to a piece that already has it. Example:
        // with MaxSpears 4 and 3 spears, turning a sword into a spear moves one from the sword
        // count to the spear count, giving 4 spears.
        TeamHandler team = IsLeftPlayerTurn ? RedTeam : BlueTeam;
        if (team.SpearsInTeam < MaxSpears)
        {
            checkExistingability();
            Identities[selectedElement].IdentityAbility = GameAbility.Spear;
            team.SpearsInTeam++;
            soundbank.AssignSpear();
        }
        else
        {
            soundbank.PlayEmptyButton();
        }
    }

    public void AssignSword()
    {
        TeamHandler team = IsLeftPlayerTurn ? RedTeam : BlueTeam;
        if (team.SwordsInTeam < MaxSwords)
        {
            checkExistingability();
            Identities[selectedElement].IdentityAbility = GameAbility.Sword;
            team.SwordsInTeam++;
            soundbank.AssignSword();
        }
        else
        {
            soundbank.PlayEmptyButton();
        }
    }

    public void AssignFlag()
    {
        TeamHandler team = IsLeftPlayerTurn ? RedTeam : BlueTeam;
        // With MaxFlags 1, a second piece can become the flag only after the first flag gets
        // another role, which frees the slot through checkExistingability.
        if (team.FlagsInTeam < MaxFlags )
        {
            checkExistingability();
            Identities[selectedElement].IdentityAbility = GameAbility.Flag;
            team.FlagsInTeam++;
            soundbank.AssignFlag();
        }
        else
        {
            soundbank.PlayEmptyButton();
        }
    }

    public void AssignShield()
    {
        TeamHandler team = IsLeftPlayerTurn ? RedTeam : BlueTeam;
        if (team.ShieldsInTeam < MaxShields )
        {
            checkExistingability();
            Identities[selectedElement].IdentityAbility = GameAbility.Shield;
            team.ShieldsInTeam++;
            soundbank.AssignShield();
        }
        else
        {
            soundbank.PlayEmptyButton();
        }
    }

    void checkExistingability()
    {
        TeamHandler team = IsLeftPlayerTurn ? RedTeam : BlueTeam;

        // Releases the count held by the piece's current role so the calling Assign method can
        // take one for the new role; a piece with None holds no slot.
        if (Identities[selectedElement].IdentityAbility != GameAbility.None)
        {
            switch (Identities[selectedElement].IdentityAbility)
            {
                case GameAbility.Sword:
                    team.SwordsInTeam--;
                    break;
                case GameAbility.Spear:
                    team.SpearsInTeam--;
                    break;
                case GameAbility.Shield:
                    team.ShieldsInTeam--;
                    break;
                case GameAbility.Flag:
                    team.FlagsInTeam--;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// True when every piece of the current side has a role and one of them is its flag.
    /// </summary>
    public bool CheckAbilities()
    {
        for (int i = 0; i < Identities.Count; i++)
        {
            if (Identities[i].IsRed == IsLeftPlayerTurn)
            {
                if (Identities[i].IdentityAbility == GameAbility.None)
                {
                    return false;
                }
            }
        }

        // A side with no pieces also fails here, because no flag is found.
        for (int i = 0; i < Identities.Count; i++)
        {
            if (Identities[i].IsRed == IsLeftPlayerTurn && Identities[i].IdentityAbility == GameAbility.Flag)
            {
                return true;
            }
        }

        return false;
    }

    public void NextGamePhase()
    {
        // The turn flips before the phase is chosen. The starting side assigns first, so the
        // second confirmation flips the turn back to it, and the starting side also makes the
        // first move.
        IsLeftPlayerTurn = !IsLeftPlayerTurn;
        GetFirstOfRow();
        if (RedReady && !BlueReady)
        {
            Phase = GamePhase.RoleAssignmentBLUE;
            return;
        }
        if (!RedReady && BlueReady)
        {
            Phase = GamePhase.RoleAssignmentRED;
            return;
        }
        if (RedReady && BlueReady)
        {
            BlueOccluder.SetActive(false);
            RedOccluder.SetActive(false);

            redAbilities.SetActive(false);
            blueAbilities.SetActive(false);

            Phase = GamePhase.StartMatch;

            // The countdown coroutine sets Selection when it finishes.
            StartCoroutine(CountDown());
            CountDownText.gameObject.SetActive(true);
        }
    }

    public IEnumerator WhoStarts()
    {
        startOBJ.SetActive(true);
        StartText.text = "First player is...";
        yield return new WaitForSeconds(1.5f);
        // Random.value lies in [0, 1], so red starts whenever it exceeds 0.4, about three times in
        // five.
        IsLeftPlayerTurn = Random.value > 0.4f ? true : false;
        Phase = GamePhase.SelectBonus;
        string name = IsLeftPlayerTurn ? "RED" : "BLUE";
        StartText.text = $"{name} Player Start, chose your start bonus";
        GetFirstOfRow();
    }

    public void SelectBonus(int bonus)
    {
        SelectedBonus = bonus;
        if (SelectedBonus == 1) EnableBonusUnit();
        // Any value other than 1 or 2 gives no bonus; role assignment starts with the starting
        // side.
        Phase = IsLeftPlayerTurn ? GamePhase.RoleAssignmentRED : GamePhase.RoleAssignmentBLUE;
    }

    void EnableBonusUnit()
    {
        if (IsLeftPlayerTurn)
        {
            BonusRedUnit.SetActive(true);
        }
        else
        {
            BonusBlueUnit.SetActive(true);
        }
    }

    public IEnumerator CountDown()
    {
        // Each run waits one second, decrements and starts a fresh run until zero. Trace from 3:
        // the text shows 2, then 1, then Start Match about three seconds in, and Selection begins
        // half a second later.
        yield return new WaitForSeconds(1f);
        countDownValue--;
        CountDownText.text = countDownValue.ToString();
        if (countDownValue == 0)
        {
            CountDownText.text = "Start Match";
            soundbank.PlayEndGame();
            yield return new WaitForSeconds(.5f);
            CountDownText.gameObject.SetActive(false);

            Phase = GamePhase.Selection;
        }
        else
        {
            StartCoroutine(CountDown());
        }
    }

    void SkipToCombat()
    {
        //debug
        for (int i = 0; i < Identities.Count; i++)
        {
            // Roles are copied straight from FallBackAbility, so the team counts and caps are
            // bypassed.
            Identities[i].IdentityAbility = Identities[i].FallBackAbility;
        }

        // This also stops any pending coroutine, so a running WhoStarts or CountDown cannot change
        // Phase afterwards.
        setAllUIElementsOFF();

        BlueReady = true;
        RedReady = true;
        Phase = GamePhase.Selection;
    }


    void setAllUIElementsOFF()
    {
        StopAllCoroutines();
        RedOccluder.SetActive(false);
        BlueOccluder.SetActive(false);

        redAbilities.SetActive(false);
        blueAbilities.SetActive(false);

        ConfirmAbilitiesLabel.SetActive(false);

        BonusOne.SetActive(false);
        BonusTwo.SetActive(false);

        startOBJ.SetActive(false);

        MainMenuGroup.SetActive(false);
        BonusRedUnit.SetActive(false);
        BonusBlueUnit.SetActive(false);
}

    public bool CheckBoardLimits(Vector3 pos)
    {
        // Both bounds are inclusive and x is never tested. Example: with topBound.y 4 and
        // downBound.y -4, y 4 passes and y 4.5 fails.
        if (pos.y <= topBound.y && pos.y >= downBound.y)
        {
            return true;
        }
        return false;
    }
    void ChoseNextMove()
    {

    }

    public void QuitApp()
    {
        Application.Quit();
    }
}
