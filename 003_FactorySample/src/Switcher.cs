/*
 * Runs a callback after a set number of frames and, separately, counts down a time limit that
 * calls SwitchEnd when it runs out. SwitchBegin stores the callback and resets both counters, then
 * Update ticks the frame count, invokes the callback once, and ticks the timer. Calling
 * SwitchBegin again before either finishes replaces the pending callback and restarts both
 * counters.
 */
using System;
using UnityEngine;

public class Switcher : MonoBehaviour
{
    #region SWITCH

    public Action onSwitch;
    public int onSwitchFramesCount = 1;
    protected int onSwitchFramesRemaining;

    public float maxDuration = 1.0f;
    protected float switchEndRemainingTime;
    #endregion


    #region UNITY LIFE CYCLE
    public void Update()
    {
        if (onSwitch != null)
        {
            // Clamped at 0: a count of 0 or 1 fires on the first Update after SwitchBegin, and a
            // count of 3 fires on the third.
            onSwitchFramesRemaining = onSwitchFramesRemaining <= 1 ? 0 : onSwitchFramesRemaining - 1;
            if (onSwitchFramesRemaining == 0)
            {
                onSwitch();
                // Cleared after the call so the callback runs only once per SwitchBegin.
                onSwitch = null;
            }
        }
        // A maxDuration of 0 or less means Update never calls SwitchEnd.
        if (switchEndRemainingTime <= 0)
            return;
        // Clamping stops the timer going negative; for example, 0.05 left with deltaTime 0.1
        // becomes 0 and ends the switch this frame.
        switchEndRemainingTime = switchEndRemainingTime <= Time.deltaTime ? 0 : switchEndRemainingTime - Time.deltaTime;
        if (switchEndRemainingTime == 0)
        {
            SwitchEnd();
        }
    }              
    #endregion

    #region VIRTUAL FUNCTIONS
    /// <summary>
    /// Do switching begin.
    /// </summary>
    /// <param name="onSwitch"> Code for swithing. </param>
    public void SwitchBegin(Action onSwitch)
    {
        SwitchBegin(onSwitch, maxDuration);
    }
    /// <summary>
    /// Do switching begin.
    /// </summary>
    /// <param name="onSwitch">Code for swithing.</param>
    /// <param name="maxDuration">Max waiting time.</param>
    public virtual void SwitchBegin(Action onSwitch, float maxDuration)
    {
        this.onSwitch = onSwitch;
        onSwitchFramesRemaining = onSwitchFramesCount;
        switchEndRemainingTime = maxDuration;
    }
    /// <summary>
    /// Do switching end.
    /// </summary>
    public virtual void SwitchEnd()
    {
        switchEndRemainingTime = 0;
    }
    #endregion
}
