/*
 * A passive ability holding a numeric stat clamped to the range [0, maxValue]. It has hooks for
 * crossing lowValue, and the player's stat bar shows value divided by maxValue. All writes are
 * ignored in the menu scene.
 */
using UnityEngine;

public class StatAbility : PassiveAbility {
    public StatBar statBar;
    public float lowValue = 0.25f;
    public float maxValue = 100;
    [SerializeField]
    private float value;
    public int[] perLevelStats;

    public float Value { 
        get { return value; } 
        set {
            if(!inMenu) {
                // Crossings are tested on the unclamped new value against the old one. With
                // lowValue 0.25, moving from 1 to 0.1 fires OnLowValue once, and a later move to
                // 0.5 fires OnNormalValue.
                if (value < lowValue && this.value >= lowValue) {
                    OnLowValue();
                } else if (value > lowValue && this.value <= lowValue) {
                    OnNormalValue();
                }
                if (value <= maxValue) {
                    if (value > 0) {
                        this.value = value;
                    } else {
                        this.value = 0;
                    }
                } else {
                    this.value =maxValue;
                }
                if (playerAbility)
                    statBar.FillAmount = this.value / maxValue;
            }
        }
    }
    /// <summary>
    /// Sets the backing field directly, without hooks or the stat bar, before base Awake runs.
    /// </summary>
    protected override void Awake() {
        value = maxValue;
        base.Awake();
    }
    protected override void Start() {
        base.Start();
        // Goes through the setter so that the player's bar gets filled.
        Value = maxValue;
    }
    protected virtual void OnNormalValue() {
    }
    protected virtual void OnLowValue() {
    }
    public override void UpdateLevel() {
        base.UpdateLevel();
        // perLevelStats must cover the level. The current value is not clamped here until the next
        // write.
        maxValue = perLevelStats[level];
    }
    public void UpdateToMaxValue(){
        Value = maxValue;
    }
}
