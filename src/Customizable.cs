using System;
using UnityEngine;

/// <summary>
/// One look of the creature, bought in the skins shop.
/// </summary>
[Serializable]
public class Customizable {
    public int price;

    public bool bought;

    public bool changeModel;

    public GameObject model;

    public bool changeMaterial;

    public Material material;

    public bool changeByInstantiating = true;
}
