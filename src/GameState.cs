using UnityEngine;

/// <summary>
/// Base state with empty hooks. Subclasses override only what they need.
/// </summary>
public class GameState
{
    // Slots entered by int: battle begin after the pools exist, level load for the help button.
    public const int battleIng = 4;
    public const int GameCustom = 3;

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
