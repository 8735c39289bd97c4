/*
 * Credits panel that replays its animation from the start on every Show and goes back by itself
 * once the animation stops. Escape still works through the base Update, which runs only while the
 * panel is active.
 */
using UnityEngine;

public class MainMenuCreditsPanel : BaseMenuPanel
{
    public Animation creditsAnimation;

    public SpriteText version;

    public override void Initialize()
    {
        base.Initialize();

        version.Text = "v. 1.1";
    }

    public override void Show()
    {
        base.Show();

        creditsAnimation.Rewind();
        creditsAnimation.Play();
    }

    protected override void Update()
    {
        if (!creditsAnimation.isPlaying)
        {
            OnGoBack();
        }

        base.Update();
    }
}
