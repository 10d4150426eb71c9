/*
 * Holds two Material arrays side by side, named original and replacement.
 */
using UnityEngine;

public struct MatInfo {
    public Material[] OriginalMats;
    public Material[] ReplaceMats;
}
