/// <summary>
/// Aspect ratio a scene is designed for; the value indexes Scene._aspects.
/// </summary>
public enum SceneAspect
{
    Aspect4x3 = 0,
    Aspect16x9 = 1
}
