/*
 * Base for diagnostic loggers driven by ProblemLoggerController. Subclasses say when to start and
 * when to finish, and must call the base OnStart and OnFinish so that InProgress tracks which
 * phase they are in.
 */
using UnityEngine;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;

public abstract class ProblemLogger
{
    public bool InProgress { get; private set; }

    public abstract bool ShouldBeStarted { get; }
    public abstract bool ShouldBeFinished { get; }
    public abstract string Name { get; }

    protected ProblemLogger()
    {
    }

    public virtual void OnStart()
    {
        InProgress = true;
    }

    public virtual void Update()
    {
    }

    public virtual string OnFinish()
    {
        InProgress = false;
        return string.Empty;
    }
}
