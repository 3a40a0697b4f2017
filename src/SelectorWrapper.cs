using UnityEngine;

/// <summary>
/// Holds the selector sprite; GameLogic tints render and sets the selector's position.
/// </summary>
public class SelectorWrapper : MonoBehaviour
{
    public int selectedIndex;
    public SpriteRenderer render;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
