/*
 * On each contact step, the player loses 1 health and at 1 or less triggers the water death; other
 * animals with Health take 10000 damage.
 */
using LANRIDOR;
using UnityEngine;

public class WaterKillPlayer : MonoBehaviour
{

    private void OnCollisionStay(Collision other)
    {
        Animal animal = other.transform.GetComponent<Animal>();
        if (animal != null)
        {
            Health health = animal.GetAbility<Health>();
            if (animal == Player.Instance)
            {
                health.ApplyDamage(1, true);
                if (health.Value <= 1)
                {
                    GameManager.Instance.DieCauseOfWater();
                }
            }
            else if (health != null)
            {
                health.ApplyDamage(10000, true);
            }
        }
    }
}
