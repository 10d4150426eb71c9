/*
 * Counts down a cooldown and a play run each frame from Unity's Time.deltaTime and reports each
 * change through the two handlers. StartPlay is refused while cooling down. When a running play
 * drains or StopPlay ends it, OnPlayEnd clears IsOn and restarts the full cooldown, and subclasses
 * extend OnPlayEnd to undo their effects.
 */
using UnityEngine;

public class Skill {
    public System.Action<float> CDTimeChangedHander;
    public System.Action<float> PlayTimeChangedHander;

    public bool IsCDing { get { return CDDeltaTime > 0; } }
    public bool IsPlaying { get { return PlayDeltaTime > 0; } }

    public bool IsOn = false;
    public float CDDuration = 3;
    public float CDDeltaTime = 0;
    public float PlayDuration = 5;
    public float PlayDeltaTime = 0;
    protected GameCar _car = null;  

    public Skill(GameCar car) {
        _car = car;
    }

    /// <summary>
    /// Zeroes both timers but leaves IsOn; if a run was on, the next Update ends it through
    /// OnPlayEnd, which restarts the cooldown.
    /// </summary>
    public void Toggle(bool on) {
        CDDeltaTime = 0;
        PlayDeltaTime = 0;
        if (on)
            StartCD();
    }

    public virtual void StartPlay() {
        if (CDDeltaTime <= 0) {
            PlayDeltaTime = PlayDuration;
            IsOn = true;
        }
    }

    public virtual void StopPlay() {
        PlayDeltaTime = 0;
        if (IsOn)
            OnPlayEnd();
    }

    public virtual void Update() {
        if (CDDeltaTime > 0) {
            var tmp = CDDeltaTime - Time.deltaTime;
            // With a zero frame delta the value does not change, so no event fires.
            if (tmp != CDDeltaTime) {
                CDDeltaTime = tmp;
                if (CDDeltaTime <= 0)
                    CDDeltaTime = 0;

                if (CDTimeChangedHander != null)
                    CDTimeChangedHander(CDDeltaTime);
            }
        }

        if (IsOn) {
            if (PlayDeltaTime > 0) {
                // The handler can receive a negative value on the last frame; the next Update
                // clamps it to zero and ends the run.
                PlayDeltaTime -= Time.deltaTime;

                if (PlayTimeChangedHander != null)
                    PlayTimeChangedHander(PlayDeltaTime);
            } else {
                PlayDeltaTime = 0;
                OnPlayEnd();
            }
        }
    }

    protected virtual void OnPlayEnd() {
        IsOn = false;
        StartCD();
    }

    private void StartCD() {
        CDDeltaTime = CDDuration;
    }
}
