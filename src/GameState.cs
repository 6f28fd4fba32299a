/*
 * Base state with empty Begin, End, Update and LateUpdate hooks that subclasses override as
 * needed.
 */
using UnityEngine;

public class GameState
{
    public virtual void Begin()
    {

    }

    public virtual void End()
    {

    }

    public virtual void Update()
    {

    }

    public virtual void LateUpdate()
    {

    }
}
