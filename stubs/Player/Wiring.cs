/*
 * Stand-in for the inspector's wiring that names alone do not tell (shared/DESIGN.md, "The host"):
 * which of the game's components a prefab carries, and which components the object a field points
 * at carries. Only the entries a job needs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Wiring
{
    public static void Apply()
    {
        // The consent popup's link texts are buttons.
        Placeholder.s_fieldComponents["PopUpGDPR.m_link"] = new Type[] { typeof(Button) };
    }
}
