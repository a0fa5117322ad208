// Headless stand-in for DOTween's UI module shortcuts on Graphic: Image and TMP texts (DG.Tweening).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color> DOColor(this Graphic target, Color endValue, float duration)
        {
            var t = Tweens.Color(() => target.color, c => target.color = c, endValue, duration);
            t.target = target;
            return TweenManager.Register(t);
        }
    }
}
