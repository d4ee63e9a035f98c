/*
 * Declares a public _Color field on two partial classes.
 */
using UnityEngine;

public partial class DynamicMaterialMulti
{
    public Color _Color;
}

partial class ColorMaterialPair
{
    public Color _Color;
}
