/*
 * Manages one team: tags each child piece with its colour, builds hidden direction markers around
 * each piece, and shows how many of each ability the team may still assign. Remaining counts come
 * from the GameLogic singleton's maximums minus this team's counters, and each ability button
 * switches to its "off" sprite when nothing is left.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamHandler : MonoBehaviour
{
    public Sprite flagoof, swordoff, spearoff, shieldoff;
    public Text flagText, swordText, spearText, shieldText;
    /// <summary>
    /// Normal button sprites, cached in Start so UpdateUI can restore them after showing an "off"
    /// sprite.
    /// </summary>
    private Sprite flag, sword, spear, shield;
    public GameObject possibleDirectionPrefab;
    public TeamType Type = TeamType.BLUE;
    public int SpearsInTeam = 0, SwordsInTeam = 0, ShieldsInTeam = 0, FlagsInTeam = 0;
    public GameObject[] Visuals;
    public Image flagbutton, swordbutton, spearbutton, shieldbutton;
    /// <summary>
    /// Must run before UpdateUI, otherwise restoring a button would set a null sprite.
    /// </summary>
    void Start()
    {
        flag    = flagbutton.sprite;
        sword   = swordbutton.sprite;
        spear   = spearbutton.sprite;
        shield  = shieldbutton.sprite;
    }
    public enum TeamType
    {
        RED,
        BLUE,
    }
    /// <summary>
    /// Editor menu action; adds a GameIdentity to any direct child without one, then marks every
    /// child red or blue from Type.
    /// </summary>
    [ContextMenu("Assign")]
    public void AssignTypes()
    {
        for(int i = 0; i < transform.childCount; ++i)
        {
            GameIdentity gameIdentity = transform.GetChild(i).gameObject.GetComponent<GameIdentity>();
            if (!gameIdentity)
                gameIdentity = transform.GetChild(i).gameObject.AddComponent<GameIdentity>();

            gameIdentity.IsRed = (this.Type == TeamType.RED);
            
        }
    }

    /// <summary>
    /// Editor menu action that needs AssignTypes first, since each child must already have a
    /// GameIdentity. It creates four markers one unit up, down, right and left of each child,
    /// parents them to it and hides them; running it twice adds a second set and repoints the
    /// references to it.
    /// </summary>
    [ContextMenu("Direction Setup")]
    public void AddDirections()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            GameIdentity gameIdentity = transform.GetChild(i).GetComponent<GameIdentity>();

            GameObject holder = GameObject.Instantiate(possibleDirectionPrefab);
            holder.transform.position = transform.GetChild(i).position + Vector3.up;
            holder.transform.SetParent(transform.GetChild(i));
            gameIdentity.up = holder.transform;
            gameIdentity.up.gameObject.SetActive(false);

            holder = GameObject.Instantiate(possibleDirectionPrefab);
            holder.transform.position = transform.GetChild(i).position + Vector3.down;
            holder.transform.SetParent(transform.GetChild(i));
            gameIdentity.down = holder.transform;
            gameIdentity.down.gameObject.SetActive(false);

            holder = GameObject.Instantiate(possibleDirectionPrefab);
            holder.transform.position = transform.GetChild(i).position + Vector3.right;
            holder.transform.SetParent(transform.GetChild(i));
            gameIdentity.right = holder.transform;
            gameIdentity.right.gameObject.SetActive(false);

            holder = GameObject.Instantiate(possibleDirectionPrefab);
            holder.transform.position = transform.GetChild(i).position + Vector3.left;
            holder.transform.SetParent(transform.GetChild(i));
            gameIdentity.left = holder.transform;
            gameIdentity.left.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Shows remaining = maximum minus used for each ability, e.g. MaxFlags 2 with FlagsInTeam 2
    /// shows "0" and the off sprite. Only exactly zero swaps the sprite, so a negative remainder
    /// keeps the normal one.
    /// </summary>
    public void UpdateUI() 
    {

        // FLAG

        flagText.text = string.Format((GameLogic.singleton.MaxFlags - FlagsInTeam).ToString());
        if(GameLogic.singleton.MaxFlags - FlagsInTeam == 0)
        {
            flagbutton.sprite = flagoof;
        } else
        {
            flagbutton.sprite = flag;
        }
        // SWORD


        swordText.text = string.Format((GameLogic.singleton.MaxSwords - SwordsInTeam).ToString());
        if (GameLogic.singleton.MaxSwords - SwordsInTeam == 0)
        {
            swordbutton.sprite = swordoff;
        }
        else
        {
            swordbutton.sprite = sword;
        }
        // SHIELD

        shieldText.text = string.Format((GameLogic.singleton.MaxShields - ShieldsInTeam).ToString());
        if (GameLogic.singleton.MaxShields - ShieldsInTeam == 0)
        {
            shieldbutton.sprite = shieldoff;
        }
        else
        {
            shieldbutton.sprite = shield;
        }


        // SPEAR

        spearText.text = string.Format((GameLogic.singleton.MaxSpears - SpearsInTeam).ToString());
        if (GameLogic.singleton.MaxSpears - SpearsInTeam == 0)
        {
            spearbutton.sprite = spearoff;
        }
        else
        {
            spearbutton.sprite = spear;
        }
    }
}
