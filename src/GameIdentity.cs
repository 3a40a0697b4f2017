/*
 * Runs one team's board piece. On Start it registers itself in GameLogic.singleton.Identities,
 * records its position in that list, and instantiates one model per ability from its team's
 * Visuals under modelSpot. Each frame Update shows only the model for IdentityAbility, or the
 * FakeVisual model for a hidden flag. It also clears the move markers when this piece is not
 * selected, reports a flag that crosses the opposing goal line, and advances the curved move
 * animation that Move starts. CalculatePossibleMoves lights up the four direction markers, and
 * ResetMovesVisual puts them back.
 */
using UnityEngine;

public class GameIdentity : MonoBehaviour
{
    /// <summary>
    /// Stays empty until GetVisuals fills it, after which each GameAbility value cast to int
    /// indexes its model.
    /// </summary>
    public GameObject[] Visual = new GameObject[0]; 

    AnimationCurve animcurve;

    public bool IsRed;
    public GameAbility IdentityAbility;
    public GameAbility FallBackAbility;
    public float LifePoints = 1;
    public int index = 0;
    /// <summary>
    /// When false on a flag piece, Update shows Visual[FakeVisual] in place of the flag model.
    /// </summary>
    [SerializeField] bool visibleFlag = true;
    /// <summary>
    /// The Visual index shown for a hidden flag; HideFlag picks it.
    /// </summary>
    public int FakeVisual = (int)GameAbility.Sword;

    public Transform up;
    public Transform down;
    public Transform right;
    public Transform left;

    public DirectionWrapper upVisual, downVisual, rightVisual, leftVisual;
    public Transform modelSpot;

    // Start is called before the first frame update
    void Start()
    {
        // Each marker is prepared here, before any Update call to ResetMovesVisual reads its
        // render and defaultColor.
        animcurve = GameLogic.singleton.movementCurve;
        upVisual = up.GetComponent<DirectionWrapper>();
        downVisual = down.GetComponent<DirectionWrapper>();
        rightVisual = right.GetComponent<DirectionWrapper>();
        leftVisual = left.GetComponent<DirectionWrapper>();
        upVisual.Prepare();
        downVisual.Prepare();
        rightVisual.Prepare();
        leftVisual.Prepare();
        // Registration comes before SetIndex, which finds this instance in the list; index keeps
        // that position until SetIndex runs again.
        GameLogic.singleton.Identities.Add(this);
        SetIndex();
        GetVisuals();
    }

    void GetVisuals() {
        // Both teams use the red team's Visuals length, so the blue array needs at least that many
        // entries.
        Visual = new GameObject[GameLogic.singleton.RedTeam.Visuals.Length];
        if (IsRed) {
            for (int i = 0; i < Visual.Length; i++) {
                // Each model is parented under modelSpot and zeroed locally, so it sits exactly on
                // the spot.
                Visual[i] = Instantiate(GameLogic.singleton.RedTeam.Visuals[i], Vector3.zero, Quaternion.identity, modelSpot);
                Visual[i].transform.localPosition = Vector3.zero;
                Visual[i].transform.localEulerAngles = Vector3.zero;
                Visual[i].SetActive(false);
            }
            
        } else {
            for (int i = 0; i < Visual.Length; i++) {
                Visual[i] = Instantiate(GameLogic.singleton.BlueTeam.Visuals[i], Vector3.zero, Quaternion.identity, modelSpot);
                Visual[i].transform.localPosition = Vector3.zero;
                Visual[i].transform.localEulerAngles = Vector3.zero;
                Visual[i].SetActive(false);
            }
        }
        // Assumes the numeric GameAbility values match positions in the team Visuals arrays.
        Visual[(int)IdentityAbility].SetActive(true);
    }

    public void SetIndex() {
        for (int i = 0; i < GameLogic.singleton.Identities.Count; i++) {
            if (GameLogic.singleton.Identities[i] == this) {
                index = i;
                return;
            }
        }
    }

    bool anim = false;
    float delta;

    Vector3 start;
    Vector3 dest;
    // Update is called once per frame
    void Update()
    {
        // Visibility is applied again every frame, so a change to IdentityAbility shows the new
        // model on the next frame.
        for (int i = 0; i < Visual.Length; i++) {
            if (i == (int)IdentityAbility) {
                Visual[i].SetActive(true);
            } else {
                Visual[i].SetActive(false);
            }
        }

        // A hidden flag overrides the step above and shows only its disguise model.
        if (IdentityAbility == GameAbility.Flag) {
            if (!visibleFlag) {
                for (int i = 0; i < Visual.Length; i++) {
                    Visual[i].SetActive(false);
                }
                Visual[FakeVisual].SetActive(true);
            }
        }

        // Markers stay visible only on the piece whose index GameLogic has selected.
        if (GameLogic.singleton.selectedElement != index) {
            ResetMovesVisual();
        }

        // A red flag scores past topBound.x and a blue flag below downBound.x. Turning the
        // component off reports the crossing once, and it also stops later visual updates and
        // animation.
        if (IdentityAbility == GameAbility.Flag) {
            if (IsRed) {
                if (transform.position.x > GameLogic.singleton.topBound.x) {
                    GameLogic.singleton.GoalLineReached(IsRed);
                    enabled = false;
                }
            } else {
                if (transform.position.x < GameLogic.singleton.downBound.x) {
                    GameLogic.singleton.GoalLineReached(IsRed);
                    enabled = false;
                }
            }
        }
        
        // delta rises 1.3 per second, so a move lasts about 0.77 s. The curve maps delta to the
        // Lerp fraction between start and dest.
        if (anim) { 
            transform.position = Vector3.Lerp(start, dest, animcurve.Evaluate(delta));
            // The exact comparison works because Clamp01 stops delta at 1. The frame that draws
            // the final position Evaluate(1) ends the animation.
            if (delta == 1) {
                anim = false;
                delta = 0;
                return;
            }
            delta += Time.deltaTime * 1.3f;

            delta = Mathf.Clamp01(delta);
        }
    }

    /// <summary>
    /// The move starts from the current position. For example, at (2,0,0) with dir (1,0,0), the
    /// piece moves to (3,0,0), even if it was called mid-animation.
    /// </summary>
    public void Move(Vector3 dir) {
        anim = true;
        dest = transform.position + dir;
        start = transform.position;
    }

    private void OnDestroy()
    {
        // Only a piece lost in play reports its flag and leaves an effect; unloading or quitting
        // does neither.
        if (!gameObject.scene.isLoaded) return;
        if (IdentityAbility == GameAbility.Flag) {
            GameLogic.singleton.FlagDestroyed(IsRed);
        }
        Instantiate(GameLogic.singleton.deathVFX, transform.position, Quaternion.identity);
    }

    /// <summary>
    /// Hides all four markers and clears their tint and OnEnemy, undoing CalculatePossibleMoves.
    /// </summary>
    public void ResetMovesVisual() { 
        up.gameObject.SetActive(false);
        down.gameObject.SetActive(false);
        right.gameObject.SetActive(false);
        left.gameObject.SetActive(false);

        upVisual.render.color = upVisual.defaultColor;
        downVisual.render.color = downVisual.defaultColor;
        rightVisual.render.color = rightVisual.defaultColor;
        leftVisual.render.color = leftVisual.defaultColor;

        upVisual.OnEnemy = false;
        downVisual.OnEnemy = false;
        rightVisual.OnEnemy = false;
        leftVisual.OnEnemy = false;
    }

    /// <summary>
    /// The check order is spears, then swords, then shields: if the team has exactly three of one
    /// type, the hidden flag copies it.
    /// </summary>
    public void HideFlag()
    {
        visibleFlag = false;
        if (IsRed)
        {
            if (GameLogic.singleton.RedTeam.SpearsInTeam == 3)
            {
                FakeVisual = (int)GameAbility.Spear;
                return;
            }
            
            if (GameLogic.singleton.RedTeam.SwordsInTeam == 3)
            {
                FakeVisual = (int)GameAbility.Sword;
                return;
            }

            if (GameLogic.singleton.RedTeam.ShieldsInTeam == 3)
            {
                FakeVisual = (int)GameAbility.Shield;
                return;
            }

            // Random.Range with int arguments excludes the upper bound, so this picks index 1 or
            // 2.
            FakeVisual = Random.Range(1, 3);
        }
        else
        {
            if (GameLogic.singleton.BlueTeam.SpearsInTeam == 3)
            {
                FakeVisual = (int)GameAbility.Spear;
                return;
            }
            
            if (GameLogic.singleton.BlueTeam.SwordsInTeam == 3)
            {
                FakeVisual = (int)GameAbility.Sword;
                return;
            }

            if (GameLogic.singleton.BlueTeam.ShieldsInTeam == 3)
            {
                FakeVisual = (int)GameAbility.Shield;
                return;
            }

            FakeVisual = Random.Range(1, 3);
        }
    }

    /// <summary>
    /// The flag model returns on the next Update; a team-colored reveal effect spawns here.
    /// </summary>
    public void ShowFlag() {
        visibleFlag = true;
        GameObject go = Instantiate(IsRed ? GameLogic.singleton.redflagReveal : GameLogic.singleton.blueflagReveal, transform.position, Quaternion.identity);
        go.transform.position = transform.position;

        GameLogic.singleton.soundbank.AssignFlag();
    }

    /// <summary>
    /// Unlike Move, this jumps at once with no animation and keeps the current z.
    /// </summary>
    public void MoveTo(Vector2 dir) {
        ResetMovesVisual();
        transform.position += new Vector3(dir.x, dir.y, 0);
    }

    public void CalculatePossibleMoves()
    {
        // A marker starts active only if GameLogic reports its position inside the board.
        up.gameObject.SetActive(GameLogic.singleton.CheckBoardLimits(up.position));
        down.gameObject.SetActive(GameLogic.singleton.CheckBoardLimits(down.position));
        right.gameObject.SetActive(GameLogic.singleton.CheckBoardLimits(right.position));
        left.gameObject.SetActive(GameLogic.singleton.CheckBoardLimits(left.position));

        // Tints are reset first, so a marker that was red from an earlier call does not stay red.
        upVisual.render.color = upVisual.defaultColor;
        downVisual.render.color = downVisual.defaultColor;
        rightVisual.render.color = rightVisual.defaultColor;
        leftVisual.render.color = leftVisual.defaultColor;


        // Every registered piece, this one included, is checked against each marker that is still
        // active. Unity's Vector3 == tolerates tiny float differences. A teammate's square hides
        // the marker, and an enemy's square turns it red and sets OnEnemy.
        for (int i = 0; i < GameLogic.singleton.Identities.Count; i++) {
            if (up.gameObject.activeSelf) if (GameLogic.singleton.Identities[i].transform.position == up.position) {
                if (GameLogic.singleton.Identities[i].IsRed == IsRed) {
                    up.gameObject.SetActive(false);
                } else {
                    upVisual.render.color = Color.red;
                    upVisual.OnEnemy = true;
                }
            }
            if (down.gameObject.activeSelf) if (GameLogic.singleton.Identities[i].transform.position == down.position) {
                if (GameLogic.singleton.Identities[i].IsRed == IsRed) {
                    down.gameObject.SetActive(false);
                } else {
                    downVisual.render.color = Color.red;
                    downVisual.OnEnemy = true;
                }
            }
            if (right.gameObject.activeSelf) if (GameLogic.singleton.Identities[i].transform.position == right.position) {
                if (GameLogic.singleton.Identities[i].IsRed == IsRed) {
                    right.gameObject.SetActive(false);
                } else {
                    rightVisual.render.color = Color.red;
                    rightVisual.OnEnemy = true;
                }
            }
            if (left.gameObject.activeSelf) if (GameLogic.singleton.Identities[i].transform.position == left.position) {
                if (GameLogic.singleton.Identities[i].IsRed == IsRed) {
                    left.gameObject.SetActive(false);
                } else {
                    leftVisual.render.color = Color.red;
                    leftVisual.OnEnemy = true;
                }
            }
        }
    }
}
