/*
 * A pooled match effect: Active places the prefab at a world position and shows it, and one second
 * later it returns itself to Battle's matchEffectPool, where Recall hides it.
 */
using UnityEngine;

public class SquareMatchEffect
{
    private GameObject effect;

    public void Init()
    {
        effect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/ReplaceEffect"));
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localScale = Vector3.one;
        effect.SetActive(false);
    }

    public void Recall()
    {
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localScale = Vector3.one;
        effect.SetActive(false);
    }

    public void Active(Vector3 _pos)
    {
        effect.transform.position = _pos;
        effect.SetActive(true);

        // Recalls itself on a one second delay; SquareBullet.PlayMatchEffect takes it from the
        // pool and never returns it.
        Main.instance.DoDelayAction(1f, () => 
        { 
            Battle.GetInstance().matchEffectPool.Recall(this);
        });
    }
}
