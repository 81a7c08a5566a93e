/*
 * Pooled object that, after the base class shows or hides the GameObject, forwards activation and
 * deactivation to the TriggerBase on the same GameObject.
 */
using UnityEngine;

public class PooledTriggerBase : PooledBase {
    public TriggerBase triggerBase;

    void Awake()
    {
        triggerBase = GetComponent<TriggerBase>();
    }

    public override void Activate()
    {
        base.Activate();

        triggerBase.Activate();
    }

    public override void Deactivate()
    {
        base.Deactivate();

        triggerBase.Deactivate();
    }
}
