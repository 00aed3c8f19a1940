/*
 * Serializable enum listing three terrain feature kinds, with fixed integer values 0 to 2.
 */
using System;
using UnityEngine;

[Serializable]
public enum FeatureType
{
    Mountains = 0,
    Hills = 1,
    Plateaus = 2,
}
