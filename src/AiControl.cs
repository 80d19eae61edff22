using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On an AI root (tag "Ai"). BodyParts holds the AI's head at index 0, then its tails.
/// </summary>
public class AiControl : MonoBehaviour
{
    public GameObject TeamBase;
    public List<Transform> BodyParts = new List<Transform>();
}
