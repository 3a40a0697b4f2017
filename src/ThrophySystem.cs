/*
 * Shows one trophy at a time from a list while the object spins at 30 degrees per second. next and
 * prev move the selection with wraparound, and Update enforces the visibility every frame.
 */
using UnityEngine;

public class ThrophySystem : MonoBehaviour
{
    public GameObject[] thropies = new GameObject[0];
    private int activeThrophy;
    // Use this for initialization
    private void Start()
    {
        // Needs at least one entry, as index 0 is read here.
        thropies[this.activeThrophy].SetActive(true);
    }
    
    // Update is called once per frame
    private void Update()
    {
        transform.Rotate(Vector3.up, 30 * Time.deltaTime);

        // Hides every trophy except the active one each frame, so next/prev take effect on the
        // following frame.
        for(int i = 0; i < thropies.Length; ++i)
        {
            if(i == this.activeThrophy)
            {
                thropies[i].SetActive(true);
            } else
            {
                thropies[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Wraps from the last index to 0, e.g. with three trophies index 2 goes to 0.
    /// </summary>
    public  void next()
    {
        if (this.activeThrophy < this.thropies.Length -1)
        {
            this.activeThrophy++;
        } else
        {
            this.activeThrophy = 0;
        }
    }

    /// <summary>
    /// Wraps from 0 to the last index.
    /// </summary>
    public void prev()
    {
        if (this.activeThrophy > 0)
        {
            this.activeThrophy--;
        } else
        {
            this.activeThrophy = this.thropies.Length - 1;
            
        }
    }
}
