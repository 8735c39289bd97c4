using UnityEngine;

/// <summary>
/// Animation SFX player
/// Attach this to any dynamic object (in a prefab or live object) to play a particular SFX at that moment in the given animation
/// It relies on the clips in Saver.Instance.animSfx; the animation event passes the sfx index
/// </summary>
public class AnimationSFXPlayer : MonoBehaviour
{
    public void playSound(int id)
    {
        if (Saver.Instance.animSfx == null)
            return;
        if (id < 0 || id >= Saver.Instance.animSfx.Length)
            return;
        if (Saver.Instance.animSfx[id] == null)
            return;

        NoteEmitter.Instance.musicAudioSource.PlayOneShot(Saver.Instance.animSfx[id]);
    }
}
