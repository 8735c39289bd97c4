/*
 * Displays a player's avatar image, skill and rank, using "---" as the placeholder when a value is
 * missing or not positive. Textures are shown flipped vertically through a negative Y scale, while
 * the default sprite keeps a positive scale. A skill change appears as a signed, colored label
 * that grows from zero scale and animates toward a transparent color, and a coroutine hides it
 * when the animation finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AvatarPanel : MonoBehaviour {
    public GameObject avatarParent;
    public Image avatar;
    public Text avatarName;
    public Text avatarSkill;
    public Text avatarRank;
    public Text skillChangeText;

    public UnityEngine.Sprite DefaultSprite;

    public static readonly Color32 positiveColor = new Color32(143, 213, 255, 255);
    public static readonly Color32 negativeColor = new Color32(255, 143, 143, 255);


    /// <summary>
    /// The change label stays hidden until UpdateSkillChange shows it.
    /// </summary>
    protected virtual void Awake() {
        if ( skillChangeText != null ) {
            skillChangeText.gameObject.SetActive(false);
        }
    }

    public void SetAvatarTexture(Texture2D tex) {

        if ( tex == null ) {
            avatar.sprite = DefaultSprite;
            Vector3 avatartfs = avatar.transform.localScale;
            // Abs forces a positive Y scale, undoing any flip left by an earlier texture.
            avatartfs.y = Mathf.Abs(avatartfs.y);
            avatar.transform.localScale = avatartfs;
            return;
        }

        // The sprite covers the whole texture, with its pivot at the bottom-left corner.
        avatar.sprite = UnityEngine.Sprite.Create(
            tex,
            new Rect(0,0,tex.width,tex.height),
            new Vector2(0,0)
        );
        Vector3 fs = avatar.transform.localScale;
        // Negating the absolute value flips the image every time, so repeated calls never toggle
        // it back.
        fs.y = -Mathf.Abs(fs.y);
        avatar.transform.localScale = fs;
    }

    public Texture GetPlayerAvatarTexture() {
        // Returns the default sprite's texture once the avatar has been reset.
        return avatar.sprite.texture;
    }

    public void ResetAvatar() {
        avatar.sprite = DefaultSprite;
        Vector3 fs = avatar.transform.localScale;
        fs.y = Mathf.Abs(fs.y);
        avatar.transform.localScale = fs;
    }

    public virtual void RefreshRank(int rank) {
        if ( avatarRank == null ) {
            return;
        }

        avatarRank.text = ( rank > 0 ) ? rank.ToString() : "---";
    }

    public void RefreshSkill(int skill) {

        if ( avatarSkill == null ) {
            return;
        }

        // This runs before the positive check, so a skill of 0 is stored as "0" even though the
        // label shows "---".
        MultiplayerManager.Instance.player1Skill = skill.ToString();
        avatarSkill.text = ( skill > 0 ) ? skill.ToString() : "---";
    }

    public void ResetSkill() {
        if ( avatarSkill == null ) {
            return;
        }

        avatarSkill.text = "---";       
    }

    public void ResetRank() {
        if ( avatarRank == null ) {
            return;
        }

        avatarRank.text = "---";
    }

    public virtual void RefreshName(string fullName, ulong steamID) { }

    void Update() {
    }

    public virtual void UpdateSkillChange(int skillChange) {
        if ( skillChangeText == null ) {
            return;
        }

        skillChangeText.gameObject.SetActive(true);
        // Formats 5 as "+5", -3 as "-3" and 0 as "+0".
        skillChangeText.text = string.Format("{0:+#;-#;+0}", skillChange);

        // Zero scale lets the keyframes grow the label to full size.
        Vector3 scale = new Vector3(0f, 0f, 0f);
        skillChangeText.transform.localScale = scale;

        Color target = (skillChange >= 0) ? positiveColor : negativeColor;
        skillChangeText.color = target;
        // Alpha is cleared only after the label's color is set, so the label starts opaque and the
        // animation target is transparent.
        target.a = 0f;

        StartCoroutine(SkillChangeCoroutine(
            new SequenceKeyFrame(0, new IAnimateKeyFrame[]{
                    new SimultaneousKeyFrame(1, new IAnimateKeyFrame[]{
                        new NPScaleToLocalX(2, skillChangeText.transform, 1f, 1.1f, Ease.EaseOutCirc),
                        new NPScaleToLocalY(3, skillChangeText.transform, 1f, 1.1f, Ease.EaseOutCirc),
                        new NPUIColorKeyFrame(4, skillChangeText, target, 5.1f, Ease.EaseOutInQuad),
                    }),
                }
                )));
    }

    IEnumerator SkillChangeCoroutine(IAnimateKeyFrame keyframe) {
        yield return new WaitForKeyFrame(keyframe);
        skillChangeText.gameObject.SetActive(false);
    }

    public void SetVisible(bool state) {
        this.gameObject.SetActive(state);
    }

    /// <summary>
    /// Restores the default avatar and puts placeholders in all three labels, but leaves the
    /// GameObject active.
    /// </summary>
    public virtual void Hide() {
        SetAvatarTexture(null);
        avatarSkill.text = "---";
        avatarRank.text = "---";
        avatarName.text = "---";
    }

    public void Show() {
        avatarParent.SetActive(true);
    }
}
