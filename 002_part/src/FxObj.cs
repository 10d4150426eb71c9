/*
 * Play runs the effects and arms a countdown of Duration seconds. Update subtracts frame time and
 * returns the object to its pool once, on the first frame the countdown reaches zero.
 */
using UnityEngine;

/// <summary>
/// 池化特效预制体上的组件：播放自身层级中的动画与粒子，播放 Duration 秒后回到对象池
/// </summary>
public class FxObj : MonoBehaviour
{
    public float Duration = 1f;     // 播放时长（秒）
    public string PoolName;         // 所属对象池，由 PoolManager 设置

    private float _leftTime = 0f;

    public void Play()
    {
        new Effect.FxDetail(transform).Play();
        _leftTime = Duration;
    }

    void Update()
    {
        // A value of zero or below means idle, so nothing happens until Play is called again.
        if (_leftTime <= 0f)
            return;
        _leftTime -= Time.deltaTime;
        if (_leftTime <= 0f)
            PoolManager.ReturnObjectToPool(PoolName, gameObject);
    }
}
