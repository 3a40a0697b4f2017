/*
 * Plays sound effects on two AudioSources: source for moves, role assignment and interface sounds,
 * and battlesource for attacks. Each call replaces that source's clip and restarts it, so a second
 * call on the same source cuts off the first. A battle followed by a move in the same frame
 * therefore keeps both sounds.
 */
using UnityEngine;

public class SoundBank : MonoBehaviour
{
    public AudioClip[] moveclip = new AudioClip[0];
    public AudioClip button, nullButton , gameBegin , gameEnd;
    /// <summary>
    /// Indexed by role: 0 shield, 1 spear, 2 sword, 3 flag.
    /// </summary>
    public AudioClip[] assignations = new AudioClip[0];
    public AudioClip[] shieldattacks = new AudioClip[0];
    public AudioClip[] swordattacks = new AudioClip[0];
    public AudioClip[] spearattacks = new AudioClip[0];
    public AudioSource source ;
    public AudioSource battlesource;

    public void PlayMoveClip()
    {
        // The integer Random.Range excludes its upper bound, so any element of moveclip can be
        // picked.
        source.clip = moveclip[Random.Range(0, moveclip.Length)];
        source.Play();
    }

    public void AssignShield()
    {
        source.clip = assignations[0];
        source.Play();
    }
    public void AssignSpear()
    {
        source.clip = assignations[1];
        source.Play();
    }
    public void AssignSword()
    {
        source.clip = assignations[2];
        source.Play();
    }
    public void AssignFlag()
    {
        source.clip = assignations[3];
        source.Play();
    }

    public void ButtonConfirmSound()
    {
        source.clip = button;
        source.Play();
    }
    public void PlayEmptyButton()
    {
        source.clip = nullButton;
        source.Play();
    }
    public void PlayEndGame()
    {
        source.clip = gameEnd;
        source.Play();
    }


    public void ShieldAttack()
    {
        battlesource.clip = shieldattacks[Random.Range(0, shieldattacks.Length)];
        battlesource.Play();
    }
    public void SwordAttack()
    {
        battlesource.clip = swordattacks[Random.Range(0, swordattacks.Length)];
        battlesource.Play();
    }
    public void SpearAttack()
    {
        battlesource.clip = spearattacks[Random.Range(0, spearattacks.Length)];
        battlesource.Play();
    }
}
