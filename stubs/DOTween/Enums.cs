// Headless stand-in for DOTween's enums and delegate types (DG.Tweening).
namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Has only a few of DOTween's eases, and no Unset.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad, InOutQuad,
        OutCirc,
        INTERNAL_Custom
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    public enum PathMode
    {
        Full3D
    }

    public enum RotateMode
    {
        Fast,
        WorldAxisAdd,
        LocalAxisAdd
    }
}
