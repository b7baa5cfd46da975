/*
 * Writes one named float or colour property onto a material every frame, using Type to pick which
 * value field is sent.
 */
using UnityEngine;
using System;

public class MaterialAnimator : MonoBehaviour
{
    public Material AnimMaterial;

    public enum ParamType
    {
        ParamFloat,
        ParamColour
    }

    public string Name;
    public float Value;
    public Color ColValue;
    public ParamType Type;

    void Start()
    {
	
    }
	
    /// <summary>
    /// Runs each frame, so changes to Value or ColValue show up on the next frame; nothing is
    /// written while no material is set.
    /// </summary>
    void Update()
    {
        if (AnimMaterial)
        {
            if (Type == ParamType.ParamFloat)
            {
                AnimMaterial.SetFloat(Name, Value);
            }
            else
            {
                AnimMaterial.SetColor(Name, ColValue);
            }
        }
    }
}
