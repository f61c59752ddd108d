/*
 * Abstract base that makes each controller implement dealloc.
 */
using UnityEngine;

public abstract class BaseController
{
    public abstract void dealloc();
   
}
