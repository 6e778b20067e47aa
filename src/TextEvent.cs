/*
 * Trigger zone that only records its entry time and does nothing while occupied.
 */
using UnityEngine;

public class TextEvent : GameEvent
{
    protected override void OnTriggerEnter(Collider other)
    {
        _startTime = Time.time;
        
    }

    protected override void OnTriggerStay(Collider other)
    {

    }
}
