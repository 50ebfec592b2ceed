/*
 * Holds a named set of four colors as a Unity asset.
 */
using UnityEngine;

[CreateAssetMenu]
public class ColorSetSO : ScriptableObject
{
    public string ID;
    public Color primary;
    public Color secondary;
    public Color signature;
    public Color background;
}
