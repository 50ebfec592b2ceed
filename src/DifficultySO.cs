/*
 * Holds per-deck timing and error settings as a Unity asset.
 */
using UnityEngine;

[CreateAssetMenu]
public class DifficultySO : ScriptableObject
{
    public float timePerMatch;
    public float timePerInput;
    public int errorPerDeck;
    public float timePenaltyPerError;
}
