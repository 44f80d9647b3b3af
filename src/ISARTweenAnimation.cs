/*
 * Scale tween component: ScaleAnimation adds a fresh instance to the target on every call and
 * stores the target, start and end scales, duration and a started flag on it.
 */
using UnityEngine;

public class ISARTweenAnimation : MonoBehaviour
{
    GameObject targetObject;
    bool isStart;
    Vector3 fromValue=Vector3.one;
    Vector3 toValue=Vector3.one;

    float animationDuration;
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public static void ScaleAnimation(  GameObject target,Vector3 from,Vector3 to,float duration)
    {
       ISARTweenAnimation tween= target.AddComponent<ISARTweenAnimation>();

        tween.targetObject = target;
        tween.fromValue = from;
        tween.toValue = to;
        tween.animationDuration = duration;
        tween.isStart = true;
       
    }
   

 
}
