/*
 * Runs a per-turn countdown for the active side once both sides are ready and the countdown text
 * is hidden. The active side's slider drains each frame, the other is hidden and refilled to 1,
 * and an empty slider flips the turn in GameLogic and calls GetFirstOfRow.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeRoundHandler : MonoBehaviour
{
    public Slider blueSlider;
    public Slider redSlider;
    public GameObject label;
    /// <summary>
    /// Drain per second; at 0.1 a full slider empties in 10 seconds.
    /// </summary>
    public float roundTimeMultiplier = 0.1f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void SetDifficulty(float multiplier)
    {
        roundTimeMultiplier = multiplier;
    }
    // Update is called once per frame
    void Update()
    {
        if(GameLogic.singleton.RedReady && GameLogic.singleton.BlueReady == true && GameLogic.singleton.CountDownText.gameObject.activeSelf == false)
        {
            label.SetActive(true);
            // Not the left player's turn means red's timer runs.
            if(!GameLogic.singleton.IsLeftPlayerTurn)
            {
                blueSlider.gameObject.SetActive(false);
                blueSlider.value = 1;

                redSlider.gameObject.SetActive(true);

                redSlider.value -= Time.deltaTime * roundTimeMultiplier;
                // The empty slider is not refilled here; the next frame takes the other branch and
                // resets it to 1.
                if(redSlider.value <= 0)
                {
                    GameLogic.singleton.IsLeftPlayerTurn = !GameLogic.singleton.IsLeftPlayerTurn;
                    GameLogic.singleton.GetFirstOfRow();
                }
            } else
            {
                redSlider.gameObject.SetActive(false);
                redSlider.value = 1;

                blueSlider.gameObject.SetActive(true);
                blueSlider.value -= Time.deltaTime * roundTimeMultiplier;
                
                // Same hand-over as the red branch, mirrored.
                if (blueSlider.value <= 0)
                {
                    GameLogic.singleton.IsLeftPlayerTurn = !GameLogic.singleton.IsLeftPlayerTurn;
                    GameLogic.singleton.GetFirstOfRow();
                }
            }
        }

    }
}
