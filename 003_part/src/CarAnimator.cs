/*
 * Drives one car's Unity Animator from driving events by writing named float, bool and integer
 * parameters and firing triggers, and reports which base-layer state is current. The constructor
 * stores the Animator and subscribes OnAnimatorMove to the car object's move event. After that,
 * each method that touches the Animator returns early, or returns false or zero, when it is null.
 * Drift and roll methods set flags that persist until DriftExit, another call or Reset clears
 * them, while the Dip methods fire one-shot triggers. The static hashes give callers full state
 * paths to compare through IsPlaying.
 */
using UnityEngine;

public class CarAnimator
{
    Car _car = null;
    public float SteerAngleMax = 120f;
    public Animator AnimatorCom = null;

    public CarAnimator(Car car, Animator animator)
    {
        _car = car;
        // A null car or car object returns before subscribing and before storing the Animator, so
        // AnimatorCom stays null and every later call does nothing.
        if (null == _car || null == _car.CarObj)
            return;
        // The handler is added before the Animator null check, so it is registered even when no
        // Animator was passed; OnAnimatorMove then returns on its own check.
        _car.CarObj.AnimatorMoveEventHander += OnAnimatorMove;
        AnimatorCom = animator;
        if (null == AnimatorCom)
            return;
        // Unscaled time lets the animation keep playing when Time.timeScale is slowed or set to
        // zero.
        AnimatorCom.updateMode = AnimatorUpdateMode.UnscaledTime;

    }

    public void OnAnimEvent(string clipName)
    {

    }

    /// <summary>
    /// Hashes of full "Layer.StateMachine.State" paths, computed once when the class is first used
    /// and matched against fullPathHash in IsPlaying.
    /// </summary>
    public static int AnimClip_DriftLeftEnter = Animator.StringToHash("Base Layer.DriftLeft.DriftLeftEnter");
    public static int AnimClip_DriftLeftStay = Animator.StringToHash("Base Layer.DriftLeft.DriftLeftStay");
    public static int AnimClip_DriftLeftExit = Animator.StringToHash("Base Layer.DriftLeft.DriftLeftExit");
    public static int AnimClip_DriftRightEnter = Animator.StringToHash("Base Layer.DriftRight.DriftRightEnter");
    public static int AnimClip_DriftRightStay = Animator.StringToHash("Base Layer.DriftRight.DriftRightStay");
    public static int AnimClip_DriftRightExit = Animator.StringToHash("Base Layer.DriftRight.DriftRightExit");

    public static int AnimClip_RollUp = Animator.StringToHash("Base Layer.Roll.RollUp");
    public static int AnimClip_RollLeftFront = Animator.StringToHash("Base Layer.Roll.RollLeftFront");
    public static int AnimClip_RollRightFront = Animator.StringToHash("Base Layer.Roll.RollRightFront");
    public static int AnimClip_RollLeftBack = Animator.StringToHash("Base Layer.Roll.RollLeftBack");
    public static int AnimClip_RollRightBack = Animator.StringToHash("Base Layer.Roll.RollRightBack");

    public static int AnimClip_Base = Animator.StringToHash("Base Layer.Base");
    public static int AnimClip_Idle = Animator.StringToHash("Base Layer.Base.Idle");
    public static int AnimClip_DipLeft = Animator.StringToHash("Base Layer.Base.DipLeft");
    public static int AnimClip_DipRight = Animator.StringToHash("Base Layer.Base.DipRight");
    public static int AnimClip_DipFront = Animator.StringToHash("Base Layer.Base.DipFront");
    public static int AnimClip_DipRear = Animator.StringToHash("Base Layer.Base.DipRear");
    public static int AnimClip_DipBigCrash = Animator.StringToHash("Base Layer.Base.DipBigCrash");

    public bool IsPlaying(int animClip)
    {
        if (null == AnimatorCom)
            return false;
        // Only layer 0's current state is compared, so during a transition the destination state
        // does not match until it becomes current.
        return animClip == AnimatorCom.GetCurrentAnimatorStateInfo(0).fullPathHash;
    }

    public void SetSpeed(float speed)
    {
        if (null == AnimatorCom)
            return;
        AnimatorCom.speed = speed;

    }

    public float GetParamValue(string paramName)
    {
        if (null == AnimatorCom)
            return 0f;
        return AnimatorCom.GetFloat(paramName);
    }

    public void Reset()
    {
        if (null != AnimatorCom)
        {
            // Rebind returns the Animator to its default bindings, then Play jumps straight to the
            // Base state and each parameter is cleared explicitly.
            AnimatorCom.Rebind();
            AnimatorCom.Play("Base");
            AnimatorCom.SetFloat("TurnOffset", 0);
            AnimatorCom.SetBool("DriftLeft", false);
            AnimatorCom.SetBool("DriftLeft2", false);
            AnimatorCom.SetBool("DriftRight", false);
            AnimatorCom.SetBool("DriftRight2", false);
            AnimatorCom.SetBool("RollUp", false);
            AnimatorCom.SetInteger("RollFront", 0);
            AnimatorCom.SetInteger("RollBack", 0);
        }
    }

    /// <summary>
    /// 转向
    /// </summary>
    public void Turn(float offset)
    {
        if (null == AnimatorCom)
            return;
        AnimatorCom.SetFloat("TurnOffset", offset);
        if (null != _car.CarObj.SteerMeshRenderObj)
        {
            // The wheel is set relative to the car root, tilted 20 degrees on X and rolled offset
            // times -240 degrees on Z; for example, offset 0.5 gives -120 degrees and offset -0.5
            // gives 120.
            _car.CarObj.SteerMeshRenderObj.transform.rotation = _car.CarObj.CarRootObj.rotation * Quaternion.Euler(20, 0, offset * 40 * -6);
        }
    }

    /// <summary>
    /// 漂移进入
    /// </summary>
    public void DriftEnter(int direction, Car.TurnResult result)
    {
        if (null == AnimatorCom)
            return;
        // Direction -1 is left and 1 is right; any other direction, or a result other than Perfect
        // or Good, sets nothing. Perfect sets the plain flag, and Good sets the variant ending in
        // 2.
        if (-1 == direction)
        {
            switch (result)
            {
                case Car.TurnResult.Perfect:
                    AnimatorCom.SetBool("DriftLeft", true);
                    break;
                case Car.TurnResult.Good:
                    AnimatorCom.SetBool("DriftLeft2", true);
                    break;
            }
        }
        else if (1 == direction)
        {
            switch (result)
            {
                case Car.TurnResult.Perfect:
                    AnimatorCom.SetBool("DriftRight", true);
                    break;
                case Car.TurnResult.Good:
                    AnimatorCom.SetBool("DriftRight2", true);
                    break;
            }
        }
    }

    /// <summary>
    /// 漂移退出
    /// </summary>
    public void DriftExit()
    {
        if (null == AnimatorCom)
            return;
        // All four drift flags are cleared whichever one DriftEnter set, so no flag from an
        // earlier drift stays on.
        AnimatorCom.SetBool("DriftLeft", false);
        AnimatorCom.SetBool("DriftLeft2", false);
        AnimatorCom.SetBool("DriftRight", false);
        AnimatorCom.SetBool("DriftRight2", false);
    }

    public void RollUp(bool on)
    {
        if (null == AnimatorCom)
            return;
        AnimatorCom.SetBool("RollUp", on);
    }

    public void RollFront(int type)
    {
        if (null == AnimatorCom)
            return;
        // The integer stays at the given value until another call or Reset sets it back to 0.
        AnimatorCom.SetInteger("RollFront", type);
    }

    public void RollBack(int type)
    {
        if (null == AnimatorCom)
            return;
        AnimatorCom.SetInteger("RollBack", type);
    }

    /// <summary>
    /// 人物扑向正前方
    /// </summary>
    public void DipFront()
    {
        if (null == AnimatorCom)
            return;
        // A trigger stays set until a transition consumes it, so firing it while no transition can
        // take it leaves it pending.
        AnimatorCom.SetTrigger("DipFront");
    }

    /// <summary>
    /// 人物扑向正后方
    /// </summary>
    public void DipRear()
    {
        if (null == AnimatorCom)
            return;
        AnimatorCom.SetTrigger("DipRear");
    }

    /// <summary>
    /// 人物扑向左前方
    /// </summary>
    public void DipLeft()
    {
        if (null == AnimatorCom)
            return;
        AnimatorCom.SetTrigger("DipLeft");
    }

    /// <summary>
    /// 人物扑向右前方
    /// </summary>
    public void DipRight()
    {
        if (null == AnimatorCom)
            return;
        AnimatorCom.SetTrigger("DipRight");
    }

    public void DipLeftPlayer()
    {
        if (null == AnimatorCom)
            return;
        AnimatorCom.SetTrigger("DipLeftPlayer");
    }

    public void DipRightPlayer()
    {
        if (null == AnimatorCom)
            return;
        AnimatorCom.SetTrigger("DipRightPlayer");
    }

    public void DipCrash()
    {
        if (null == AnimatorCom)
            return;
        AnimatorCom.SetTrigger("DipCrash");
    }

    public void DipBigCrash()
    {
        if (null == AnimatorCom)
            return;
        AnimatorCom.SetTrigger("DipBigCrash");
    }

    /// <summary>
    /// Runs through the car object's move event subscribed in the constructor.
    /// </summary>
    void OnAnimatorMove()
    {
        if (null == AnimatorCom)
            return;
        var animatorState = AnimatorCom.GetCurrentAnimatorStateInfo(0);
    }
}
