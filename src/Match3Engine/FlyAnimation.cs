using System;
using UnityEngine;

namespace Match3Engine
{
    // class interface for fly animation
    public abstract class FlyAnimation : MonoBehaviour
    {
        //! Override fly animation to Coin/Key Image.
        public abstract float FlyTo(Vector3 pos, float scale = 1f, float timeScale = 1f, Action endCallback = null);
    }
}
