/*
 * Destroys its own GameObject on Awake; UpdateBalancer does nothing.
 */
using LANRIDOR;
using UnityEngine;
using UnityEngine.UI;

public class BalancerButton : MonoBehaviour
{

    private void Awake()
    {
        Destroy(gameObject);
    }

    public void UpdateBalancer()
    {
    }
}
