/*
 * Runs Act repeatedly while enabled. OnEnable starts one coroutine chosen by type, which ticks
 * every frame, every physics step, or every refreshTime seconds, and OnDisable stops it. In the
 * frame and physics modes, refreshTime is overwritten with the step length so that Act can scale
 * by it. A nonzero delay postpones Act once. The None type starts nothing.
 */
using UnityEngine;
using System.Collections;

public class PassiveAbility : Ability {
    public RefreshType type;
    public float refreshTime = 0;
    public float delay = 0;

    private Coroutine mainCoroutine;

    protected override void OnEnable() {
        base.OnEnable();
        switch (type) {
            case RefreshType.Update:
                mainCoroutine = StartCoroutine(UpdateCoroutine());
                break;

            case RefreshType.FixedUpdate:
                mainCoroutine = StartCoroutine(FixedUpdateCoroutine());
                break;

            case RefreshType.TimedDelay:
                mainCoroutine = StartCoroutine(TimedCoroutine());
                break;
        }
    }
    protected override void OnDisable() {
        base.OnDisable();
        // mainCoroutine is still null if nothing was ever started, as with the None type.
        if (mainCoroutine != null) {
            StopCoroutine(mainCoroutine);
        }
    }

    IEnumerator UpdateCoroutine() {
        while (enabled) {
            yield return 0;
            if (delay != 0) {
                yield return Delay();
            }
            refreshTime = Time.deltaTime;
            Act();
        }
    }
    IEnumerator FixedUpdateCoroutine() {
        while (enabled) {
            yield return new WaitForFixedUpdate();
            if (delay != 0) {
                yield return Delay();
            }
            refreshTime = Time.fixedDeltaTime;
            Act();
        }
    }
    IEnumerator TimedCoroutine() {
        while (enabled) {
            // In the timed mode, refreshTime is the interval, and this loop never overwrites it.
            yield return new WaitForSeconds(refreshTime);
            if (delay != 0) {
                yield return Delay();
            }
            Act();
        }
    }
    /// <summary>
    /// A positive delay is waited out once and then brought to zero, so only the first tick waits.
    /// For example, a delay of 2 waits two seconds and then becomes 0. Subtracting the captured
    /// amount carries any delay added during the wait to the next tick. A negative delay is reset
    /// to 0 without waiting.
    /// </summary>
    IEnumerator Delay() {
        if (delay > 0) {
            float tempDelay = delay;
            yield return new WaitForSeconds(tempDelay);
            delay -= tempDelay;
        }
        else if (delay < 0) {
            delay = 0;
        }
    }

    public enum RefreshType {
        Update,
        FixedUpdate,
        TimedDelay,
        None
    };
}
