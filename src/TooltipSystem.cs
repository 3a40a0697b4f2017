/*
 * Cycles a tip label through a list of strings, starting with the first and then showing a random
 * one every 10 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TooltipSystem : MonoBehaviour
{
    public string[] tooltips = new string[0];
    public Text tipText;
    void Start()
    {
        // The list must have at least one entry.
        tipText.text = tooltips[0];
        StartCoroutine(ChangeTooltip());
    }

    /// <summary>
    /// Restarts itself after each change, so it runs until the object is disabled; a random pick
    /// can repeat the current tip.
    /// </summary>
    IEnumerator ChangeTooltip()
    {
        yield return new WaitForSeconds(10);
        tipText.text = tooltips[Random.Range(0, tooltips.Length)];
        StartCoroutine(ChangeTooltip());
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
