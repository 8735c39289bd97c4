/*
 * Scales its own transform by magnifier. While the Animation plays, each LateUpdate multiplies the
 * current local scale by magnifier and clamps every axis to 0..2. Otherwise the scale is held at
 * (magnifier, magnifier, 1).
 */
using UnityEngine;

public class StatsScaleMagnifier : MonoBehaviour
{
    protected Transform tr;
    protected Animation anim;

    public float magnifier = 1.0f;

    protected void Awake()
    {
        this.tr = this.transform;
        this.anim = this.GetComponent<Animation>();
    }

    protected void LateUpdate()
    {
        if(this.anim.isPlaying)
        {
            Vector3 vec;
            this.tr.localScale = vec = this.tr.localScale * this.magnifier;
            vec.x = Mathf.Clamp(vec.x, 0.0f, 2.0f);
            vec.y = Mathf.Clamp(vec.y, 0.0f, 2.0f);
            vec.z = Mathf.Clamp(vec.z, 0.0f, 2.0f);
            this.tr.localScale = vec;
        }
        else
        {
            this.tr.localScale = new Vector3(this.magnifier, this.magnifier, 1.0f);
        }
    }
}
