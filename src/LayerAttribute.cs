/*
 * Member-less marker attribute, applied to CupTrigger's layer fields.
 */
using UnityEngine;

public class LayerAttribute : PropertyAttribute
{
}
