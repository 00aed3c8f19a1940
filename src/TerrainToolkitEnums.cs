/*
 * Serializable MonoBehaviour whose constructor and overridable Main method both have empty bodies.
 */
using System;
using UnityEngine;


[Serializable]
public class TerrainToolkitEnums : UnityEngine.MonoBehaviour
{
    public TerrainToolkitEnums()
    {
    }

    public virtual void Main()
    {
    }

}
