using UnityEngine;

/// <summary>
/// 池化特效预制体上的组件：播放自身层级中的动画与粒子
/// </summary>
public class FxObj : MonoBehaviour
{
    public void Play()
    {
        new Effect.FxDetail(transform).Play();
    }
}
