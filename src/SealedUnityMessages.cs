using UnityEngine;

/// <summary>
/// Protected virtual so subclasses override Start and Update instead of hiding them.
/// </summary>
public class SealedUnityMessages : MonoBehaviour
{
    /**
     * Seul le fils devrait utiliser ces fonctions, et il le
     * fait pour être toujors sans changement à l'avenir
     */
    protected virtual void Start()
    {
    }

    // Update is called once per frame
    protected virtual void Update()
    {
    }
}
