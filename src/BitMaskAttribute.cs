/*
 * Empty marker attribute derived from Unity's PropertyAttribute; it holds no data.
 */
using UnityEngine;

public class BitMaskAttribute : PropertyAttribute
{
}
