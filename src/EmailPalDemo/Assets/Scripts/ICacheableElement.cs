/*
 * Contract letting a cached object expose its root transform, dispose itself, and accept a return
 * callback.
 */
using UnityEngine;

public interface ICacheableElement
{
    void dispose();
    Transform rootTransform { get ;}
    void setReturnFunction(CacheReturn<ICacheableElement> pReturnFunction);
}
