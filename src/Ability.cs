/*
 * An unused ScriptableObject type whose Start and Update are empty.
 */
using UnityEngine;

public class Ability : ScriptableObject
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
