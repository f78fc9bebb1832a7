/*
 * Running mean of the last period inputs, held in a circular buffer whose running sum swaps out
 * the overwritten value.
 */
using UnityEngine;

public class SimpleMovingAvg
{

    protected int period;
    protected float[] values;
    protected int index;
    protected float sum;
    protected float lastVal;

    public SimpleMovingAvg(int samples = 10)
	{
		if(samples <= 0)
		{
			throw new System.ArgumentOutOfRangeException("Must be greater than 0");
		}
        period = samples;
        values = new float[period];
	}

	public virtual void Update(float nextInput)
	{
		sum = sum - values[index] + nextInput;
		values[index] = nextInput;
		index = (index + 1) % period;
		// Empty slots count as zero: with period 10, a first input of 5 gives 0.5.
		lastVal = sum / period;
	}

	public virtual float GetCurrentValue()
	{
		return lastVal;
	}
}
