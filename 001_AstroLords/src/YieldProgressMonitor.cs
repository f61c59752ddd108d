/*
 * Tracks weighted progress over steps run one after another: OnYieldStart opens a step with a
 * weight and an optional live callback, and OnYieldEnd adds that weight to the completed sum.
 */
using System;
public class YieldProgressMonitor
{
    private float _totalProgress;
    private float _completedProgress;
    private float _currYieldProgress;
    private Func<float> GetYieldProgress;

    public YieldProgressMonitor(float totalProgress)
    {
        Reset();
        _totalProgress = totalProgress;
    }

    public float Progress {
		get {
            
			if (_totalProgress <= 0)
				return 1f;

			// For example, total 100, completed 40 and an open step of weight 20 whose callback
			// returns 0.5 give (40 + 10) / 100 = 0.5.
			float gettingYieldProgress = _completedProgress;
			if (GetYieldProgress != null)
				gettingYieldProgress += _currYieldProgress * GetYieldProgress ();

			return gettingYieldProgress / _totalProgress;
		}
    }
	
	public void Reset(){
		_completedProgress = 0f;
		_currYieldProgress = 0f;
		GetYieldProgress = null;
	}

	public void OnYieldStart(float weight, Func<float> GetYieldProgress)
    {
        _currYieldProgress = weight;
        this.GetYieldProgress = GetYieldProgress;
    }
	
	/// <summary>
	/// Changes only the weight and keeps any callback already set.
	/// </summary>
	public void OnYieldStart(float weight){
		_currYieldProgress = weight;
	}

    public void OnYieldEnd()
    {
        _completedProgress += _currYieldProgress;
        _currYieldProgress = 0f;
        GetYieldProgress = null;
    }
}
