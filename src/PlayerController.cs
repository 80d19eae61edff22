using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// On the player root. BodyParts holds the head first, then the tails in the chain.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public GameObject TeamBase;
    public float SpeedOfBigCube = 8;
    public List<Transform> BodyParts = new List<Transform>();
    public ParticleSystem psBanking;

    public void AddBodyPart(Transform part)
    {
        BodyParts.Add(part);
    }

    public void startParticleForAmoment()
    {
        StartCoroutine("ParticleForAmoment");
    }
    private IEnumerator ParticleForAmoment()
    {
        psBanking.Play();
        yield return new WaitForSecondsRealtime(0.5f);
        psBanking.Stop();
    }
}
