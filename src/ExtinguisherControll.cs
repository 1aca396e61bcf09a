/*
 * Plays the extinguisher particle system after calling SFX.FSPush(1f).
 */
using UnityEngine;

public class ExtinguisherControll : MonoBehaviour
{
    public ParticleSystem PS_Extinguisher;

    public void ExtinguisherON()
    {
        SFX.FSPush(1f);
        PS_Extinguisher.Play();
    }

}
