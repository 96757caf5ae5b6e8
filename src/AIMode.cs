/*
 * Declares the three computer-controlled difficulty levels: Off, Normal and Hard.
 */
using HarmonyLib;
using Verse;
using RimWorld;
using UnityEngine;
using System.Security.Policy;

namespace NarutoMod
{
    public enum AIMode
    {
        Off,
        Normal,
        Hard
    }
}
