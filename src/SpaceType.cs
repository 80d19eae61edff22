using UnityEngine;

/// <summary>
/// Marks a base: type 1 is the team base, otherwise 0.
/// </summary>
public class SpaceType : MonoBehaviour
{
    public int type;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
