// Stand-in for the block engine (no block engine here): a spacecraft target that fires shots.
using UnityEngine;

public class BE2_TargetObjectSpacecraft3D : MonoBehaviour, I_BE2_TargetObject
{
    // The shot template, cloned at the spacecraft facing its forward.
    public GameObject Shot;

    public void Shoot()
    {
        GameObject shot = Instantiate(Shot, transform.position, transform.rotation);
        shot.SetActive(true);
    }
}
