/*
 * Serializable data for one growth stage: its price and bought flag, the model and how it is
 * swapped, the mouth point, and whether children can be made.
 */
using System;
using UnityEngine;

[Serializable]
public class Riseizable
{
    public int price;

    public bool bought;

    public bool changeModel;

    public GameObject model;

    public Transform mouthPositionRise;

    public bool changeMaterial;

    public Material material;

    public bool canMakeChild;

    public float persentWorkStatOfBase;

    public bool changeByInstantiating = true;

}
