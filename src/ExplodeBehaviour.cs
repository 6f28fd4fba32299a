/*
 * Animator state behaviour for an explosion effect. When the state exits it stops the animator,
 * runs the callback SquareBomb.Trigger assigned, and destroys the effect's GameObject.
 */
using UnityEngine;

public class ExplodeBehaviour : StateMachineBehaviour
{
    public EventDelegate.Callback callback;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {                
        Debug.Log("====>>Explode Enter");
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.Stop();

        Debug.Log("====>>Explode Exit");

        // The callback runs before the Destroy call, while the effect object still exists.
        if (callback != null)
        {
            callback();
        }

        UnityEngine.Object.Destroy(animator.gameObject);
    }
}
