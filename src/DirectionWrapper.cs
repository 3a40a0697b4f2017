/*
 * Keeps a move marker's SpriteRenderer, its starting color and whether it points at an enemy, so a
 * piece can tint the marker and later restore it.
 */
using UnityEngine;

public class DirectionWrapper : MonoBehaviour
{
    public SpriteRenderer render;
    public Color defaultColor;
    public bool OnEnemy;

    /// <summary>
    /// Must run before any code that reads render or defaultColor, because it captures the color
    /// the marker later reverts to.
    /// </summary>
    public void Prepare() {
        render = GetComponent<SpriteRenderer>();
        defaultColor = render.color;
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
