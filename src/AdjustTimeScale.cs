/*
 * Lets the mouse wheel change game speed in steps of 0.1 and shows the rounded value in a
 * TextMeshPro label on the same object. Each change also scales the physics step to match, and
 * both values are reset when the application quits.
 */
using TMPro;
using UnityEngine;

public class AdjustTimeScale : MonoBehaviour
{
    TextMeshProUGUI textMesh;
    // Use this for initialization
    void Start()
    {
        textMesh = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetAxis("Mouse ScrollWheel") > 0)
        {
            // The cap is checked before the step, so scrolling up stops adding once the scale
            // reaches 1.
            if (Time.timeScale < 1f)
            {
                Time.timeScale = Time.timeScale + 0.1f;
            }
            // 0.02 is Unity's default fixed step; scaling it keeps physics steps per scaled second
            // constant, e.g. scale 0.5 gives 0.01.
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            if (textMesh != null)
            {

                textMesh.text = "Time Scale : " + System.Math.Round(Time.timeScale, 2);

            }
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0)
        {
            // Steps down only from 0.2 or more, so the lowest reachable scale is about 0.1 and
            // never zero.
            if (Time.timeScale >= 0.2f)
            {
                Time.timeScale = Time.timeScale - 0.1f;
            }
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            if (textMesh != null)
            {

                textMesh.text = "Time Scale : " + System.Math.Round(Time.timeScale, 2);
            }
        }
    }

    /// <summary>
    /// Puts speed and physics step back to the unscaled values used above.
    /// </summary>
    private void OnApplicationQuit()
    {
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
    }
}
