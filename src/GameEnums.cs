/*
 * Enumerations for a piece's ability and the sequence of game phases, numbered in declaration
 * order.
 */
using UnityEngine;

public enum GameAbility
{
    None,
    Sword,
    Spear,
    Shield,
    Flag
}

public enum GamePhase
{
    MainMenu,
    ChooseFist,
    SelectBonus,
    RoleAssignmentRED,
    RoleAssignmentBLUE,
    StartMatch,
    Selection,
    Movement,
    Attack,
    EndTurn,
    EndGame,

}
