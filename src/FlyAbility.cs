/*
 * Toggles flight from a button. Act alternates between FlyOn and FlyOff on the fly-and-wall move
 * ability, plays a take-off sound and turns the button icon to show the state. While grounded,
 * Update blocks the button through a deactivator when endurance is below minEnduranceToFlyOn. The
 * move ability reports a landing back through HewstonWeAreLanded.
 */
using UnityEngine;

public class FlyAbility : ActiveAbility {
    bool isFlying;
    public float minEnduranceToFlyOn = 25;

    FlyAndMoveWallAbility flyAndMoveWallAbility;

    Endurance endurance;

    public RectTransform flyButtonIcon;

    public AudioClip flyUpSound;
    public AudioClip landOnSound;

    protected override void Awake() {
        base.Awake();
        AddActivator(this);
    }

    protected override void Start () {
        base.Start();
        endurance = this.GetAbility<Endurance>();
        flyAndMoveWallAbility = this.GetAbility<FlyAndMoveWallAbility>();
    }

    public override void Act () {
        base.Act();
        FlyButton();
    }

    protected override void Update () {
        base.Update();
        if (!isFlying) {
            // The endurance check only runs while grounded, so low endurance never blocks the
            // button that ends a flight.
            if (endurance.Value < minEnduranceToFlyOn) {
                AddDeactivator(endurance);
            } else {
                RemoveDeactivator(endurance);
            }
        }
    }

    public void HewstonWeAreLanded() {
        isFlying = false;
        CheckButton();
    }

    public void CheckButton() {
        if (isFlying) {
            flyButtonIcon.eulerAngles = new Vector3(0, 0, 180);
        } else {
            flyButtonIcon.eulerAngles = new Vector3(0, 0, 0);
        }
    }

    public void FlyButton() {
        if (!isFlying) {
            // Take-off needs strictly more than the threshold, while Update unblocks the button at
            // an equal value. At exactly 25 the button is enabled but pressing it does nothing.
            if (endurance.Value > minEnduranceToFlyOn) {
                flyAndMoveWallAbility.FlyOn();
                isFlying = true;
            }
        } else {
            flyAndMoveWallAbility.FlyOff();
            isFlying = false;
        }
        if (animal.audioSource != null) {
            if (isFlying) {
                animal.audioSource.PlayOneShot(flyUpSound);
            }
        }

        CheckButton();

    }


}
