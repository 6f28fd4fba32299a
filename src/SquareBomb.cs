/*
 * One bomb object that is created hidden under the cache root, shown with Active and moved onto
 * the board with ChangeParent. Trigger plays a bounce-scale of the symbol, then swaps it for the
 * explosion and spawns an animated effect. The effect's ExplodeBehaviour calls the given callback
 * when its animation state exits. Recall undoes the visual changes Trigger made so the object can
 * be used again.
 */
using UnityEngine;

public class SquareBomb
{
    GameObject bomb;
    GameObject bombSymbol;
    GameObject bombExplode;
    ExplodeBehaviour explodeBehaviour;

    /// <summary>
    /// Text tag kept for the caller; SetSlotData is the only code here that sets it.
    /// </summary>
    public string slotData;
    public bool isTrigger;

    /// <summary>
    /// Must be called once before any other method, because the others use the objects found here.
    /// </summary>
    public void Init()
    {
        bomb = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Bomb"));
        bomb.transform.parent = Game.GetInstance().cacheRoot.transform;
        bomb.transform.localScale = Vector3.one;

        bombSymbol = bomb.transform.FindChild("Symbol").gameObject;
        bombExplode = bomb.transform.FindChild("Explosion").gameObject;

        bomb.SetActive(false);
    }

    public void Recall()
    {
        bomb.transform.parent = Game.GetInstance().cacheRoot.transform;
        bomb.transform.localScale = Vector3.one;

        // Trigger doubles the symbol's scale and hides it, so both are restored here.
        bombSymbol.transform.localScale = Vector3.one;
        bombExplode.SetActive(false);
        
        bombSymbol.SetActive(true);
        bomb.SetActive(false);
    }

    public void Active()
    {
        isTrigger = false;
        // Placed at the origin of the parent it currently has.
        bomb.transform.localPosition = Vector3.zero;
        bomb.transform.localScale = Vector3.one;

        bomb.SetActive(true);
    }

    /// <summary>
    /// The callback is not run here. It is given to the effect's ExplodeBehaviour and runs when the
    /// explode animation state exits, after the 0.5 second bounce.
    /// </summary>
    public void Trigger(EventDelegate.Callback _callback)
    {                                

        // Stops the symbol's idle animation so it does not fight the scale tween.
        bombSymbol.GetComponent<Animator>().Stop();

        TweenScale ts = TweenScale.Begin(bombSymbol, 0.5f, bombSymbol.transform.localScale * 2);
        ts.method = UITweener.Method.BounceOut;        
        ts.SetOnFinished(()=>{

            bombSymbol.SetActive(false);
            bombExplode.SetActive(true);

            GameObject boomEffect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/ExpAnimator"));
            boomEffect.transform.parent = bombExplode.transform;
            boomEffect.transform.localPosition = Vector3.zero;
            boomEffect.transform.localScale = Vector3.one;

            explodeBehaviour = boomEffect.GetComponent<Animator>().GetBehaviour<ExplodeBehaviour>();
            explodeBehaviour.callback = _callback;
        });
    }
       
    public void SetSlotData(string _slot)
    {
        slotData = _slot;
    }

    public void ChangeParent(GameObject _parent)
    {
        bomb.transform.parent = _parent.transform;
        bomb.transform.localScale = Vector3.one;                
    }
}
