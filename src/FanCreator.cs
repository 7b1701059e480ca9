/*
 * On Awake, spawns one fan widget from the assigned prefab as a child of this object and passes it
 * the six serialized tuning values, so the fan is set up before it first runs.
 */
using Core.Utils;
using UnityEngine;

public class FanCreator : MonoBehaviour
{

    [SerializeField]
    private GameObject m_prefabFanWidget;

    [SerializeField]
    private Vector2 m_forceBall;

    [SerializeField]
    private Vector2 m_forceBallInCup;

    [SerializeField]
    private Vector2 m_forceCup;

    [SerializeField]
    private Vector2 m_forceCupDropOff;

    [SerializeField]
    private float m_onTime;

    [SerializeField]
    private float m_offTime;

    
    protected void Awake()
    {
        //initialise fan
        GameObject fan = Instantiate(m_prefabFanWidget);
        // Passing false keeps the prefab's local position, rotation and scale relative to this
        // object instead of its world placement.
        fan.transform.SetParent(transform, false);

        FanWidget fanWidget = fan.GetComponent<FanWidget>();
        // The prefab needs a FanWidget component for this call to work.
        fanWidget.Initialise(m_forceBall, m_forceBallInCup, m_forceCup, m_forceCupDropOff, m_onTime, m_offTime);
    }
}
