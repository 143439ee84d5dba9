using UnityEngine;

/// <summary>
/// On the animated object. When the card is lost it stops the sounds and particles under it, so
/// nothing its animation started plays on.
/// </summary>
public class ObjAnimEventClass : MonoBehaviour
{
    public void OnInvisable()
    {
        foreach (AudioSource audio in gameObject.GetComponentsInChildren<AudioSource>(true))
        {
            audio.Stop();
        }
        foreach (ParticleSystem particle in gameObject.GetComponentsInChildren<ParticleSystem>(true))
        {
            particle.Stop();
        }
    }
}
