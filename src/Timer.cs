/*
 * Timer counts elapsed milliseconds from initTime and divides them into frames of interval
 * milliseconds. While paused, the elapsed value is frozen in haltTime, and resume shifts initTime
 * so counting continues from that value. isNextFrame reports each new frame index once. The static
 * helpers map time to cycling or back-and-forth indexes.
 */
using UnityEngine;
using System;

/// <summary>
/// All times are milliseconds read from DateTime.Now, but stamp, which is Unix time in seconds.
/// </summary>
public class Timer
{
	private long initTime;

	public int haltTime;

	public int interval;

	private bool halt;

	/// <summary>
	/// The highest frame index isNextFrame has already reported.
	/// </summary>
	private int lastCheckFrame;

	public Timer(int i)
	{
		initTime = getTick();
		if (i <= 0)
			i = 1;
		interval = i;
	}
	public Timer( float i)
	{
		initTime = getTick();
		// Seconds are converted to milliseconds, so a value of zero or less becomes 1000 ms. The
		// int constructor clamps to 1 ms instead.
		if( i <= 0)
			i = 1;
		interval = (int)(1000*i);
	}
	public static int stamp
	{
		get { return (int)(DateTime.UtcNow.Subtract(new DateTime(1970,1,1)).TotalSeconds);}
	}

	public void resetTimer(int i)
	{
		initTime = getTick();
		if (i <= 0)
			i = 1;
		interval = i;
		lastCheckFrame = 0;
	}

	public void pause()
	{
		if (!halt)
		{
			haltTime = (int)(getTick() - initTime);
			halt = true;
		}
	}

	public void resume()
	{
		if (halt)
		{
			halt = false;
			initTime = getTick() - haltTime;
		}
	}

	public void reset()
	{
		initTime = getTick();
		halt = false;
		lastCheckFrame = 0;
	}

	public int getFrame()
	{
		return getInterval() / interval;
	}

	public static long getTick()
	{
		return DateTime.Now.Ticks/ 10000;
	}

	public void setFrame(int f)
	{
		if (f < 0)
			f = 0;
		initTime = getTick() - interval * f;
	}

	public void setDelay(int d)
	{
		// Rescales the elapsed time so the frame index stays the same. An elapsed 500 with
		// interval 100 is frame 5, and with d 200 the elapsed becomes 1000, still frame 5.
		initTime = getTick() - getInterval() * d / interval;
		if (d <= 0)
			d = 1;
		interval = d;
	}

	public int getLeft()
	{
		// Milliseconds to the next frame boundary: interval 100 and elapsed 250 give 50.
		return interval - (getInterval() % interval);
	}

	public bool isNextFrame()
	{
		if (halt)
		{
			return false;
		}
		int i = this.getFrame();
		if (i > lastCheckFrame)
		{
			lastCheckFrame = i;
			return true;
		}
		return false;
	}

	public int getInterval()
	{
		if (halt)
		{
			return haltTime;
		}
		return (int)(getTick() - initTime);
	}

	public static int getFrame(int min, int max, int delay)
	{
		return getFrame(min, max, delay, null);
	}

	public static int getFrame(int min, int max, int delay, Timer timer)
	{
		if (timer == null)
		{
			// Cycles min through max inclusive, stepping once every delay milliseconds.
			return (int)(getTick() / delay % (max - min + 1) + min);
		}
		else
		{
			return timer.getInterval() / delay % (max - min + 1) + min;
		}
	}

	public static int getFrameLoop(int min, int max, int delay)
	{
		return getFrameLoop(min, max, delay, null);
	}

	public static int getFrameLoop(int min, int max, int delay, Timer timer)
	{
		if (timer == null)
		{
			// Ping-pong over a period of 2×(max−min). With min 0 and max 3, the raw values 4 and 5
			// fold back to 2 and 1, giving 0,1,2,3,2,1.
			min = (int)(getTick() / delay % ((max - min) * 2)) + min;
		}
		else
		{
			min = timer.getInterval() / delay % ((max - min) * 2) + min;
		}
		if (min > max)
		{
			return (max - min) + max;
		}
		return min;
	}

	public int getDelay()
	{
		return (interval);
	}

	public Timer getTimer()
	{	Timer temp = new Timer(interval);
		temp.initTime = initTime;
		temp.haltTime = haltTime;
		temp.halt = halt;
		temp.lastCheckFrame = lastCheckFrame;
		return temp;
	}

	public bool isPause()
	{
		return halt;
	}
}
