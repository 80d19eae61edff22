using UnityEngine;

/// <summary>
/// On the head sprite: the number of tails this creature has banked.
/// </summary>
public class HeadBehaviour : MonoBehaviour
{
    public int MyTailSaved;
}
